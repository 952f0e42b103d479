/*
 * Joins read and create contracts; new redeclares the save methods, hiding the inherited ones.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface ICRRepository<T, U> : IRRepository<T, U>, ICRepository<T, U>
    where T : class, IEntity<U>
{
    new int SaveChanges();

    new Task<int> SaveChangesAsync();
}
