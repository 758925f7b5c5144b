/*
 * Tags a party with a party type id. Equality is by party id and party type id.
 */
namespace LorvoVel.Domain.Entities.NamedParties;

public class NamedPartyType : ValueObject
{
    protected NamedPartyType()
    {
            
    }

    public NamedPartyType(PartyType partyType)
    {
        // Only PartyTypeId is set, so new instances for the same type carry the same NamedPartyId
        // of 0.
        PartyTypeId = partyType.Id;
    }
    
    public int NamedPartyId { get; private set; }

    public int PartyTypeId { get; private set; }

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return NamedPartyId;
        yield return PartyTypeId;
    }
}
