/*
 * Wraps an EF Core DbContext. It hands out per-entity DataQuery objects over its sets, saves
 * tracked changes, brings the schema up to date and runs work inside a transaction. Every
 * DataQuery it creates shares this context, so one SaveChanges call persists changes staged
 * through any of them.
 */
using Melrinix.X.Common.Core.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace Melrinix.X.Common.Infrastructure.Data;

public class DataAccessor : IDataAccessor
{
    private readonly DbContext _dbContext;

    public DataAccessor(DbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public IDataQuery<T, U> GetDataQuery<T, U>()
        where T : class, IEntity<U>
    {
        // Each call builds a new DataQuery over the context's set for T.
        return new DataQuery<T, U>(_dbContext.Set<T>());
    }

    public int SaveChanges()
    {
        return _dbContext.SaveChanges();
    }

    public async Task<int> SaveChangesAsync(CancellationToken cancellationToken = default)
    {
        return await _dbContext
            .SaveChangesAsync(cancellationToken)
            .ConfigureAwait(false);
    }

    public void ApplySchemaChanges()
    {
        // Applies migrations when the assembly defines any. Otherwise EnsureCreated builds the
        // schema from the model, and does nothing if the database already exists.
        if (_dbContext.Database.GetMigrations().Any())
        {
            _dbContext.Database.Migrate();
        }
        else
        {
            _dbContext.Database.EnsureCreated();
        }
    }

    public void RunInATransaction(Action action)
    {
        using IDbContextTransaction transaction = _dbContext.Database.BeginTransaction();

        try
        {
            // Only changes saved while the action runs belong to the transaction; changes still
            // pending afterwards are not written by Commit.
            action();
            transaction.Commit();
        }
        catch
        {
            // On any exception the transaction is rolled back and the original exception is
            // rethrown; the using declaration disposes the transaction either way.
            transaction.Rollback();
            throw;
        }
    }
}
