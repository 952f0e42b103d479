/*
 * Delete-only repository base for soft-deletable entities, holding its own data accessor. Delete
 * methods skip entities whose IsDeleted is already true, call Delete on the rest and pass them to
 * the data query's Update or UpdateRange. Remove methods forward to the query's Remove calls. The
 * async methods do all their work synchronously and return completed tasks, so they can be awaited
 * but never yield.
 */
using Melrinix.X.Common.Core.Repositories;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class DRepository<T, U> : IDRepository<T, U>
    where T : class, IDeletableEntity<U>
{
    #region Ctors

    protected DRepository(IDataAccessor dataAccessor)
    {
        DataAccessor = dataAccessor;
    }

    #endregion

    #region Properties

    protected readonly IDataAccessor DataAccessor;

    #endregion

    #region Public Methods

    public virtual void Delete(T t)
    {
        // Already-deleted entities are left alone, so Delete runs at most once on each and no
        // update is issued for them.
        if (t.IsDeleted)
        {
            return;
        }
        
        t.Delete();
        DataAccessor.GetDataQuery<T, U>().Update(t);
    }

    public virtual void DeleteRange(IEnumerable<T> ts)
    {
        foreach (T t in ts)
        {
            if (t.IsDeleted)
            {
                continue;
            }
            
            t.Delete();
        }
        
        // The whole sequence is passed here, including entities skipped above, and ts is
        // enumerated a second time.
        DataAccessor.GetDataQuery<T, U>().UpdateRange(ts);
    }

    /// <summary>
    /// All the work happens before the method returns, so an exception from the accessor is thrown
    /// by this call itself rather than stored in the returned task.
    /// </summary>
    public virtual Task DeleteAsync(T t)
    {
        if (t.IsDeleted)
        {
            return Task.CompletedTask;
        }
        
        t.Delete();
        DataAccessor.GetDataQuery<T, U>().Update(t);
        
        return Task.CompletedTask;
    }

    public virtual Task DeleteRangeAsync(IEnumerable<T> ts)
    {
        foreach (T t in ts)
        {
            if (t.IsDeleted)
            {
                continue;
            }
            
            t.Delete();
        }

        DataAccessor.GetDataQuery<T, U>().UpdateRange(ts);

        return Task.CompletedTask;
    }

    public virtual void Remove(T t)
    {
        DataAccessor.GetDataQuery<T, U>().Remove(t);
    }

    /// <summary>
    /// This uses the synchronous Remove, not RemoveAsync.
    /// </summary>
    public virtual Task RemoveAsync(T t)
    {
        DataAccessor.GetDataQuery<T, U>().Remove(t);
        
        return Task.CompletedTask;
    }
    
    public virtual void RemoveRange(IEnumerable<T> ts)
    {
        DataAccessor.GetDataQuery<T, U>().RemoveRange(ts);
    }

    public virtual Task RemoveRangeAsync(IEnumerable<T> ts)
    {
        DataAccessor.GetDataQuery<T, U>().RemoveRange(ts);
        
        return Task.CompletedTask;
    }
    
    public virtual void RunInATransaction(Action action)
    {
        DataAccessor.RunInATransaction(action);
    }

    public virtual int SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    public virtual Task<int> SaveChangesAsync()
    {
        // Runs the synchronous save and wraps its result, so a return of 3 becomes a completed
        // Task<int> holding 3.
        return Task.FromResult(DataAccessor.SaveChanges());
    }

    #endregion
}
