using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Extensions;

/// <summary>
/// Typed shallow copies of an entity, so callers write entity.Clone() and get the entity's own type
/// back, e.g. the snapshot an update event compares with.
/// </summary>
public static class EntityExtensions
{
    public static T Clone<T>(this T entity) where T : EntityBase => entity.Clone<T>();

    /// <summary>
    /// The copy has Id 0, so it is saved as a new row.
    /// </summary>
    public static T CloneWithoutId<T>(this T entity) where T : EntityBase => entity.CloneWithoutId<T>();
}
