/*
 * Common base for entity events. It holds the entity, which must not be null, and an optional id
 * that subclasses may compute instead of storing.
 */
namespace LorvoVel.Domain.Events
{
    public abstract class EntityEventBase : IDomainEvent
    {
        public object Entity { get; }
        public virtual object? EntityId { get; }

        protected EntityEventBase(object entity, object? entityId)
        {
            ArgumentNullException.ThrowIfNull(Entity = entity, nameof(entity));
            EntityId = entityId;
        }
    }
}
