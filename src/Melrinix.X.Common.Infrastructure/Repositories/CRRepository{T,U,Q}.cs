/*
 * Supplies create operations for repositories of plain IEntity<U> types, mirroring the deletable
 * variant. Entities pass to the data query that DataAccessor returns for T and U, nothing here
 * calls SaveChanges on the caller's behalf, and RunInATransaction forwards the caller's action to
 * the accessor.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract class CRRepository<T, U, Q> : RRepository<T, U, Q>, ICRRepository<T, U, Q>
    where T : class, IEntity<U>
    where Q : BaseQuery<T, U>
{
    protected CRRepository(IDataAccessor dataAccessor) : base(dataAccessor)
    {
    }

    #region Create Implementation
    public virtual void Add(T t)
    {
        DataAccessor.GetDataQuery<T, U> ().Add (t);
    }

    public virtual async Task AddAsync(T t)
    {
         await DataAccessor
              .GetDataQuery<T, U> ().AddAsync (t).ConfigureAwait (false);
    }

    public virtual void AddRange(IEnumerable<T> ts)
    {
        DataAccessor
       .GetDataQuery<T, U> ().AddRange (ts);
    }

    public virtual async Task AddRangeAsync(IEnumerable<T> ts)
    {
        await DataAccessor
            .GetDataQuery<T, U> ().AddRangeAsync (ts).ConfigureAwait (false);
    }
    #endregion

    public virtual void RunInATransaction(Action action)
    {
        DataAccessor.RunInATransaction (action);
    }
    
    #region SaveChanges Implementations
    /// <summary>
    /// Unlike the other members this one is not virtual, so subclasses cannot override it; it
    /// returns whatever count the accessor reports.
    /// </summary>
    public int SaveChanges()
    {
        return DataAccessor.SaveChanges ();
    }

    public virtual async Task<int> SaveChangesAsync()
    {
        return await DataAccessor.SaveChangesAsync ().ConfigureAwait (false);
    }
    #endregion
}
