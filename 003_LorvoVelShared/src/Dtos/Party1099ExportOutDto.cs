/*
 * A named party's 1099 figures for the export.
 */
namespace LorvoVel.Shared.Dtos;

public class Party1099ExportOutDto
{
    /// <summary>
    /// Kept as text, so leading zeros and separators stay as given.
    /// </summary>
    public string TaxId { get; set; }
    /// <summary>
    /// Chosen per party and sent with TaxId so the export can tell a business number from a
    /// personal one.
    /// </summary>
    public bool IsBusinessTaxCode { get; set; }
    public string Name { get; set; }
    public string EntityName { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }
    public string Country { get; set; }
    public string AccountNo { get; set; }
    /// <summary>
    /// The party's total for the export.
    /// </summary>
    public decimal Amount { get; set; }
}
