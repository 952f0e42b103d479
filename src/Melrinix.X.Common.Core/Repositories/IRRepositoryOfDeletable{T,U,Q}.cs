/*
 * Carries the same extra deletable reads as the two-parameter contract, but builds on the
 * query-object read interface, so Q must be a query over T.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRRepositoryOfDeletable<T, U, Q> : IRRepository<T, U, Q>
    where T : class, IDeletableEntity<U>
    where Q : BaseQuery<T, U>
{
    T FindEvenIfDeleted(U id);

    IEnumerable<T> GetAll(int offset, int limit = 25);

    Task<T> FindEvenIfDeletedAsync(U id);

    Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25);
}
