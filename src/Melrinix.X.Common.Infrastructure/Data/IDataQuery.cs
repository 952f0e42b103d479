/*
 * Declares per-entity reading and change operations for entities keyed by TEntityId, the same
 * constraint GetDataQuery puts on its type arguments. Members that return IQueryable let callers
 * chain further LINQ before anything runs. The Add, Update and Remove members return no result, so
 * the count of affected rows comes back only from the accessor's SaveChanges or SaveChangesAsync.
 */
using System.Linq.Expressions;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Infrastructure.Data;

public interface IDataQuery<TEntity, TEntityId>
    where TEntity : class, IEntity<TEntityId>
{
    /// <summary>
    /// The key selector returns object, so a value-type key such as an int becomes a conversion to
    /// object inside the expression tree.
    /// </summary>
    IQueryable<TEntity> OrderByDescending(Expression<Func<TEntity, object>> orderBy);
    IQueryable<TEntity> OrderBy(Expression<Func<TEntity, object>> orderBy);
    IQueryable<TEntity> Where(Expression<Func<TEntity, bool>> predicate);
    int Count();
    bool Exists(Expression<Func<TEntity, bool>> predicate);
    void Add(TEntity t);
    void AddRange(IEnumerable<TEntity> ts);
    void Update(TEntity t);
    void UpdateRange(IEnumerable<TEntity> ts);
    void Remove(TEntity t);
    void RemoveRange(IEnumerable<TEntity> ts);
    TEntity? SingleOrDefault(Expression<Func<TEntity, bool>> predicate);
    TEntity? FirstOrDefault(Expression<Func<TEntity, bool>> predicate);
    Task AddAsync(TEntity t, CancellationToken cancellationToken = default);
    Task AddRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    Task UpdateAsync(TEntity t, CancellationToken cancellationToken = default);
    Task UpdateRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    Task RemoveAsync(TEntity t, CancellationToken cancellationToken = default);
    Task RemoveRangeAsync(IEnumerable<TEntity> ts, CancellationToken cancellationToken = default);
    /// <summary>
    /// The id has the entity's own key type, so a lookup by a key of another type does not compile.
    /// </summary>
    Task<TEntity?> FindAsync(TEntityId id, CancellationToken cancellationToken = default);
    Task<TEntity?> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    Task<TEntity?> SingleOrDefaultAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    Task<int> CountAsync(CancellationToken cancellationToken = default);
    Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate, CancellationToken cancellationToken = default);
    /// <summary>
    /// Exposes the entity set for queries these members don't cover, for example paging it with the
    /// GetSkipped extensions.
    /// </summary>
    IQueryable<TEntity> AsQueryable();
}
