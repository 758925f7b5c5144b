/*
 * Reports through one init-only flag whether a department has unprinted checks.
 */
namespace LorvoVel.Shared.Dtos.Org;

public class DepartmentChecksStatusDto
{
    public bool HasUnprintedChecks { get; init; }
}
