/*
 * Adds updates to creation and query-based reads. Redeclaring both save methods with new hides the
 * inherited ones.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRURepository<T, U, Q> : ICRRepository<T, U, Q>, IURepository<T, U>
    where T : class, IEntity<U>
    where Q : BaseQuery<T, U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
