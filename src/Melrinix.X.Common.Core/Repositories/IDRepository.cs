/*
 * Delete-side contract, limited to entities that implement IDeletableEntity. It offers both Delete
 * and Remove, each in single, range and async forms, together with a transaction wrapper and the
 * save methods.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IDRepository<T, U> where T : class, IDeletableEntity<U>
{
    void Delete(T t);

    Task DeleteAsync(T t);

    void DeleteRange(IEnumerable<T> ts);

    Task DeleteRangeAsync(IEnumerable<T> ts);

    void Remove(T t);

    Task RemoveAsync(T t);

    void RemoveRange(IEnumerable<T> ts);

    Task RemoveRangeAsync(IEnumerable<T> ts);

    void RunInATransaction(Action action);

    int SaveChanges();

    Task<int> SaveChangesAsync();
}
