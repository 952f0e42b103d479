/*
 * Layers update operations onto CRRepository for plain IEntity<U> types. Update, UpdateRange and
 * their async forms pass entities to the data query DataAccessor returns for T and U without
 * saving, and the explicit SaveChanges implementations return the accessor's count.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class CRURepository<T, U, Q> : CRRepository<T, U, Q>,
    ICRURepository<T,U,Q>
    where T : class, IEntity<U>
    where Q : BaseQuery<T, U>
{
    protected CRURepository(IDataAccessor dataAccessor) : base(dataAccessor)
    {
    }
    #region Update Methods
    public virtual void Update(T t)
    {
        DataAccessor.GetDataQuery<T, U> ().Update (t);
    }

    public virtual async Task UpdateAsync(T t)
    {
        await DataAccessor
                    .GetDataQuery<T, U> ().UpdateAsync (t).ConfigureAwait (false);
    }
    /// <summary>
    /// UpdateRange is virtual here, unlike its counterpart in the deletable hierarchy, so
    /// subclasses may replace how ranges are updated.
    /// </summary>
    public virtual void UpdateRange(IEnumerable<T> ts)
    {
        DataAccessor
            .GetDataQuery<T, U>().UpdateRange (ts);
    }

    public virtual async Task UpdateRangeAsync(IEnumerable<T> ts)
    {
       await DataAccessor
             .GetDataQuery<T, U>().UpdateRangeAsync (ts).ConfigureAwait (false);
    }
    

    #endregion

    #region SaveChanges Methods

    /// <summary>
    /// Because these are explicit, calls through the interfaces run this body even if a subclass
    /// hides the non-virtual public SaveChanges inherited from CRRepository.
    /// </summary>
    int ICRepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges ();
    }

    int ICRURepository<T, U, Q>.SaveChanges()
    {
        return DataAccessor.SaveChanges ();
    }

    async Task<int> ICRURepository<T, U, Q>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync ().ConfigureAwait (false);
    }

    async Task<int> ICRepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync ().ConfigureAwait (false);
    }
    int IURepository<T, U>.SaveChanges()
    {
        return DataAccessor.SaveChanges ();
    }

    async Task<int> IURepository<T, U>.SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync ().ConfigureAwait (false);
    }
    #endregion
}
