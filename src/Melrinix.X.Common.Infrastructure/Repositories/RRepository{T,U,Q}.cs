/*
 * Provides concrete synchronous read queries over entities of type T keyed by U, plus abstract
 * async counterparts that subclasses must implement. Every concrete method starts from the query
 * returned by DataAccessor.GetDataQuery<T, U>(). The paged methods then order, filter and
 * optionally project, and end with GetSkipped(offset, limit), which defaults to 25 rows. Get(Q)
 * instead lets the query object apply its own filter and sort, with GetSorted as an override
 * point. The only shared state is the accessor passed to the constructor.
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
    /// <summary>
    /// T must be a class implementing IEntity&lt;U&gt;, which has to expose the Id and CreatedAt
    /// members used below. Q must derive from BaseQuery&lt;T, U&gt; so it can filter, sort and
    /// carry Offset and Limit.
    /// </summary>
    public abstract class RRepository<T, U, Q> : IRRepository<T, U, Q> where T : class, IEntity<U>
        where Q : BaseQuery<T, U>
    {
        /// <summary>
        /// Set once by the constructor. Every concrete query here and in subclasses begins from
        /// GetDataQuery&lt;T, U&gt;() on this accessor.
        /// </summary>
        protected readonly IDataAccessor DataAccessor;

        /// <summary>
        /// Async forms are left to subclasses and keep the same parameter shapes and the limit
        /// default of 25 as the synchronous methods.
        /// </summary>
        public abstract Task<IEnumerable<T>> GetAsync(Q query);

        public abstract Task<V> GetFieldsAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate);

        public abstract Task<IEnumerable<T>> GetAsync(int offset, int limit = 25);

        public abstract Task<IEnumerable<T>> GetFilteredAsync(Expression<Func<T, bool>> predicate, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<T>> GetOrderedAsync(Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<T>> GetOrderedDescendinglyAsync(Expression<Func<T, object>> orderBy,
            int offset,
            int limit = 25);

        public abstract Task<IEnumerable<T>> GetFilteredAndOrderedAsync(Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<T>> GetFilteredAndOrderedDescendinglyAsync(
            Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<T, V>> selector, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(
            Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset,
            int limit = 25);

        public abstract Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate);

        public abstract Task<int> CountAsync(Expression<Func<T, bool>> predicate);

        /// <summary>
        /// Stores the accessor without checking it, so a null accessor only fails when the first
        /// query runs.
        /// </summary>
        protected RRepository(IDataAccessor dataAccessor)
        {
            DataAccessor = dataAccessor;
        }

        /// <summary>
        /// The order is fixed: the query object filters first, then GetSorted orders, then paging
        /// uses the query's own Offset and Limit. For example, Offset 50 and Limit 25 are handed to
        /// GetSkipped unchanged.
        /// </summary>
        public virtual IEnumerable<T> Get(Q query)
        {
            IQueryable<T> queryable = DataAccessor.GetDataQuery<T, U>().AsQueryable();
            queryable = query.GetFiltered(queryable);
            queryable = GetSorted(queryable, query);

            return queryable.GetSkipped(query.Offset, query.Limit);
        }

        /// <summary>
        /// Override point: a subclass can replace the sort while Get keeps the query's filtering
        /// and paging.
        /// </summary>
        protected virtual IQueryable<T> GetSorted(IQueryable<T> queryable, Q query)
        {
            return query.GetSorted(queryable);
        }

        public virtual T Find(U id)
        {
            // SingleOrDefault returns null when no entity has this Id and throws when more than
            // one does. Ids are compared with Equals on U.
            return DataAccessor.GetDataQuery<T, U>().SingleOrDefault(x => x.Id.Equals(id));
        }

        public virtual T Find(Expression<Func<T, bool>> predicate)
        {
            // Follows the same single-match rule as Find(id). FindAsync(predicate) below instead
            // takes the first match.
            return DataAccessor.GetDataQuery<T, U>().SingleOrDefault(predicate);
        }

        public virtual T FirstOrDefault(Expression<Func<T, bool>> predicate)
        {
            // No ordering is applied, so when several entities match, which one is returned
            // depends on the data source.
            return DataAccessor.GetDataQuery<T, U>().Where(predicate).FirstOrDefault();
        }

        public virtual IEnumerable<T> Get(int offset, int limit = 25)
        {
            // Ordering by CreatedAt ascending gives the pages a consistent sequence across calls
            // with different offsets.
            return DataAccessor.GetDataQuery<T, U>().OrderBy(x => x.CreatedAt).GetSkipped(offset, limit);
        }

        public virtual V GetFields<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate)
        {
            // Returns default(V) when nothing matches. With several matches and no ordering, the
            // projected row is whichever comes first from the source.
            return DataAccessor.GetDataQuery<T, U>().Where(predicate).Select(selector).FirstOrDefault();
        }

        public virtual IEnumerable<V> GetFields<V>(Expression<Func<T, V>> selector, int offset, int limit = 25)
        {
            // The projection comes after the CreatedAt ordering, so the selector does not have to
            // include CreatedAt.
            return DataAccessor.GetDataQuery<T, U>().OrderBy(x => x.CreatedAt).Select(selector).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<T> GetFiltered(Expression<Func<T, bool>> predicate, int offset, int limit = 25)
        {
            // The ordering is set before the filter, and the filtered rows are paged in CreatedAt
            // order.
            return DataAccessor.GetDataQuery<T, U>().OrderBy(x => x.CreatedAt).Where(predicate).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate, int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderBy(x => x.CreatedAt).Where(predicate).Select(selector)
                .GetSkipped(offset, limit);
        }

        public virtual IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            // Ascending order on a caller-chosen key, then filter, projection and paging. It
            // mirrors GetFilteredAndOrdered but returns only the selected fields.
            return DataAccessor.GetDataQuery<T, U>()
                .OrderBy(orderBy)
                .Where(predicate)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public virtual IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            // Same chain as the ascending form, except OrderByDescending puts the largest key
            // values on the first page.
            return DataAccessor.GetDataQuery<T, U>()
                .OrderByDescending(orderBy)
                .Where(predicate)
                .Select(selector)
                .GetSkipped(offset, limit);
        }

        public virtual IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderBy(orderBy).Select(selector).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<T, V>> selector,
            Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderByDescending(orderBy).Select(selector).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<T> GetFilteredAndOrdered(Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            // Returns whole entities in ascending orderBy order, filtered by predicate and paged
            // by offset and limit.
            return DataAccessor.GetDataQuery<T, U>().OrderBy(orderBy).Where(predicate).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<T> GetFilteredAndOrderedDescendingly(Expression<Func<T, bool>> predicate,
            Expression<Func<T, object>> orderBy,
            int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderByDescending(orderBy).Where(predicate).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<T> GetOrdered(Expression<Func<T, object>> orderBy, int offset, int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderBy(orderBy).GetSkipped(offset, limit);
        }

        public virtual IEnumerable<T> GetOrderedDescendingly(Expression<Func<T, object>> orderBy, int offset,
            int limit = 25)
        {
            return DataAccessor.GetDataQuery<T, U>().OrderByDescending(orderBy).GetSkipped(offset, limit);
        }

        public virtual bool Exists(Expression<Func<T, bool>> predicate)
        {
            // Delegates to an Exists call on the query itself rather than counting, so it answers
            // only whether a match is present.
            return DataAccessor.GetDataQuery<T, U>().Exists(predicate);
        }

        public virtual int Count(Expression<Func<T, bool>> predicate)
        {
            // Counts every match without paging, so the total can be used to work out how many
            // pages of limit rows exist.
            return DataAccessor.GetDataQuery<T, U>().Where(predicate).Count();
        }

        #region Async

        public virtual async Task<T> FindAsync(U id)
        {
            // Looks the key up through FindAsync on the query object. The synchronous Find instead
            // compares Id with SingleOrDefault.
            return await DataAccessor.GetDataQuery<T, U>().FindAsync(id).ConfigureAwait(false);
        }

        public virtual async Task<T> FindAsync(Expression<Func<T, bool>> predicate)
        {
            // Unlike the synchronous Find(predicate), this takes the first match and does not
            // throw on duplicates, so it behaves like FirstOrDefaultAsync below.
            return await DataAccessor.GetDataQuery<T, U>().FirstOrDefaultAsync(predicate).ConfigureAwait(false);
        }

        public virtual async Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate)
        {
            return await DataAccessor.GetDataQuery<T, U>().FirstOrDefaultAsync(predicate).ConfigureAwait(false);
        }

        #endregion
    }
}
