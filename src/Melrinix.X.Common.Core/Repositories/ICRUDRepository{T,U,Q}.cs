/*
 * Adds deletion to create, read and update, which narrows T to deletable entities. Both save
 * methods are redeclared with new.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRUDRepository<T, U, Q> : ICRURepository<T, U, Q>, IDRepository<T, U>
    where T : class, IDeletableEntity<U>
    where Q : BaseQuery<T, U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
