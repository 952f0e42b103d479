/*
 * Runs a query into an array, either as one page or after a caller-supplied query transformation.
 */
namespace Melrinix.X.Common.Infrastructure.Data;

public static class QueryableExtensions
{
    public static T[] GetSkipped<T>(this IQueryable<T> query, int offset, int limit = 25)
    {
        // With offset 50 and the default limit, this returns items 51 to 75, or fewer when the
        // query runs out.
        return query.Skip(offset).Take(limit).ToArray();
    }

    public static T[] GetSkipped<T>(
        this IQueryable<T> query,
        Func<IQueryable<T>, IQueryable<T>> modifier)
    {
        return modifier(query).ToArray();
    }
}
