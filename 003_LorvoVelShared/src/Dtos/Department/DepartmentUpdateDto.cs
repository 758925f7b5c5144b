/*
 * Update shape of a department, with its id.
 */
namespace LorvoVel.Shared.Dtos.Department;

public class DepartmentUpdateDto : DepartmentCreateDto
{
    public int Id { get; set; }
}
