/*
 * Create-side repository for TEntity keyed by TEntityId, built on the inherited read base and
 * using its DataAccessor. Each add method gets the typed data query from the accessor and passes
 * the entity or sequence to it. None of them calls SaveChanges, so callers follow up with
 * SaveChanges or SaveChangesAsync, and can wrap the whole sequence in RunInATransaction.
 */
namespace Melrinix.X.Common.Infrastructure.Repositories;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Repositories;
using Core.Entities;
using Data;

public abstract class CRRepository<TEntity, TEntityId> :
    RRepository<TEntity, TEntityId>, ICRRepository<TEntity, TEntityId>
    where TEntity : class, IEntity<TEntityId>
{
    protected CRRepository(IDataAccessor dataAccessor) : base(dataAccessor) { }

    public virtual void Add(TEntity t)
    {
        // The data query is fetched again on each call and is not cached in a field.
        this.DataAccessor
            .GetDataQuery<TEntity, TEntityId>()
            .Add(t);
    }

    public virtual async Task AddAsync(TEntity t)
    {
        // ConfigureAwait(false) lets the continuation run off the caller's synchronization
        // context, which is fine because nothing after the await needs that context.
        await this.DataAccessor
                  .GetDataQuery<TEntity, TEntityId>()
                  .AddAsync(t)
                  .ConfigureAwait(false);
    }

    public virtual void AddRange(IEnumerable<TEntity> ts)
    {
        this.DataAccessor
            .GetDataQuery<TEntity, TEntityId>()
            .AddRange(ts);
    }

    public virtual async Task AddRangeAsync(IEnumerable<TEntity> ts)
    {
        await this.DataAccessor
                  .GetDataQuery<TEntity, TEntityId>()
                  .AddRangeAsync(ts)
                  .ConfigureAwait(false);
    }

    public virtual void RunInATransaction(Action action)
    {
        this.DataAccessor.RunInATransaction(action);
    }

    /// <summary>
    /// This method is not virtual, unlike SaveChangesAsync, so subclasses can override only the
    /// async save path.
    /// </summary>
    public int SaveChanges()
    {
        return this.DataAccessor.SaveChanges();
    }

    public virtual async Task<int> SaveChangesAsync()
    {
        return await this.DataAccessor
                         .SaveChangesAsync()
                         .ConfigureAwait(false);
    }
}
