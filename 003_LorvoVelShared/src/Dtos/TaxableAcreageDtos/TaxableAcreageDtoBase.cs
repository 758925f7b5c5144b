/*
 * Shared shape for one taxable parcel on an account's farm, with the county party type P chosen
 * per variant. It holds the parcel number, acres, township, optional county and section, state id
 * and lookup, range, legal description and zip code.
 */
namespace LorvoVel.Shared.Dtos.TaxableAcreageDtos;

public abstract class TaxableAcreageDtoBase<P> where P : PartyDtoBase
{
    public int Id { get; set; }
    public int AccountId { get; set; }
    public int FarmId { get; set; }
    public string ParcelNumber { get; set; }
    public decimal NumberOfAcres { get; set; }
    public string TownshipNumber { get; set; }
    public string TownshipName { get; set; }
    public int? CountyPartyId { get; set; }
    public P CountyParty { get; set; }
    public int? Section { get; set; }
    public int StateId { get; set; }
    public LookupDto State { get; set; }
    public string Range { get; set; }
    public string LegalDescription { get; set; }
    public string ZipCode { get; set; }
}
