/*
 * Standalone create-only repository base for IEntity<U> that holds the data accessor itself
 * instead of inheriting it. Each add method gets the typed data query from the accessor and
 * forwards the entity or sequence. SaveChanges or SaveChangesAsync must be called afterwards to
 * get the accessor's save count.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class CRepository<T, U> : ICRepository<T, U> where T : class, IEntity<U>
{
    #region Ctors

    protected CRepository(IDataAccessor dataAccessor)
    {
        DataAccessor = dataAccessor;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Assigned once in the constructor and shared by every method. Because it is readonly,
    /// subclasses cannot replace it after construction.
    /// </summary>
    protected readonly IDataAccessor DataAccessor;

    #endregion

    #region Public Methods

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

    public virtual void RunInATransaction(Action action)
    {
        DataAccessor
           .RunInATransaction(action);
    }

    /// <summary>
    /// This method is not virtual, so only the async save can be overridden.
    /// </summary>
    public int SaveChanges()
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

    #endregion
}
