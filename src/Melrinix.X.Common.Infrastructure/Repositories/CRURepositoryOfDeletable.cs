/*
 * Update layer for soft-deletable entities, built on the deletable create base, which
 * CRUDRepository uses for its Delete methods. Each update method gets the accessor's typed data
 * query and forwards the entity or sequence, and saving is left to SaveChanges or
 * SaveChangesAsync. Explicit implementations send SaveChanges from ICRepository, ICRRepository,
 * ICRURepository and IURepository straight to the accessor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class CRURepositoryOfDeletable<T, U> : CRRepositoryOfDeletable<T, U>, ICRURepository<T, U>
        where T : class, IDeletableEntity<U>
{
    #region Ctors

    protected CRURepositoryOfDeletable(IDataAccessor dataAccessor) : base(dataAccessor)
    {
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// CRUDRepository.Delete calls this after marking the entity, so an override here also runs for
    /// single deletes.
    /// </summary>
    public virtual void Update(T t)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .Update(t);
    }

    public virtual async Task UpdateAsync(T t)
    {
        await DataAccessor
              .GetDataQuery<T, U>()
              .UpdateAsync(t)
              .ConfigureAwait(false);
    }

    /// <summary>
    /// This method is not virtual, unlike the other update methods. CRUDRepository.DeleteRange
    /// calls it, so a subclass cannot change how bulk deletes are written.
    /// </summary>
    public void UpdateRange(IEnumerable<T> ts)
    {
        DataAccessor
           .GetDataQuery<T, U>()
           .UpdateRange(ts);
    }

    public virtual async Task UpdateRangeAsync(IEnumerable<T> ts)
    {
        await DataAccessor
              .GetDataQuery<T, U>()
              .UpdateRangeAsync(ts)
              .ConfigureAwait(false);
    }

    /// <summary>
    /// These bypass the virtual public SaveChanges and SaveChangesAsync inherited from
    /// CRRepositoryOfDeletable, so overrides of those are not reached through the interfaces.
    /// </summary>
    int ICRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> ICRepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    int ICRRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> ICRRepository<T, U>.SaveChangesAsync()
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
    
    int IURepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges();
    }

    async Task<int> IURepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync().ConfigureAwait(false);
    }

    #endregion
}
