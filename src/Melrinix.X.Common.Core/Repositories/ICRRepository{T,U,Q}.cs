/*
 * Joins query-based reads with creation. Both save methods are redeclared with new, so calls
 * through this combined interface bind to these declarations.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRRepository<T, U, Q> : IRRepository<T, U, Q>, ICRepository<T, U>
    where T : class, IEntity<U>
    where Q : BaseQuery<T, U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
