/*
 * Generic event wrapping a single entity of any reference type, set once at construction.
 */
using MediatR;

namespace LorvoVel.Domain.Events;

public class SimpleCruidDomainEvent<TEntity> : IDomainEvent
    where TEntity : class
{
    public SimpleCruidDomainEvent(TEntity entity) =>
        Entity = entity;

    public TEntity Entity { get; }
}
