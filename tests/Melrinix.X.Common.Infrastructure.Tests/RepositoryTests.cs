/*
 * Drives the repository classes from TestModel against an in-memory SQLite database. xUnit builds
 * a new instance per test, so the constructor gives each test its own open connection and schema,
 * and Dispose throws that database away. Rows are seeded through a separate context and read back
 * through a fresh DataAccessor. Assertions therefore see what reached the database, not entities a
 * repository still tracks. Expected name lists follow from each item's Rank and its CreatedAt day.
 */
using Melrinix.X.Common.Infrastructure.Data;
using Microsoft.Data.Sqlite;

namespace Melrinix.X.Common.Infrastructure.Tests;

public class RepositoryTests : IDisposable
{
    private readonly SqliteConnection _connection = new("DataSource=:memory:");

    public RepositoryTests()
    {
        _connection.Open();
        // EnsureCreated runs on a throwaway context; the schema lives on the connection, which
        // outlives that context.
        new ItemContext(_connection).Database.EnsureCreated();
    }

    public void Dispose()
    {
        _connection.Dispose();
    }

    /// <summary>
    /// A new context per call keeps repositories within one test from sharing tracked entities.
    /// </summary>
    private DataAccessor Accessor()
    {
        return new DataAccessor(new ItemContext(_connection));
    }

    /// <summary>
    /// day sets the CreatedAt day of month, which fixes the creation order that the default
    /// orderings follow.
    /// </summary>
    private static Item NewItem(string name, int rank, int day, bool isDeleted = false)
    {
        return new Item { Name = name, Rank = rank, CreatedAt = new DateTime(2026, 1, day), IsDeleted = isDeleted };
    }

    /// <summary>
    /// Its own context is disposed on return, so the items carry database-generated Ids but are
    /// untracked when a repository receives them.
    /// </summary>
    private Item[] Seed(params Item[] items)
    {
        using ItemContext context = new(_connection);
        context.Items.AddRange(items);
        context.SaveChanges();

        return items;
    }

    private static string Names(IEnumerable<Item> items)
    {
        return string.Join(",", items.Select(x => x.Name));
    }

    [Fact]
    public void ApplySchemaChanges_LetsANewDatabaseSaveAndReadAnEntity()
    {
        using SqliteConnection connection = new("DataSource=:memory:");
        connection.Open();
        // This connection never ran EnsureCreated, so the save below succeeds only if
        // ApplySchemaChanges created the table.
        DataAccessor accessor = new(new ItemContext(connection));

        accessor.ApplySchemaChanges();
        new Items(accessor).Add(NewItem("a", 1, 1));
        accessor.SaveChanges();

        Assert.Equal("a", new Items(new DataAccessor(new ItemContext(connection))).Find(x => x.Rank == 1).Name);
    }

    [Fact]
    public async Task Create_AddsAreSavedThroughBothRepositoryFamilies()
    {
        Items items = new(Accessor());
        items.Add(NewItem("a", 1, 1));
        items.AddRange([NewItem("b", 1, 2), NewItem("c", 1, 3)]);
        await items.AddAsync(NewItem("d", 1, 4));
        await items.AddRangeAsync([NewItem("e", 1, 5)]);
        // One per added row: 1 + 2 + 1 + 1 = 5. The query-typed repository below counts 4 the same
        // way.
        Assert.Equal(5, items.SaveChanges());

        QueryItems queryItems = new(Accessor());
        queryItems.Add(NewItem("f", 2, 6));
        queryItems.AddRange([NewItem("g", 2, 7)]);
        await queryItems.AddAsync(NewItem("h", 2, 8));
        await queryItems.AddRangeAsync([NewItem("i", 2, 9)]);
        Assert.Equal(4, await queryItems.SaveChangesAsync());

        // Get without an ordering is expected to return newest CreatedAt first, so day 9 (i) leads
        // and day 1 (a) ends the list.
        Assert.Equal("i,h,g,f,e,d,c,b,a", Names(new Items(Accessor()).Get(0)));
    }

    [Fact]
    public async Task Read_FindsPagesFiltersOrdersProjectsAndCounts()
    {
        Item[] seeded = Seed(NewItem("a", 3, 2), NewItem("b", 1, 3), NewItem("c", 2, 1));
        Items items = new(Accessor());

        Assert.Equal("a", items.Find(seeded[0].Id).Name);
        Assert.Equal("a", (await items.FindAsync(seeded[0].Id)).Name);
        Assert.Equal("b", items.Find(x => x.Rank == 1).Name);
        // Newest first is b (day 3), a (day 2), c (day 1); skipping one row and taking one leaves
        // a.
        Assert.Equal("a", Names(items.Get(1, 1)));
        // Filtered and projected reads are expected oldest first, so c (day 1) comes before a (day
        // 2).
        Assert.Equal("c,a", Names(items.GetFiltered(x => x.Rank > 1, 0)));
        Assert.Equal("b,c,a", Names(items.GetOrdered(x => x.Rank, 0)));
        Assert.Equal("a,c,b", Names(items.GetOrderedDescendingly(x => x.Rank, 0)));
        Assert.Equal("c,a", string.Join(",", items.GetFields(x => x.Name, 0, 2)));
        Assert.Equal(1, items.GetFields(x => x.Rank, x => x.Name == "b"));
        Assert.True(items.Exists(x => x.Rank == 2));
        Assert.False(items.Exists(x => x.Rank == 9));
        // a (rank 3) and c (rank 2) match.
        Assert.Equal(2, items.Count(x => x.Rank >= 2));
    }

    [Fact]
    public async Task QueryObjects_FilterSortAndPage()
    {
        Seed(NewItem("a", 1, 1), NewItem("b", 2, 2), NewItem("c", 2, 3), NewItem("d", 3, 4), NewItem("e", 0, 5));
        // MinRank 1 drops e (rank 0). Rank ascending, then name descending, gives a, c, b, d, and
        // Offset 1 with Limit 2 keeps c, b. Sort names match properties whatever their case.
        ItemQuery query = new() { MinRank = 1, Sort = "Rank,-name", Offset = 1, Limit = 2 };
        Items items = new(Accessor());

        Assert.Equal("c,b", Names(items.Get(query)));
        Assert.Equal("c,b", Names(await items.GetAsync(query)));
        // Count(query) filters but does not page, so all four rows of rank 1 or more are counted.
        Assert.Equal(4, items.Count(query));
        Assert.Equal(["c", "b"], items.GetFields(x => x.Name, query));
        Assert.Equal("c,b", Names(new QueryItems(Accessor()).Get(query)));
    }

    [Fact]
    public async Task DeletableReads_HideSoftDeletedItemsButFindEvenIfDeletedAndGetAllInclude()
    {
        Item[] seeded = Seed(NewItem("a", 1, 1), NewItem("b", 1, 2, isDeleted: true));
        DeletableItems items = new(Accessor());
        ItemQuery query = new() { MinRank = 1 };

        // b was seeded already deleted, and every ordinary read here must skip it. Find by key
        // returns null rather than throwing.
        Assert.Null(items.Find(seeded[1].Id));
        Assert.Null(await items.FindAsync(seeded[1].Id));
        Assert.Null(items.Find(x => x.Name == "b"));
        Assert.Null(await items.FindAsync(x => x.Name == "b"));
        Assert.Null(await items.FirstOrDefaultAsync(x => x.Name == "b"));
        Assert.Null(items.GetFields(x => x.Name, x => x.Name == "b"));
        Assert.Equal("a", items.Find(seeded[0].Id).Name);
        // Only FindEvenIfDeleted and GetAll see b, and GetAll lists it first because it is newer.
        Assert.Equal("b", items.FindEvenIfDeleted(seeded[1].Id).Name);
        Assert.Equal("a", Names(items.Get(0)));
        Assert.Equal("a", Names(items.Get(query)));
        Assert.Equal("a", Names(items.GetOrdered(x => x.Name, 0)));
        Assert.Equal("a", Names(items.GetFiltered(x => x.Rank == 1, 0)));
        Assert.Equal("a", Names(items.GetFilteredAndOrdered(x => x.Rank == 1, x => x.Rank, 0)));
        Assert.Equal("a", Names(items.GetFilteredAndOrderedDescendingly(x => x.Rank == 1, x => x.Rank, 0)));
        Assert.Equal(["a"], items.GetFields(x => x.Name, 0));
        Assert.Equal(["a"], items.GetFields(x => x.Name, query));
        Assert.Equal(["a"], items.GetFieldsFiltered(x => x.Name, x => x.Rank == 1, 0));
        Assert.Equal(["a"], items.GetFieldsFilteredAndOrdered(x => x.Name, x => x.Rank == 1, x => x.Rank, 0));
        Assert.Equal(["a"], items.GetFieldsFilteredAndOrderedDescendingly(x => x.Name, x => x.Rank == 1, x => x.Rank, 0));
        Assert.False(items.Exists(x => x.Name == "b"));
        Assert.Equal(1, items.Count(x => x.Rank == 1));
        Assert.Equal(1, items.Count(query));
        Assert.Equal(1, await items.CountAsync(query));
        Assert.Equal("b,a", Names(items.GetAll(0)));

        QueryItems queryItems = new(Accessor());
        // The CRUD repositories, with and without a query type, are expected to hide b in the same
        // way.
        Assert.Null(new Items(Accessor()).Find(seeded[1].Id));
        Assert.Null(queryItems.Find(seeded[1].Id));
        Assert.Null(await queryItems.FindAsync(seeded[1].Id));
        Assert.Null(queryItems.Find(x => x.Name == "b"));
        Assert.Null(await queryItems.FindAsync(x => x.Name == "b"));
        Assert.Null(await queryItems.FirstOrDefaultAsync(x => x.Name == "b"));
        Assert.Null(queryItems.GetFields(x => x.Name, x => x.Name == "b"));
        Assert.Equal("a", Names(queryItems.Get(query)));
        Assert.Equal("a", Names(queryItems.GetFiltered(x => x.Rank == 1, 0)));
        Assert.Equal("a", Names(queryItems.GetFilteredAndOrdered(x => x.Rank == 1, x => x.Rank, 0)));
        Assert.Equal("a", Names(queryItems.GetFilteredAndOrderedDescendingly(x => x.Rank == 1, x => x.Rank, 0)));
        Assert.Equal(["a"], queryItems.GetFields(x => x.Name, 0));
        Assert.Equal(["a"], queryItems.GetFieldsFiltered(x => x.Name, x => x.Rank == 1, 0));
        Assert.Equal(["a"], queryItems.GetFieldsFilteredAndOrdered(x => x.Name, x => x.Rank == 1, x => x.Rank, 0));
        Assert.Equal(["a"], queryItems.GetFieldsFilteredAndOrderedDescendingly(x => x.Name, x => x.Rank == 1, x => x.Rank, 0));
        Assert.False(queryItems.Exists(x => x.Name == "b"));
        Assert.Equal(1, queryItems.Count(x => x.Rank == 1));
    }

    [Fact]
    public void Update_SavesChangedItems()
    {
        Item[] seeded = Seed(NewItem("a", 1, 1), NewItem("b", 1, 2), NewItem("c", 1, 3));
        Items items = new(Accessor());

        // The seeded items come from a disposed context, so Update and UpdateRange must save
        // entities this repository never loaded.
        seeded[0].Name = "a2";
        items.Update(seeded[0]);
        seeded[1].Name = "b2";
        seeded[2].Name = "c2";
        items.UpdateRange([seeded[1], seeded[2]]);
        items.SaveChanges();

        Assert.Equal("c2,b2,a2", Names(new Items(Accessor()).Get(0)));
    }

    [Fact]
    public void SoftDelete_MarksItemsDeletedAndLeavesAnAlreadyDeletedItemAlone()
    {
        Item[] seeded = Seed(NewItem("a", 1, 1), NewItem("b", 1, 2), NewItem("c", 1, 3), NewItem("d", 1, 4, isDeleted: true));
        Items items = new(Accessor());
        items.Delete(seeded[0]);
        items.DeleteRange([seeded[1]]);
        items.SaveChanges();

        // The delete-only repository is expected to give the same outcome as the CRUD one.
        Deleter deleter = new(Accessor());
        deleter.DeleteRange([seeded[2]]);
        // d is already deleted. The expected names still show d, so this rename must not be saved.
        seeded[3].Name = "changed";
        deleter.Delete(seeded[3]);
        deleter.SaveChanges();

        // GetAll includes soft-deleted rows, so all four come back, each with IsDeleted set.
        Item[] read = new Items(Accessor()).GetAll(0).ToArray();
        Assert.All(read, x => Assert.True(x.IsDeleted));
        Assert.Equal("d,c,b,a", Names(read));
    }

    [Fact]
    public void HardRemove_LeavesNoRow()
    {
        Item[] seeded = Seed(NewItem("a", 1, 1), NewItem("b", 1, 2), NewItem("c", 1, 3));
        Items items = new(Accessor());
        items.Remove(seeded[0]);
        items.RemoveRange([seeded[1]]);
        items.SaveChanges();

        Deleter deleter = new(Accessor());
        deleter.Remove(seeded[2]);
        deleter.SaveChanges();

        // GetAll lists soft-deleted rows too, so an empty result means the rows are gone rather
        // than flagged.
        Assert.Empty(new Items(Accessor()).GetAll(0));
    }

    [Fact]
    public void RunInATransaction_KeepsWhatItSavedAndNothingWhenTheActionThrows()
    {
        Items items = new(Accessor());
        items.RunInATransaction(() =>
        {
            items.Add(NewItem("kept", 1, 1));
            // This save happens inside the transaction, and the row is expected to survive once
            // the action returns.
            items.SaveChanges();
        });

        InvalidOperationException error = new("stop");
        // The same exception object must come out unwrapped, and the row saved before the throw
        // must not persist.
        Assert.Same(error, Assert.Throws<InvalidOperationException>(() => items.RunInATransaction(() =>
        {
            items.Add(NewItem("lost", 1, 2));
            items.SaveChanges();
            throw error;
        })));

        Assert.Equal("kept", Names(new Items(Accessor()).Get(0)));
    }

    [Fact]
    public void Sort_SkipsUnknownNamesAndOrdersByCreatedAtWhenEmpty()
    {
        Seed(NewItem("a", 2, 3), NewItem("b", 1, 1), NewItem("c", 3, 2));
        Items items = new(Accessor());

        // Ordering oldest first by CreatedAt gives b (day 1), c (day 2), a (day 3).
        Assert.Equal("b,c,a", Names(items.Get(new ItemQuery { Sort = "" })));
        // The unknown name is skipped, and '-rank' orders c (3), a (2), b (1).
        Assert.Equal("c,a,b", Names(items.Get(new ItemQuery { Sort = "unknown,-rank" })));
    }
}
