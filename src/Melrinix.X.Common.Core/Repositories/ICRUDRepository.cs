/*
 * Adds deletion to the create, read and update contract. New redeclares the save methods that both
 * bases declare.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRUDRepository<T, U> : ICRURepository<T, U>, IDRepository<T, U>
    where T : class, IDeletableEntity<U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
