/*
 * Read plus update contract combined, adding no members of its own.
 */
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRURepository<T, U> : IRRepository<T, U>, IURepository<T, U> where T : class, IEntity<U>
{
}
