/*
 * Updated-entity event carrying the entity, its id and the list of property changes. The list
 * reference is stored as passed, so later edits to that list show through the event.
 */
namespace LorvoVel.Domain.Events
{
    public class EntityUpdatedEvent : EntityEventBase
    {
        public bool IsOwned { get; }
        public IList<UpdatedEntityPropertyChange> PropertyChanges { get; }
        public EntityUpdatedEvent(object entity, object entityId, IList<UpdatedEntityPropertyChange> changes) : base(entity, entityId)
        {
            if (entity is string)
            {
                IsOwned = true;
            }

            PropertyChanges = changes;
        }
    }
}
