/*
 * Declares the reads over T keyed by U: key and predicate lookups, row pages, projections of
 * selected fields, expression-based filtering and ordering, query objects of type Q, existence
 * checks and counts. Each synchronous member has an async twin. Predicates, selectors and sort
 * keys are expression trees, so an implementation can pass them to an IQueryable provider instead
 * of running them in memory.
 */
using System.Linq.Expressions;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.Repositories;

public interface IRRepository<T, U, Q> where T : class, IEntity<U>
    where Q : BaseQuery<T, U>
{
    #region Sync

    /// <summary>
    /// The tests expect null, not an exception, when the row is not visible, for example when it is
    /// soft-deleted.
    /// </summary>
    T Find(U id);

    T Find(Expression<Func<T, bool>> predicate);

    T FirstOrDefault(Expression<Func<T, bool>> predicate);

    /// <summary>
    /// offset counts rows, not pages. In the read test, Get(1, 1) over three rows ordered newest
    /// first returns the second one. limit defaults to 25.
    /// </summary>
    IEnumerable<T> Get(int offset, int limit = 25);

    /// <summary>
    /// Filters with Q.GetFiltered, orders by Q's Sort string and pages by its Offset and Limit. The
    /// query test traces "Rank,-name" with Offset 1 and Limit 2 to "c,b".
    /// </summary>
    IEnumerable<T> Get(Q query);

    /// <summary>
    /// Projects a matching row to a single value. With no match, the tests expect default(V), which
    /// is null for a string.
    /// </summary>
    V GetFields<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate);

    IEnumerable<V> GetFields<V>(Expression<Func<T, V>> selector, int offset, int limit = 25);

    IEnumerable<V> GetFieldsFiltered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25);

    /// <summary>
    /// orderBy returns object, so one signature accepts keys of any type, including value types
    /// such as an int rank.
    /// </summary>
    IEnumerable<V> GetFieldsFilteredAndOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<V> GetFieldsFilteredAndOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<V> GetFieldsOrdered<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<V> GetFieldsOrderedDescendingly<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<T> GetFiltered(Expression<Func<T, bool>> predicate, int offset, int limit = 25);

    IEnumerable<T> GetFilteredAndOrdered(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<T> GetFilteredAndOrderedDescendingly(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<T> GetOrdered(Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    IEnumerable<T> GetOrderedDescendingly(Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    bool Exists(Expression<Func<T, bool>> predicate);

    int Count(Expression<Func<T, bool>> predicate);

    #endregion

    #region Async

    Task<T> FindAsync(U id);

    Task<T> FindAsync(Expression<Func<T, bool>> predicate);

    Task<T> FirstOrDefaultAsync(Expression<Func<T, bool>> predicate);

    /// <summary>
    /// Must agree with Get(Q); the query test checks that both return the same page.
    /// </summary>
    Task<IEnumerable<T>> GetAsync(Q query);

    Task<V> GetFieldsAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate);

    Task<IEnumerable<T>> GetAsync(int offset, int limit = 25);

    Task<IEnumerable<T>> GetFilteredAsync(Expression<Func<T, bool>> predicate, int offset, int limit = 25);

    Task<IEnumerable<T>> GetOrderedAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<T>> GetOrderedDescendinglyAsync(Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<T>> GetFilteredAndOrderedAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<T>> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<T, V>> selector, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<T, V>> selector, Expression<Func<T, bool>> predicate, Expression<Func<T, object>> orderBy, int offset, int limit = 25);

    Task<bool> ExistsAsync(Expression<Func<T, bool>> predicate);

    Task<int> CountAsync(Expression<Func<T, bool>> predicate);

    #endregion
}
