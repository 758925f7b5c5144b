/*
 * One line of a department's cash management details.
 */
namespace LorvoVel.Shared.Dtos.DepartmentBalancing;

public class CashManagementDetailDto
{
}
