/*
 * Names the permission groups as display strings. Several values contain spaces ("Named Party",
 * "Chart of Accounts"), so code that compares group names must use these values and not the field
 * names.
 */
namespace LorvoVel.Domain.Entities.Users;

public static class PermissionsGroup
{
    /// <summary>
    /// These are static fields, not const or readonly. They cannot be used as switch case labels or
    /// attribute arguments, and any code can reassign them at run time.
    /// </summary>
    public static string Account = "Account";
    public static string NamedParty = "Named Party";
    public static string Transaction = "Transaction";
    public static string Farm = "Farm";
    public static string Department = "Department";
    public static string OFAC = "OFAC";
    public static string ChartOfAccounts = "Chart of Accounts";
    public static string Owner = "Owner";
    public static string FarmOperator = "Farm Operator";
    public static string InterestedParty = "Interested Party";
    public static string TaxableAcreage = "Taxable Acreage";
    public static string GLBalance = "GL Balance";
    public static string AuditLog = "Audit Log";
    public static string Tickler = "Tickler";
    public static string User = "User";
    public static string UserGroup = "User Group";
    public static string TaxBill = "Tax Bill";
    public static string Security = "Security";
    public static string YieldProjection = "Yield Projection";
    public static string SalesCommitment = "Sales Commitment";
    public static string InterestRate = "Interest Rate";
    public static string GrainManagement = "Grain Management";
    public static string Settlement = "Settlement";
    public static string GrainSale = "Grain Sale";
    public static string DepartmentBalancing = "Department Balancing";
    public static string DivisionBalancing = "Division Balancing";
    public static string Holiday = "Holiday";
    public static string CheckRegister = "Check Register";
    public static string Budgeting = "Budgeting";
    public static string System = "System";
    /// <summary>
    /// The value differs from the field name by a space, as with the other multi-word groups.
    /// </summary>
    public static string RETIC = "RE TIC";
    public static string Reports = "Reports";
}
