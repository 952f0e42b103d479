/*
 * Implements read access for entities that are soft-deleted through an IsDeleted flag rather than
 * physically removed. Every method starts from DataAccessor.GetDataQuery and, with a few
 * exceptions, adds a !IsDeleted condition before any caller predicate, ordering, projection or
 * paging, so deleted rows stay hidden. FindEvenIfDeleted, GetAll and FindEvenIfDeletedAsync leave
 * out that condition and can return deleted rows. Derived classes must supply GetAllAsync, and
 * Get(Q) also relies on the inherited GetSorted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories
{
    public abstract class RRepositoryOfDeletable<T, U, Q>
        : RRepository<T, U, Q>, IRRepositoryOfDeletable<T, U, Q>
        where T : class, IDeletableEntity<U>
        where Q : BaseQuery<T, U>
    {
        /// <summary>
        /// Derived repositories decide whether this async listing includes deleted rows; nothing
        /// here fixes that.
        /// </summary>
        public abstract Task<IEnumerable<T>> GetAllAsync(int offset, int limit = 25);

        protected RRepositoryOfDeletable(IDataAccessor dataAccessor) : base(dataAccessor)
        {
        }

        /// <summary>
        /// No IsDeleted filter, so a soft-deleted entity is still returned by id. SingleOrDefault
        /// gives null when nothing matches and throws if more than one row has the id.
        /// </summary>
        public virtual T FindEvenIfDeleted(U id)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .SingleOrDefault(x => x.Id.Equals(id));
        }

        /// <summary>
        /// Lists every row, deleted or not, newest first by CreatedAt. With offset 50 and limit 25
        /// it yields rows 51 to 75 of that order. The result is a deferred query, so each
        /// enumeration runs it again.
        /// </summary>
        public virtual IEnumerable<T> GetAll(int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .OrderByDescending(x => x.CreatedAt)
                .Skip(offset)
                .Take(limit);
        }

        /// <summary>
        /// Same lookup as FindEvenIfDeleted, but a deleted entity is treated as absent and the
        /// method returns null.
        /// </summary>
        public override T Find(U id)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .SingleOrDefault(x => x.Id.Equals(id));
        }

        /// <summary>
        /// The caller's predicate is tested only against rows that are not deleted, so a deleted
        /// row can never be the first match.
        /// </summary>
        public override T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .FirstOrDefault(predicate);
        }

        /// <summary>
        /// This is the filtered counterpart of GetAll. The newest-first paging applies only to live
        /// rows, so deleted rows do not use up slots in a page.
        /// </summary>
        public override IEnumerable<T> Get(int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(x => x.CreatedAt)
                .Skip(offset)
                .Take(limit);
        }

        /// <summary>
        /// The caller picks the ordering key. Paging is applied after ordering, so the same offset
        /// gives a stable page only if the key orders rows without ties.
        /// </summary>
        public override IEnumerable<T> GetOrdered(Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(orderBy)
                .Skip(offset)
                .Take(limit);
        }

        public override IEnumerable<T> GetOrderedDescendingly(Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .Skip(offset)
                .Take(limit);
        }

        /// <summary>
        /// Projection happens after ordering and before paging, so the orderBy key may use fields
        /// the selector leaves out.
        /// </summary>
        public override IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(orderBy)
                .Select(selector)
                .Skip(offset)
                .Take(limit);
        }

        public override IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .Select(selector)
                .Skip(offset)
                .Take(limit);
        }

        /// <summary>
        /// Unlike FirstOrDefault, this throws if the predicate matches more than one live row.
        /// </summary>
        public override T Find(Expression<Func<T, bool>> predicate)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .SingleOrDefault(predicate);
        }

        /// <summary>
        /// The steps run in order. Deleted rows are removed first, then the query object's own
        /// filter is applied, then the inherited GetSorted runs, and paging comes last from the
        /// query's Offset and Limit. Paging before sorting would give pages of unsorted rows.
        /// </summary>
        public override IEnumerable<T> Get(Q query)
        {
            IQueryable<T> queryable = DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted);
            // GetFiltered receives the queryable that already excludes deleted rows, so a query
            // filter cannot bring them back.
            queryable = query.GetFiltered(queryable);
            queryable = GetSorted(queryable, query);

            return queryable.GetSkipped(query.Offset, query.Limit);
        }

        /// <summary>
        /// Returns the projection of the first live match, or the default of V when none match. No
        /// ordering is applied, so with several matches the chosen row is not fixed by this code.
        /// </summary>
        public override V GetFields<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .Where(predicate)
                .Select(selector)
                .FirstOrDefault();
        }

        /// <summary>
        /// When no ordering key is given, the default order is oldest first by CreatedAt.
        /// Get(offset, limit) uses newest first instead.
        /// </summary>
        public override IEnumerable<V> GetFields<V>(Expression<Func<T, V>> selector, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.CreatedAt)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25)
        {
            // The predicate comes after OrderBy. Where keeps the order it receives, so the
            // filtered rows stay sorted by CreatedAt.
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.CreatedAt)
                .Where(predicate)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(orderBy)
                .Where(predicate)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .Where(predicate)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<T> GetFiltered(Expression<Func<T, bool>> predicate, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(x => x.CreatedAt)
                .Where(predicate)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<T> GetFilteredAndOrdered(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderBy(orderBy)
                .Where(predicate)
                .GetSkipped(offset, limit);
        }

        public override IEnumerable<T> GetFilteredAndOrderedDescendingly(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .OrderByDescending(orderBy)
                .Where(predicate)
                .GetSkipped(offset, limit);
        }

        /// <summary>
        /// A match counts only if the row is live, so a deleted duplicate does not make this true.
        /// </summary>
        public override bool Exists(Expression<Func<T, bool>> predicate)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .Any(predicate);
        }

        /// <summary>
        /// Deleted rows are never counted, even when they satisfy the predicate.
        /// </summary>
        public override int Count(Expression<Func<T, bool>> predicate)
        {
            return DataAccessor
                .GetDataQuery<T, U>()
                .Where(x => !x.IsDeleted)
                .Count(predicate);
        }

        public override async Task<T> FindAsync(U id)
        {
            // The deleted check and the id check are folded into one predicate. This gives the
            // same result as the synchronous Find(U id).
            return await DataAccessor
                .GetDataQuery<T, U>()
                .SingleOrDefaultAsync(x => !x.IsDeleted && x.Id.Equals(id))
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The query runs synchronously on the calling thread. The returned task is already
        /// complete, so awaiting it does not free the thread while the database works.
        /// </summary>
        public override Task<T> FindAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(Find(predicate));
        }

        public override Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
        {
            return Task.FromResult(FirstOrDefault(predicate));
        }

        /// <summary>
        /// There is no IsDeleted condition, so the lookup can return a soft-deleted entity. This is
        /// the async counterpart of FindEvenIfDeleted.
        /// </summary>
        public virtual async Task<T> FindEvenIfDeletedAsync(U id)
        {
            return await DataAccessor
                .GetDataQuery<T, U>()
                .FindAsync(id)
                .ConfigureAwait(false);
        }
    }
}
