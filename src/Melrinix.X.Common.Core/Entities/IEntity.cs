/*
 * Base entity contract: an identifier of type U and a creation timestamp.
 */
namespace Melrinix.X.Common.Core.Entities;

public interface IEntity<U>
{
    U Id { get; }

    DateTime CreatedAt { get; }
}
