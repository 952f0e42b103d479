/*
 * Declares the unit of data access: it hands out typed query objects per entity and key type, and
 * saves pending changes synchronously or asynchronously.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Infrastructure.Data;

public interface IDataAccessor
{
    IDataQuery<T, U> GetDataQuery<T, U>()
        where T : class, IEntity<U>;

    int SaveChanges();

    Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);

    void ApplySchemaChanges();

    void RunInATransaction(Action action);
}
