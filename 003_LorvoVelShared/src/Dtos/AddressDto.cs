/*
 * A postal address: US parts (state, zip code) or international parts (province, postal code).
 */
namespace LorvoVel.Shared.Dtos;

public class AddressDto
{
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string AddressLine3 { get; set; }
    public string City { get; set; }
    public int? StateId { get; set; }
    public LookupDto State { get; set; }
    public string ZipCode { get; set; }
    public string Province { get; set; }
    public string PostalCode { get; set; }
    public int? CountryId { get; set; }
    public LookupDto Country { get; set; }
}
