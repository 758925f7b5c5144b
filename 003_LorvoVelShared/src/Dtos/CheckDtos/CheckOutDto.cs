/*
 * A check to print or printed.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

/// <summary>
/// This is a check row as listed for printing. Account, farm and vendor each appear as a number
/// string and a short name. The OFAC fields tell whether the check passed or was overridden, with
/// the override message.
/// </summary>
public class CheckOutDto
{
    public int Id { get; set; }
    public decimal Amount { get; set; }
    public string AccountNumber { get; set; }
    public string AccountShortName { get; set; }
    public string FarmNumber { get; set; }
    public string FarmShortName { get; set; }
    public string VendorNumber { get; set; }
    public string VendorShortName { get; set; }
    public bool OFACPassed { get; set; }
    public bool OFACOverriden { get; set; }
    public string OverrideMessage { get; set; }
}
