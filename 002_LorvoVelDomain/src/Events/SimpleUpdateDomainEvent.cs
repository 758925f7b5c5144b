/*
 * Generic update event that holds the entity and its original version together, both read-only
 * after construction, so the two can be compared.
 */
using MediatR;

namespace LorvoVel.Domain.Events;

public class SimpleUpdateDomainEvent<TEntity> : IDomainEvent
    where TEntity : class
{
    public SimpleUpdateDomainEvent(TEntity entity, TEntity originalEntity)
    {
        Entity = entity;
        OriginalEntity = originalEntity;
    }

    public TEntity Entity { get; }
    public TEntity OriginalEntity { get; }
}
