/*
 * Five fixed tax worksheets (farm income and deductions, non-farm income and deductible expenses,
 * and other tax information), held as system-owned lookup records.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.GLAccounts;

public record TaxWorksheet(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode)
{
    /// <summary>
    /// All five share DefaultCode and the SYS owner, so Id (1 to 5) and Name are the only values
    /// that tell them apart.
    /// </summary>
    public static readonly TaxWorksheet FarmIncome = new(Id: 1, Name: "Farm Income", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly TaxWorksheet FarmDeductions = new(Id: 2, Name: "Farm Deductions", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly TaxWorksheet NonFarmTaxableIncome = new(Id: 3, Name: "Non-Farm Taxable Income", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly TaxWorksheet NonFarmDeductibleExpenses = new(Id: 4, Name: "Non-Farm Deductible Expenses", Code: DefaultCode, OrgControlCode: "SYS");
    public static readonly TaxWorksheet OtherTaxRelatedInformation = new(Id: 5, Name: "Other Tax Related Information", Code: DefaultCode, OrgControlCode: "SYS");
}
