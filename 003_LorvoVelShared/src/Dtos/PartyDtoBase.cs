/*
 * Named party record (a person or an organisation): names, contact data, tax details, status, operator details,
 * projects and vendor types.
 */
namespace LorvoVel.Shared.Dtos;

/// <summary>
/// Abstract, so only the create, update and output variants are built from it; all three share
/// these fields.
/// </summary>
public abstract class PartyDtoBase
{
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string OrgName { get; set; }
    public string ShortName { get; set; }
    public string Name2 { get; set; }
    public string Name3 { get; set; }
    public string Name4 { get; set; }
    public AddressDto Address { get; set; }
    public string BusinessPhone { get; set; }
    public string HomePhone { get; set; }
    public string MobilePhone { get; set; }
    public string FaxNumber { get; set; }
    public string Email { get; set; }
    public DateTimeOffset? DateOfBirth { get; set; }
    public DateTimeOffset? DateDeceased { get; set; }
    public string TaxId { get; set; }
    public int? TaxFlagId { get; set; }
    public bool M1099 { get; set; }
    public OperatorDto Operator { get; set; }
    /// <summary>
    /// A plain int that reads 0 when never set.
    /// </summary>
    public int StatusId { get; set; }
    public string Notes { get; set; }
    /// <summary>
    /// Project and vendor type ids start as empty lists, and a request body without these keys
    /// keeps them empty instead of null.
    /// </summary>
    public List<int> ProjectIds { get; set; } = new();
    public List<int> VendorTypeIds { get; set; } = new();
    /// <summary>
    /// Set like any other field; nothing here builds it from the name fields.
    /// </summary>
    public string DisplayName { get; set; }
}
