/*
 * Domain event giving only the farm id and its new short name, not the farm entity; both are
 * init-only.
 */
namespace LorvoVel.Domain.Events.Farms;

public class FarmShortNameChangedEvent : IDomainEvent
{
    public FarmShortNameChangedEvent(int farmId, string newName)
    {
        FarmId = farmId;
        NewName = newName;
    }

    public int FarmId { get; init; }
    public string NewName { get; init; }
}
