/*
 * Defines the test entity, its SQLite context, a query object and one repository subclass for each
 * repository family the tests exercise. Every repository takes an IDataAccessor, so a test can
 * build several over contexts that share one connection. Item's CreatedAt and Rank give the tests
 * known orderings, and IsDeleted lets the same rows serve the soft-delete checks.
 */
using System.Linq.Expressions;
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.Data;
using Melrinix.X.Common.Infrastructure.Repositories;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

namespace Melrinix.X.Common.Infrastructure.Tests;

/// <summary>
/// A soft-deletable test row. Delete only sets IsDeleted, leaving the row in place for a later
/// SaveChanges to update.
/// </summary>
public class Item : IDeletableEntity<int>
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Name { get; set; } = "";
    public int Rank { get; set; }
    public bool IsDeleted { get; set; }

    public void Delete()
    {
        IsDeleted = true;
    }
}

/// <summary>
/// Uses the connection it is given instead of a connection string, so every context built over one
/// open connection sees the same in-memory database.
/// </summary>
public class ItemContext(SqliteConnection connection) : DbContext
{
    public DbSet<Item> Items => Set<Item>();

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        options.UseSqlite(connection);
    }
}

/// <summary>
/// MinRank defaults to 0, so an ItemQuery without it keeps rows of rank 0 and up. With MinRank 1
/// the filter drops a rank-0 row, as in the query test.
/// </summary>
public class ItemQuery : BaseQuery<Item, int>
{
    public int MinRank { get; set; }

    public override IQueryable<Item> GetFiltered(IQueryable<Item> queryable)
    {
        return queryable.Where(x => x.Rank >= MinRank);
    }
}

/// <summary>
/// A full create, read, update and delete repository without a query type.
/// </summary>
public class Items(IDataAccessor dataAccessor) : CRUDRepository<Item, int>(dataAccessor);

/// <summary>
/// A read-only repository for deletable items. Normal reads hide soft-deleted rows;
/// FindEvenIfDeleted and GetAll do not.
/// </summary>
public class DeletableItems(IDataAccessor dataAccessor) : RRepositoryOfDeletable<Item, int>(dataAccessor);

/// <summary>
/// A delete-only repository, used to check Delete, DeleteRange and Remove apart from the CRUD one.
/// </summary>
public class Deleter(IDataAccessor dataAccessor) : DRepository<Item, int>(dataAccessor);

/// <summary>
/// A CRUD repository typed with ItemQuery. Each async override wraps the result of the matching
/// synchronous method in an already-completed task, so these async calls do their work before
/// returning.
/// </summary>
public class QueryItems(IDataAccessor dataAccessor) : CRUDRepository<Item, int, ItemQuery>(dataAccessor)
{
    /// <summary>
    /// Get runs fully before Task.FromResult, so an exception from it is thrown by this call rather
    /// than stored in the returned task.
    /// </summary>
    public override Task<IEnumerable<Item>> GetAsync(ItemQuery query) => Task.FromResult(Get(query));
    public override Task<V> GetFieldsAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, bool>> predicate) => Task.FromResult(GetFields(selector, predicate));
    public override Task<IEnumerable<Item>> GetAsync(int offset, int limit = 25) => Task.FromResult(Get(offset, limit));
    public override Task<IEnumerable<Item>> GetFilteredAsync(Expression<Func<Item, bool>> predicate, int offset, int limit = 25) => Task.FromResult(GetFiltered(predicate, offset, limit));
    public override Task<IEnumerable<Item>> GetOrderedAsync(Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetOrdered(orderBy, offset, limit));
    public override Task<IEnumerable<Item>> GetOrderedDescendinglyAsync(Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetOrderedDescendingly(orderBy, offset, limit));
    public override Task<IEnumerable<Item>> GetFilteredAndOrderedAsync(Expression<Func<Item, bool>> predicate, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFilteredAndOrdered(predicate, orderBy, offset, limit));
    public override Task<IEnumerable<Item>> GetFilteredAndOrderedDescendinglyAsync(Expression<Func<Item, bool>> predicate, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFilteredAndOrderedDescendingly(predicate, orderBy, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsAsync<V>(Expression<Func<Item, V>> selector, int offset, int limit = 25) => Task.FromResult(GetFields(selector, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsFilteredAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, bool>> predicate, int offset, int limit = 25) => Task.FromResult(GetFieldsFiltered(selector, predicate, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsOrderedAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsOrdered(selector, orderBy, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsOrderedDescendinglyAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsOrderedDescendingly(selector, orderBy, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsFilteredAndOrderedAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, bool>> predicate, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsFilteredAndOrdered(selector, predicate, orderBy, offset, limit));
    public override Task<IEnumerable<V>> GetFieldsFilteredAndOrderedDescendinglyAsync<V>(Expression<Func<Item, V>> selector, Expression<Func<Item, bool>> predicate, Expression<Func<Item, object>> orderBy, int offset, int limit = 25) => Task.FromResult(GetFieldsFilteredAndOrderedDescendingly(selector, predicate, orderBy, offset, limit));
    public override Task<bool> ExistsAsync(Expression<Func<Item, bool>> predicate) => Task.FromResult(Exists(predicate));
    public override Task<int> CountAsync(Expression<Func<Item, bool>> predicate) => Task.FromResult(Count(predicate));
    public override Task<IEnumerable<Item>> GetAllAsync(int offset, int limit = 25) => Task.FromResult(GetAll(offset, limit));
}
