/*
 * Operator details of a named party (null where the party is no operator).
 */
namespace LorvoVel.Shared.Dtos;

public class OperatorDto
{
    public string Nickname { get; set; }
    public string SpousesName { get; set; }
    public DateTimeOffset? FinancialStatementDate { get; set; }
    public string HomeCounty { get; set; }
    public string HomeTownship { get; set; }
    public int? HomeSection { get; set; }
}
