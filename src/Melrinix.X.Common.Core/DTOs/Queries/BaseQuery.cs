/*
 * Holds paging and sorting settings for a query over entities of type T, and turns a
 * comma-separated Sort string into an ordered IQueryable. GetFiltered passes its input through
 * unchanged so subclasses can override it. GetSorted matches each sort token to a public property
 * of T and chains OrderBy and ThenBy calls. Offset and Limit are only carried here.
 */
using System.Linq.Expressions;
using Melrinix.X.Common.Core.Entities;

namespace Melrinix.X.Common.Core.DTOs.Queries;

public abstract class BaseQuery<T, U> where T : class, IEntity<U>
{
    public int Offset { get; set; }

    /// <summary>
    /// Defaults to 25, the same default the paged IRRepository members use.
    /// </summary>
    public int Limit { get; set; } = 25;

    public string Sort { get; set; }

    public virtual IQueryable<T> GetFiltered(IQueryable<T> queryable)
    {
        return queryable;
    }

    public virtual IQueryable<T> GetSorted(IQueryable<T> queryable)
    {
        // Keys are lower-cased property names, so matching ignores case; ToDictionary throws if
        // two properties differ only in case.
        Dictionary<string, System.Reflection.PropertyInfo> mappedProps =
            typeof(T).GetProperties().ToDictionary(x => x.Name.ToLower());
        IOrderedQueryable<T> orderedQueryable = null;

        if (string.IsNullOrWhiteSpace(Sort))
        {
            // With no Sort text, results are ordered by CreatedAt ascending.
            return queryable.OrderBy(x => x.CreatedAt);
        }

        string[] sortItems = Sort.Split(',');
        for (int i = 0; i < sortItems.Length; i++)
        {
            bool desc = sortItems[i].StartsWith("-");
            // A leading hyphen means descending, so "-CreatedAt" gives desc true and the name
            // "createdat"; tokens are not trimmed.
            string prop = sortItems[i].Replace("-", "").ToLower();

            System.Reflection.PropertyInfo mappedProp = mappedProps.GetValueOrDefault(prop);

            if (mappedProp == null)
            {
                // Unknown names are skipped silently.
                continue;
            }

            ParameterExpression parameter = Expression.Parameter(typeof(T), "x");
            // Converting to object boxes value-type properties so one key type fits every
            // property.
            Expression<Func<T, object>> key = Expression.Lambda<Func<T, object>>(
                Expression.Convert(Expression.Property(parameter, mappedProp), typeof(object)), parameter);

            if (desc)
            {
                // The first matched token starts the ordering and later ones refine it:
                // "name,-createdat" becomes OrderBy(name).ThenByDescending(createdat).
                orderedQueryable = orderedQueryable == null
                    ? queryable.OrderByDescending(key)
                    : orderedQueryable.ThenByDescending(key);
            }
            else
            {
                orderedQueryable = orderedQueryable == null
                    ? queryable.OrderBy(key)
                    : orderedQueryable.ThenBy(key);
            }
        }

        // If no token matched, the input comes back unordered rather than sorted by CreatedAt.
        return orderedQueryable ?? queryable;
    }
}
