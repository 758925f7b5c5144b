/*
 * Deleted-entity event that keeps the entity and the id exactly as passed, adding nothing to the
 * base.
 */
namespace LorvoVel.Domain.Events
{
    public class EntityDeletedEvent : EntityEventBase
    {
        public EntityDeletedEvent(object entity, object entityId) : base(entity, entityId)
        {
        }
    }
}
