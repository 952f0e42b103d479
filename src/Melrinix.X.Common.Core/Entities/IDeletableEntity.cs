/*
 * An entity that exposes a deleted flag and a Delete operation.
 */
namespace Melrinix.X.Common.Core.Entities;

public interface IDeletableEntity<U> : IEntity<U>
{
    bool IsDeleted { get; }

    void Delete();
}
