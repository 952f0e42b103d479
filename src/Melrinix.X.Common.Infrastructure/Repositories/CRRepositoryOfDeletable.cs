/*
 * Same create operations as CRRepository, but for entities that implement IDeletableEntity<U>, and
 * built on the deletable read base. Adds are handed to the accessor's typed data query. These
 * methods do not save, so SaveChanges or SaveChangesAsync must be called afterwards to get the
 * accessor's count.
 */
namespace Melrinix.X.Common.Infrastructure.Repositories;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Repositories;
using Core.Entities;
using Data;

public abstract class CRRepositoryOfDeletable<T, U> : RRepositoryOfDeletable<T, U>, ICRRepository<T, U>
    where T : class, IDeletableEntity<U>
{
    protected CRRepositoryOfDeletable(IDataAccessor dataAccessor) : base(dataAccessor) { }
    
    public virtual void Add(T t)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .Add(t);
    }

    public virtual async Task AddAsync(T t)
    {
        await DataAccessor
               .GetDataQuery<T, U>()
               .AddAsync(t)
               .ConfigureAwait(false);
    }

    public virtual void AddRange(IEnumerable<T> ts)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .AddRange(ts);
    }

    public virtual async Task AddRangeAsync(IEnumerable<T> ts)
    {
        await DataAccessor
               .GetDataQuery<T, U>()
               .AddRangeAsync(ts)
               .ConfigureAwait(false);
    }

    /// <summary>
    /// This method is virtual here, unlike in CRRepository, so a subclass can override both save
    /// paths.
    /// </summary>
    public virtual int SaveChanges()
    {
        return DataAccessor
           .SaveChanges();
    }

    public virtual async Task<int> SaveChangesAsync()
    {
        return await DataAccessor
                     .SaveChangesAsync()
                     .ConfigureAwait(false);
    }

    /// <summary>
    /// The action goes straight to the accessor, and any transaction handling belongs to the
    /// accessor.
    /// </summary>
    public virtual void RunInATransaction(Action action)
    {
        DataAccessor
           .RunInATransaction(action);
    }
}
