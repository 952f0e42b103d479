/*
 * Update-side contract: mark one or many entities as modified, sync or async, run an action in a
 * transaction, and save.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IURepository<T, U> where T : class, IEntity<U>
{
    void Update(T t);

    Task UpdateAsync(T t);

    void UpdateRange(IEnumerable<T> ts);

    Task UpdateRangeAsync(IEnumerable<T> ts);

    void RunInATransaction(Action action);

    int SaveChanges();

    Task<int> SaveChangesAsync();
}
