/*
 * Runs one in-memory SQLite database through a repository's whole life cycle and prints each step:
 * create, query with a sort string, update, soft delete and hard remove. The context, the data
 * accessor and the repository all share one opened connection, so each step sees what the previous
 * SaveChanges wrote.
 */
using Melrinix.X.Common.Core.DTOs.Queries;
using Melrinix.X.Common.Core.Entities;
using Melrinix.X.Common.Infrastructure.Data;
using Melrinix.X.Common.Infrastructure.Repositories;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;

using SqliteConnection connection = new("DataSource=:memory:");
// SQLite keeps an in-memory database only while its connection is open, so the connection is
// opened here and held for the whole run.
connection.Open();
using LibraryContext context = new(connection);
DataAccessor dataAccessor = new(context);
dataAccessor.ApplySchemaChanges();

BookRepository books = new(dataAccessor);
books.AddRange(
[
    new Book { Title = "Dune", Year = 1965, CreatedAt = DateTime.UtcNow },
    new Book { Title = "Neuromancer", Year = 1984, CreatedAt = DateTime.UtcNow },
    new Book { Title = "Hyperion", Year = 1989, CreatedAt = DateTime.UtcNow },
    new Book { Title = "Foundation", Year = 1951, CreatedAt = DateTime.UtcNow },
]);
// The number printed is one per added book, 4 here.
Console.WriteLine($"added: {books.SaveChanges()} books");

// FromYear 1960 drops Foundation (1951). The leading minus sorts by year descending, and title
// breaks ties, so this prints Hyperion, Neuromancer, Dune.
BookQuery query = new() { FromYear = 1960, Sort = "-year,title" };
Print("read since 1960, newest first", books.Get(query));

Book dune = books.Find(x => x.Title == "Dune");
dune.Title = "Dune (1st ed.)";
books.Update(dune);
books.SaveChanges();
Print("updated", [books.Find(dune.Id)]);

// After SaveChanges the Hyperion row still exists, with IsDeleted set.
books.Delete(books.Find(x => x.Title == "Hyperion"));
books.SaveChanges();
Print("soft-deleted Hyperion", books.GetOrdered(x => x.Title, 0));

books.Remove(books.Find(x => x.Title == "Foundation"));
books.SaveChanges();
// Remove takes the row out completely. GetAll returns soft-deleted rows too, so Hyperion prints
// with its deleted marker while Foundation is absent.
Print("removed Foundation, all rows", books.GetAll(0));

static void Print(string step, IEnumerable<Book> read)
{
    Console.WriteLine($"{step}: " + string.Join(", ", read.Select(x => $"{x.Title} ({x.Year}{(x.IsDeleted ? ", deleted" : "")})")));
}

public class Book : IDeletableEntity<int>
{
    public int Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public string Title { get; set; } = "";
    public int Year { get; set; }
    public bool IsDeleted { get; set; }

    public void Delete()
    {
        IsDeleted = true;
    }
}

public class LibraryContext(SqliteConnection connection) : DbContext
{
    public DbSet<Book> Books => Set<Book>();

    protected override void OnConfiguring(DbContextOptionsBuilder options)
    {
        options.UseSqlite(connection);
    }
}

public class BookQuery : BaseQuery<Book, int>
{
    public int FromYear { get; set; }

    public override IQueryable<Book> GetFiltered(IQueryable<Book> queryable)
    {
        return queryable.Where(x => x.Year >= FromYear);
    }
}

public class BookRepository(IDataAccessor dataAccessor) : CRUDRepository<Book, int>(dataAccessor);
