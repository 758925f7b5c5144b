/*
 * Investment restriction levels are built from only an id, a name and an optional enabled flag.
 * The base constructor call fixes the default code and the system owner code for every entry, so
 * entries differ only by id, name and enabled state.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

/// <summary>
/// Investments can be selectable and restricted in several ways.  This class defines what restrictions are  placed on an investment at a 
/// fundamental level.  More business rules can be put in place through the use of selection rules.  
/// </summary>

public record InvestmentPower(int Id, string Name, bool Enabled = true) : LookupEntityWithEnable(Id, Name, Enabled, DefaultCode, Const.SYS), IAuditableEntity
{
    /// <summary>
    /// Ids follow no ranking of strictness: Unassigned sits at 4, between tax exempt money market
    /// and government securities only. Comparing ids says nothing about how restrictive an entry
    /// is.
    /// </summary>
    public static readonly InvestmentPower BankMoneyMarket = new(1, "Bank Money Market");
    public static readonly InvestmentPower TreasuryBills = new(2, "Treasury Bills");
    public static readonly InvestmentPower TaxExemptMoneyMarket = new(3, "Tax Exempt Money Market");
    public static readonly InvestmentPower Unassigned = new(4, "Unassigned");
    public static readonly InvestmentPower GovtSecuritiesOnly = new(5, "Gov't Securities Only");
    public static readonly InvestmentPower AnyInvestment = new(6, "Any Investment");
    public static readonly InvestmentPower CertificateOfDeposit = new(7, "Certificate of Deposit");
    public static readonly InvestmentPower RegularSavings = new(8, "Regular Savings");
    public static readonly InvestmentPower ShortTermMoneyMarket = new(9, "Short Term Money Mkt");
    public static readonly InvestmentPower AnyLiquidInvestment = new(10, "Any Liquid Investment");
}
