/*
 * Full create, update and delete repository for soft-deletable entities, with two ways to get rid
 * of an entity. Delete and its variants first call the entity's own Delete method and then send it
 * through Update or UpdateRange, so the change is written as an update. Remove and its variants
 * instead hand the entity to the data query's Remove calls. Every explicit SaveChanges
 * implementation forwards to the same DataAccessor call, so the result is the same whichever
 * interface the caller holds.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class CRUDRepository<T, U> : CRURepositoryOfDeletable<T, U>, ICRUDRepository<T, U> where T : class, IDeletableEntity<U>
{
    #region Ctors

    protected CRUDRepository(IDataAccessor dataAccessor) : base(dataAccessor)
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Delete is not virtual, but Update is, so a subclass override of Update also changes what
    /// Delete writes. No IsDeleted check is made, so an already-deleted entity is marked again.
    /// </summary>
    public void Delete(T t)
    {
        t.Delete();

        Update(t);
    }

    public virtual async Task DeleteAsync(T t)
    {
        t.Delete();

        await UpdateAsync(t).ConfigureAwait(false);
    }

    public void DeleteRange(IEnumerable<T> ts)
    {
        // ts is walked here and walked again by UpdateRange, so it must yield the same instances
        // on both passes for the marks to reach the update.
        foreach (T t in ts)
        {
            t.Delete();
        }

        UpdateRange(ts);
    }

    public virtual async Task DeleteRangeAsync(IEnumerable<T> ts)
    {
        foreach (T t in ts)
        {
            t.Delete();
        }

        await UpdateRangeAsync(ts).ConfigureAwait(false);
    }
    
    /// <summary>
    /// These explicit implementations call DataAccessor directly, so an override of the inherited
    /// virtual SaveChangesAsync is not reached through these interfaces.
    /// </summary>
    int ICRUDRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> ICRUDRepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    int ICRURepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> ICRURepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    int ICRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> ICRepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    int IURepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> IURepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    int IDRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> IDRepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Removal goes straight to the data query and never calls the entity's Delete method, unlike
    /// Delete above.
    /// </summary>
    public void Remove(T t)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .Remove(t);
    }

    public virtual async Task RemoveAsync(T t)
    {
        await DataAccessor
              .GetDataQuery<T, U>()
              .RemoveAsync(t)
              .ConfigureAwait(false);
    }

    public void RemoveRange(IEnumerable<T> ts)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .RemoveRange(ts);
    }

    public virtual async Task RemoveRangeAsync(IEnumerable<T> ts)
    {
        await DataAccessor
              .GetDataQuery<T, U>()
              .RemoveRangeAsync(ts)
              .ConfigureAwait(false);
    }
    
    #endregion
}
