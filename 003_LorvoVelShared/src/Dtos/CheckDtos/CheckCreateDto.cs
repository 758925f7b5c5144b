/*
 * A manual check to write: department, account and farm, vendor, amount, date and invoice.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class CheckCreateDto
{
    public int? DepartmentId { get; set; }
    public int? AccountId { get; set; }
    public string AccountName { get; set; }
    public int? FarmId { get; set; }
    public string FarmName { get; set; }
    public int? VendorId { get; set; }
    public string VendorName { get; set; }
    public decimal Amount { get; set; }
    public DateTime Date { get; set; }
    public string Description { get; set; }
    public string InvoiceNumber { get; set; }
    public bool Manual { get; set; }
    public bool RealEstate { get; set; }
}
