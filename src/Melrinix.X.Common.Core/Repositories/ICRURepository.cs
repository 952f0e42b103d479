/*
 * Adds update to read and create. New redeclares save methods declared by both bases.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRURepository<T, U> : ICRRepository<T, U>, IURepository<T, U>
    where T : class, IEntity<U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
