/*
 * Creation shape of a department: its name, enabled flag and address parts.
 */
namespace LorvoVel.Shared.Dtos.Department;

public class DepartmentCreateDto
{
    public string Name { get; set; }
    public bool Enabled { get; set; }
    public string AddressLine1 { get; set; }
    public string AddressLine2 { get; set; }
    public string AddressLine3 { get; set; }
    public string City { get; set; }
    public int? StateId { get; set; }
    public string ZipCode { get; set; }
    public string Province { get; set; }
    public string PostalCode { get; set; }
    public int? CountryId { get; set; }
}
