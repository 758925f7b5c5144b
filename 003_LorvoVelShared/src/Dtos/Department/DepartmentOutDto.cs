/*
 * Output variant of a department: its id, name, address and whether it is enabled.
 */
namespace LorvoVel.Shared.Dtos.Department;

public class DepartmentOutDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public AddressDto Address { get; set; }
    public bool Enabled { get; set; }
}
