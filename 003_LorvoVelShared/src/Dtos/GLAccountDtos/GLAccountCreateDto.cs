/*
 * Creation variant of a general ledger account: number and name, type, statement line, tax
 * worksheet, non-farm level, department and its flags and fee rate.
 */
namespace LorvoVel.Shared.Dtos.GLAccountDtos;

public class GLAccountCreateDto
{
    public string Name { get; set; }
    public int? Number { get; set; }
    public int? TypeId { get; set; }
    public int? StatementLineId { get; set; }
    public int? TaxWorksheetId { get; set; }
    public int? NonFarmLevelId { get; set; }
    public int? DepartmentId { get; set; }
    public bool Inventory { get; set; }
    public bool Summarize { get; set; }
    public bool OperatingAccount { get; set; }
    public bool Taxable { get; set; }
    public bool BudgetSummary { get; set; }
    public decimal FeeRate { get; set; }
    public bool Misc1099 { get; set; }
}
