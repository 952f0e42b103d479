/*
 * Create-side contract: add one or many entities, sync or async, run an action inside a
 * transaction, and persist staged changes.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRepository<T, U> where T : class, IEntity<U>
{
    void Add(T t);

    Task AddAsync(T t);

    void AddRange(IEnumerable<T> ts);

    Task AddRangeAsync(IEnumerable<T> ts);

    void RunInATransaction(Action action);

    int SaveChanges();

    Task<int> SaveChangesAsync();
}
