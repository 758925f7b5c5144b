using MediatR;

namespace LorvoVel.Domain.Events;

/// <summary>
/// Something that happened to an entity, published through MediatR to its handlers.
/// </summary>
public interface IDomainEvent : INotification
{
}
