/*
 * Added-entity event whose EntityId calls the supplied function on every read, so it reports that
 * function's current result rather than a stored id.
 */
namespace LorvoVel.Domain.Events
{
    public class EntityAddedEvent : EntityEventBase
    {
        public override object EntityId => EntityIdFunc();

        public Func<object> EntityIdFunc { get; }

        public EntityAddedEvent(object entity, Func<object> entityIdFunc) : base(entity, null)
        {
            EntityIdFunc = entityIdFunc;
        }
    }
}
