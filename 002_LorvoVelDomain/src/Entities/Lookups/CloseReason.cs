/*
 * Lists the reasons an account can be closed, each identified only by id and display name. The
 * base call fixes the code to DefaultCode and the owner to "SYS", so every instance has these
 * values, including any built outside this list.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

/// <summary>
/// Enabled defaults to true. A disabled copy can be made with a with expression, and it keeps the
/// same id and name.
/// </summary>
public record CloseReason(int Id, string Name, bool Enabled = true)
    : LookupEntityWithEnable(Id, Name, Enabled, DefaultCode, "SYS"), IAuditableEntity
{
    /// <summary>
    /// Ids run from 1 to 26 with no gaps. Persisted references to a reason depend on these ids
    /// staying fixed.
    /// </summary>
    public static readonly CloseReason SelfManaged = new(1, "Self Managed");

    public static readonly CloseReason CydeNexBankProdAlt = new(2, "CydeNex Bank Prod Alt");

    public static readonly CloseReason CydeNexBrokerage = new(3, "CydeNex Brokerage");

    public static readonly CloseReason OutsideBrokerageFirm = new(4, "Outside Brokerage Firm");

    public static readonly CloseReason MutualFundCo = new(5, "Mutual Fund Co");

    public static readonly CloseReason CompetitorBank = new(6, "Competitor Bank");

    public static readonly CloseReason InsuranceCompany = new(7, "Insurance Company");

    /// <summary>
    /// Display names may hold characters such as "/" and "(s)", so they should not be treated as
    /// keys.
    /// </summary>
    public static readonly CloseReason InvestmentMgrCfp = new(8, "Investment Mgr/Cfp");

    public static readonly CloseReason Retained = new(9, "Retained");

    public static readonly CloseReason InternalMaintenance = new(10, "Internal Maintenance");

    public static readonly CloseReason SoldFarm = new(11, "Sold Farm(s)");

    public static readonly CloseReason Other = new(12, "Other");

    public static readonly CloseReason InternalAccountTransfer = new(13, "Internal Account Transfer");

    public static readonly CloseReason PerAgreement = new(14, "Per Agreement");

    public static readonly CloseReason PlanTermination = new(15, "Plan Termination");

    public static readonly CloseReason ServiceLevels = new(16, "Service Levels");

    public static readonly CloseReason Fees = new(17, "Fees");

    public static readonly CloseReason Geographic = new(18, "Geographic");

    public static readonly CloseReason CydeNexResigned = new(19, "CydeNex Resigned");

    public static readonly CloseReason CorporateAcquisition = new(20, "Corporate Acquisition");

    public static readonly CloseReason SmallAcctSize = new(21, "Small Acct Size");

    public static readonly CloseReason CompetitorBankRelationship = new(22, "Competitor Bank Relationship");

    public static readonly CloseReason OwnershipChange = new(23, "Ownership Change");

    public static readonly CloseReason InvestmentPerformance = new(24, "Investment Performance");

    public static readonly CloseReason FoaResigned = new(25, "Foa Resigned");

    public static readonly CloseReason SmallAccountSize = new(26, "Small Account Size");
}
