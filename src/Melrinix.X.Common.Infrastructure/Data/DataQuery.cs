/*
 * Wraps a single EF Core DbSet and exposes query, staging and lookup operations for one entity
 * type. Where, OrderBy and AsQueryable return IQueryable, so callers can compose further before
 * anything runs. Count, Exists, SingleOrDefault and FirstOrDefault execute at once. Add, Update
 * and Remove only change the shared change tracker, and nothing reaches the database until the
 * owning DataAccessor saves. Async methods pass a cancellation token to EF Core where it has an
 * async form.
 */
using System.Linq.Expressions;
using Melrinix.X.Common.Core.Entities;
using Microsoft.EntityFrameworkCore;

namespace Melrinix.X.Common.Infrastructure.Data;

public class DataQuery<TEntity, TEntityId> : IDataQuery<TEntity, TEntityId>
    where TEntity : class, IEntity<TEntityId>
{
    private readonly DbSet<TEntity> _dbSet;

    public DataQuery(DbSet<TEntity> dbSet)
    {
        _dbSet = dbSet;
    }

    #region Sync

    /// <summary>
    /// Each ordering starts from the whole set, not from an earlier query. The object-typed key
    /// matches the lambdas BaseQuery.GetSorted produces.
    /// </summary>
    public IQueryable<TEntity> OrderByDescending(Expression<Func<TEntity, object>> orderBy)
    {
        return _dbSet.OrderByDescending(orderBy);
    }

    public IQueryable<TEntity> OrderBy(Expression<Func<TEntity, object>> orderBy)
    {
        return _dbSet.OrderBy(orderBy);
    }

    public IQueryable<TEntity> Where(Expression<Func<TEntity, bool>> predicate)
    {
        return _dbSet.Where(predicate);
    }

    /// <summary>
    /// Counts every row in the set; there is no predicate overload here.
    /// </summary>
    public int Count()
    {
        return _dbSet.Count();
    }

    public bool Exists(Expression<Func<TEntity, bool>> predicate)
    {
        // Any is translated into an existence check, so matching rows are not loaded.
        return _dbSet.Any(predicate);
    }

    public void Add(TEntity t)
    {
        _dbSet.Add(t);
    }

    public void AddRange(IEnumerable<TEntity> ts)
    {
        _dbSet.AddRange(ts);
    }

    public void Update(TEntity t)
    {
        _dbSet.Update(t);
    }

    public void UpdateRange(IEnumerable<TEntity> ts)
    {
        _dbSet.UpdateRange(ts);
    }

    public void Remove(TEntity t)
    {
        _dbSet.Remove(t);
    }

    public void RemoveRange(IEnumerable<TEntity> ts)
    {
        _dbSet.RemoveRange(ts);
    }

    public TEntity SingleOrDefault(Expression<Func<TEntity, bool>> predicate)
    {
        // Returns null when nothing matches and throws InvalidOperationException when more than
        // one row matches.
        return _dbSet.SingleOrDefault(predicate);
    }

    public TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate)
    {
        // With no ordering applied, which row comes back is not fixed when several rows match.
        return _dbSet.FirstOrDefault(predicate);
    }

    public IQueryable<TEntity> AsQueryable()
    {
        // Exposes the set itself, so callers can run it through BaseQuery.GetFiltered and
        // GetSorted and then page the result.
        return _dbSet;
    }

    #endregion

    #region Async

    public async Task AddAsync(TEntity t, CancellationToken cancellationToken = default)
    {
        // Stages the entity like Add; the async form matters only when a value generator needs to
        // reach the database.
        await _dbSet
            .AddAsync(t, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task AddRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        await _dbSet
            .AddRangeAsync(ts, cancellationToken)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// EF Core has no async Update, so the work is done synchronously, a completed task is
    /// returned, and the token is not used.
    /// </summary>
    public Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default)
    {
        _dbSet.Update(t);

        return Task.CompletedTask;
    }

    public Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        _dbSet.UpdateRange(ts);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Same pattern as UpdateAsync: Remove has no async form in EF Core.
    /// </summary>
    public Task RemoveAsync(TEntity t, CancellationToken cancellationToken = default)
    {
        _dbSet.Remove(t);

        return Task.CompletedTask;
    }

    public Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default)
    {
        _dbSet.RemoveRange(ts);

        return Task.CompletedTask;
    }

    public async Task<TEntity> FindAsync(TEntityId id, CancellationToken cancellationToken = default)
    {
        // FindAsync takes key values as an object array. It returns an already tracked entity
        // without a query, and returns null if none is found.
        return await _dbSet
            .FindAsync(new object[] { id }, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        return await _dbSet
            .FirstOrDefaultAsync(predicate, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<TEntity> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        // Throws when more than one row matches, like the sync form.
        return await _dbSet
            .SingleOrDefaultAsync(predicate, cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<int> CountAsync(CancellationToken cancellationToken = default)
    {
        return await _dbSet
            .CountAsync(cancellationToken)
            .ConfigureAwait(false);
    }

    public async Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default)
    {
        // Async existence check; it loads no rows.
        return await _dbSet
            .AnyAsync(predicate, cancellationToken)
            .ConfigureAwait(false);
    }

    #endregion
}
