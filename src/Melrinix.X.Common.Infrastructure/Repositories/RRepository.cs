/*
 * Provides the shared read-only queries for a repository over one entity type, each of which asks
 * the protected data accessor for a fresh query of that entity type. Each method builds a LINQ
 * pipeline in a fixed order: ordering, then filtering, then projection, then paging via
 * GetSkipped. The methods taking a BaseQuery let the query object apply its own filter and sort
 * before paging. Most Async variants just wrap their sync counterpart in Task.FromResult, while
 * FindAsync and FirstOrDefaultAsync await asynchronous operators on the data query.
 */
using System.Linq.Expressions;

using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Core.Repositories;
using Melrinix.X.Common.Infrastructure.Data;

namespace Melrinix.X.Common.Infrastructure.Repositories;

public abstract partial class RRepository<TEntity, TEntityId> : IRRepository<TEntity, TEntityId>
        where TEntity : class, IEntity<TEntityId>
{
        /// <summary>
        /// Set once in the constructor and shared by every query method and any subclass; each call
        /// asks it for a new query rather than reusing one.
        /// </summary>
        protected readonly IDataAccessor DataAccessor;

        /// <summary>
        /// Abstract, so each concrete repository fixes the entity and id types and supplies the
        /// accessor.
        /// </summary>
        protected RRepository(IDataAccessor dataAccessor)
        {
                DataAccessor = dataAccessor;
        }

        #region Sync

        /// <summary>
        /// Matches by Id.Equals rather than ==, because the generic TEntityId has no equality
        /// operator. With standard LINQ semantics SingleOrDefault returns null when nothing matches
        /// and throws if two rows share the id.
        /// </summary>
        public virtual TEntity Find(TEntityId id)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .SingleOrDefault(x => x.Id.Equals(id));
        }

        /// <summary>
        /// No ordering is applied, so when several rows match, which one comes back depends on the
        /// data source. This gives the same result as FirstOrDefault below.
        /// </summary>
        public virtual TEntity Find(Expression<Func<TEntity, bool>> predicate)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .FirstOrDefault(predicate);
        }


        public virtual TEntity FirstOrDefault(Expression<Func<TEntity, bool>> predicate)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .Where(predicate)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Orders by CreatedAt so that consecutive pages are taken from one fixed sequence. The
        /// limit defaults to 25 when the caller gives only an offset.
        /// </summary>
        public virtual IEnumerable<TEntity> Get(int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(x => x.CreatedAt)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// The steps must run in this order: filter, then sort, then page. That way the offset and
        /// limit count rows of the filtered, sorted result rather than of the whole set.
        /// </summary>
        public virtual IEnumerable<TEntity> Get<TQuery>(TQuery query) where TQuery : BaseQuery<TEntity, TEntityId>
        {
                IQueryable<TEntity> queryable = DataAccessor.GetDataQuery<TEntity, TEntityId>().AsQueryable();
                queryable = query.GetFiltered(queryable);
                queryable = query.GetSorted(queryable);

                return queryable
                        .GetSkipped(query.Offset, query.Limit);
        }

        /// <summary>
        /// Filters, projects with the selector and returns the first projected value, or default(V)
        /// when no row matches. Ordering is unspecified, as in Find.
        /// </summary>
        public virtual V GetFields<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .Where(predicate)
                        .Select(selector)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Sorting by CreatedAt happens before Select, because after projection the CreatedAt
        /// column may no longer exist in V.
        /// </summary>
        public virtual IEnumerable<V> GetFields<V>(Expression<Func<TEntity, V>> selector, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(x => x.CreatedAt)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Ordering comes before Where here, which is harmless: Where keeps the order of its input.
        /// For rows created at t1&lt;t2&lt;t3 where the predicate keeps t1 and t3, the result is
        /// t1, t3.
        /// </summary>
        public virtual IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(x => x.CreatedAt)
                        .Where(predicate)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// The orderBy key is typed object so that one signature accepts keys of any type. The
        /// caller picks the sort key, while filtering, projection and paging follow the same order
        /// as the methods above.
        /// </summary>
        public virtual IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(orderBy)
                        .Where(predicate)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Same pipeline as GetFieldsFilteredAndOrdered, but with a descending sort on the caller's
        /// key.
        /// </summary>
        public virtual IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderByDescending(orderBy)
                        .Where(predicate)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Has no predicate, so every row is sorted by the caller's key before projection and
        /// paging.
        /// </summary>
        public virtual IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(orderBy)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Descending counterpart of GetFieldsOrdered.
        /// </summary>
        public virtual IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderByDescending(orderBy)
                        .Select(selector)
                        .GetSkipped(offset, limit);
        }


        /// <summary>
        /// Returns whole entities in CreatedAt order, keeping only rows that satisfy the predicate
        /// before paging.
        /// </summary>
        public virtual IEnumerable<TEntity> GetFiltered(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(x => x.CreatedAt)
                        .Where(predicate)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Like GetFiltered, but sorted by a key the caller supplies instead of CreatedAt.
        /// </summary>
        public virtual IEnumerable<TEntity> GetFilteredAndOrdered(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(orderBy)
                        .Where(predicate)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Descending counterpart of GetFilteredAndOrdered.
        /// </summary>
        public virtual IEnumerable<TEntity> GetFilteredAndOrderedDescendingly(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderByDescending(orderBy)
                        .Where(predicate)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Pages over all rows sorted ascending by the caller's key.
        /// </summary>
        public virtual IEnumerable<TEntity> GetOrdered(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderBy(orderBy)
                        .GetSkipped(offset, limit);
        }

        /// <summary>
        /// Pages over all rows sorted descending by the caller's key.
        /// </summary>
        public virtual IEnumerable<TEntity> GetOrderedDescendingly(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .OrderByDescending(orderBy)
                        .GetSkipped(offset, limit);
        }


        /// <summary>
        /// Relies on an Exists operator on the data query itself rather than on Any.
        /// </summary>
        public virtual bool Exists(Expression<Func<TEntity, bool>> predicate)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .Exists(predicate);
        }

        /// <summary>
        /// Counts every row matching the predicate, with no paging applied.
        /// </summary>
        public virtual int Count(Expression<Func<TEntity, bool>> predicate)
        {
                return DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .Where(predicate)
                        .Count();
        }

        #endregion

        #region Async

        /// <summary>
        /// Delegates the lookup to the data query's own FindAsync, unlike the sync Find, which
        /// filters with SingleOrDefault. ConfigureAwait(false) lets the continuation run without
        /// returning to the caller's captured context.
        /// </summary>
        public virtual async Task<TEntity> FindAsync(TEntityId id)
        {
                return await DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .FindAsync(id)
                        .ConfigureAwait(false);
        }

        /// <summary>
        /// Awaits the data query's FirstOrDefaultAsync, so this and FirstOrDefaultAsync below run
        /// the same query.
        /// </summary>
        public virtual async Task<TEntity> FindAsync(Expression<Func<TEntity, bool>> predicate)
        {
                return await DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .FirstOrDefaultAsync(predicate)
                        .ConfigureAwait(false);
        }

        public virtual async Task<TEntity> FirstOrDefaultAsync(Expression<Func<TEntity, bool>> predicate)
        {
                return await DataAccessor
                        .GetDataQuery<TEntity, TEntityId>()
                        .FirstOrDefaultAsync(predicate)
                        .ConfigureAwait(false);
        }


        /// <summary>
        /// Runs Get synchronously on the caller's thread and returns an already-completed task.
        /// Because this method is not async, an exception from Get is thrown directly to the caller
        /// instead of being stored in the returned task. The same holds for the other
        /// Task.FromResult wrappers below.
        /// </summary>
        public virtual Task<IEnumerable<TEntity>> GetAsync<Q>(Q query) where Q : BaseQuery<TEntity, TEntityId>
        {
                return Task.FromResult(Get(query));
        }

        /// <summary>
        /// Wraps the single-value GetFields, so the task's result is default(V) when nothing
        /// matches.
        /// </summary>
        public virtual Task<V> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate)
        {
                return Task.FromResult(GetFields(selector, predicate));
        }

        /// <summary>
        /// Wraps the paged Get, keeping its CreatedAt ordering and default limit of 25.
        /// </summary>
        public virtual Task<IEnumerable<TEntity>> GetAsync(int offset, int limit = 25)
        {
                return Task.FromResult(Get(offset, limit));
        }

        public virtual Task<IEnumerable<TEntity>> GetFilteredAsync(Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25)
        {
                return Task.FromResult(GetFiltered(predicate, offset, limit));
        }

        public virtual Task<IEnumerable<TEntity>> GetOrderedAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetOrdered(orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<TEntity>> GetOrderedDescendinglyAsync(Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetOrderedDescendingly(orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<TEntity>> GetFilteredAndOrderedAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFilteredAndOrdered(predicate, orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<TEntity>> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFilteredAndOrderedDescendingly(predicate, orderBy, offset, limit));
        }


        /// <summary>
        /// Wraps the CreatedAt-ordered projection overload of GetFields.
        /// </summary>
        public virtual Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<TEntity, V>> selector, int offset, int limit = 25)
        {
                return Task.FromResult(GetFields(selector, offset, limit));
        }

        public virtual Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, int offset, int limit = 25)
        {
                return Task.FromResult(GetFieldsFiltered(selector, predicate, offset, limit));
        }

        public virtual Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFieldsOrdered(selector, orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFieldsOrderedDescendingly(selector, orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFieldsFilteredAndOrdered(selector, predicate, orderBy, offset, limit));
        }

        public virtual Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<TEntity, V>> selector, Expression<Func<TEntity, bool>> predicate, Expression<Func<TEntity, object>> orderBy, int offset, int limit = 25)
        {
                return Task.FromResult(GetFieldsFilteredAndOrderedDescendingly(selector, predicate, orderBy, offset, limit));
        }


        /// <summary>
        /// Completed-task wrapper over Exists.
        /// </summary>
        public virtual Task<bool> ExistsAsync(Expression<Func<TEntity, bool>> predicate)
        {
                return Task.FromResult(Exists(predicate));
        }

        /// <summary>
        /// Completed-task wrapper over the predicate Count.
        /// </summary>
        public virtual Task<int> CountAsync(Expression<Func<TEntity, bool>> predicate)
        {
                return Task.FromResult(Count(predicate));
        }



        /// <summary>
        /// Applies only the query's filter, without sorting or paging. The result is therefore the
        /// total number of matches, which can sit alongside one page from Get(query) to report how
        /// many rows exist in all.
        /// </summary>
        public virtual int Count<TQuery>(TQuery query) where TQuery : BaseQuery<TEntity, TEntityId>
        {
                IQueryable<TEntity> queryable = DataAccessor.GetDataQuery<TEntity, TEntityId>().AsQueryable();
                queryable = query.GetFiltered(queryable);

                return queryable
                        .Count();
        }

        /// <summary>
        /// Does the same work as Count(query), inlined rather than delegated, and returns the count
        /// in a completed task.
        /// </summary>
        public virtual Task<int> CountAsync<TQuery>(TQuery query) where TQuery : BaseQuery<TEntity, TEntityId>
        {
                IQueryable<TEntity> queryable = DataAccessor.GetDataQuery<TEntity, TEntityId>()
                        .AsQueryable();

                queryable = query.GetFiltered(queryable);

                return Task.FromResult(
                        queryable
                                .Count()
                );
        }

        /// <summary>
        /// Same filter, sort and page steps as Get(query), with projection placed after sorting so
        /// the sort can still use entity members. Projection also comes before paging, so the page
        /// is taken from the projected rows.
        /// </summary>
        public virtual IEnumerable<V> GetFields<V, TQuery>(Expression<Func<TEntity, V>> selector, TQuery query) where TQuery : BaseQuery<TEntity, TEntityId>
        {
                IQueryable<TEntity> queryable = DataAccessor.GetDataQuery<TEntity, TEntityId>().AsQueryable();
                queryable = query.GetFiltered(queryable);
                queryable = query.GetSorted(queryable);

                return queryable
                        .Select(selector)
                        .GetSkipped(query.Offset, query.Limit);
        }

        /// <summary>
        /// Completed-task wrapper over GetFields(selector, query).
        /// </summary>
        public virtual Task<IEnumerable<V>> GetFieldsAsync<V, TQuery>(Expression<Func<TEntity, V>> selector, TQuery query) where TQuery : BaseQuery<TEntity, TEntityId>
        {
                return Task.FromResult(GetFields(selector, query));
        }

        #endregion
}
