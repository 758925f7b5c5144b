/*
 * Defines the fixed set of holding and loan kinds. Each is a record with an id, a display name and
 * an enabled flag, plus two foreign-key ids: one to its asset-or-liability category and one to how
 * its lots are tracked. The static instances set only those ids, so their SecurityCategoryCode and
 * LotType navigation properties stay null until something assigns them. Every instance reads the
 * ids of SecurityCategoryCode and LotType static instances when this type initializes.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Securities;

using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups
{
  public record SecurityType : LookupEntityWithEnable, IAuditableEntity
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _securityCategoryCodeId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private SecurityCategoryCode _securityCategoryCode;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _lotTypeId;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private LotType _lotType;

    /// <summary>
    /// Every instance passes DefaultCode and the literal "SYS" to the base, so callers choose only
    /// the id, name, the two foreign keys and the enabled flag, which defaults to true.
    /// </summary>
    public SecurityType(
      int id,
      string name,
      int securityCategoryCodeId,
      int lotTypeId,
      bool enabled = true)
      : base(id, name, enabled, DefaultCode, "SYS")
    {
      SecurityCategoryCodeId = securityCategoryCodeId;
      LotTypeId = lotTypeId;
    }

    public int SecurityCategoryCodeId
    {
      get => _securityCategoryCodeId;
      set => _securityCategoryCodeId = value;
    }

    public SecurityCategoryCode SecurityCategoryCode
    {
      get => _securityCategoryCode;
      set => _securityCategoryCode = value;
    }

    public int LotTypeId
    {
      get => _lotTypeId;
      set => _lotTypeId = value;
    }

    public LotType LotType
    {
      get => _lotType;
      set => _lotType = value;
    }

    /// <summary>
    /// Ids run from 1 to 8 and from 10 to 15, with 9 unused, so look these up by Id rather than by
    /// position. Every liability (10, 12, 13 and 14) uses SingleLot, and Grain is the only type
    /// with its own lot kind.
    /// </summary>
    static public readonly SecurityType MoneyMarketInstrument = new(1, "Money Market Instrument", SecurityCategoryCode.Asset.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType SavingsAccount = new(2, "Savings Account", SecurityCategoryCode.Asset.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType Grain = new(3, "Grain", SecurityCategoryCode.Asset.Id, LotType.Grain.Id, true);
    static public readonly SecurityType Livestock = new(4, "Livestock", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
    static public readonly SecurityType CoOpStock = new(5, "Co-Op Stock", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
    static public readonly SecurityType CertificateOfDeposit = new(6, "Certificate of Deposit", SecurityCategoryCode.Asset.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType FixedAsset = new(7, "Fixed Asset", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
    static public readonly SecurityType GovernmentInstrument = new(8, "Government Instrument", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
    static public readonly SecurityType CommodityLoans = new(10, "Commodity Loans", SecurityCategoryCode.Liability.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType OtherInvestments = new(11, "Other Investments", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
    static public readonly SecurityType MortgageLoans = new(12, "Mortgage Loans", SecurityCategoryCode.Liability.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType OperatingLoans = new(13, "Operating Loans", SecurityCategoryCode.Liability.Id, LotType.SingleLot.Id, true);
    static public readonly SecurityType OtherLoans = new(14, "Other Loans", SecurityCategoryCode.Liability.Id, LotType.SingleLot.Id, true);
    /// <summary>
    /// The field name differs from the stored display name "Sundry Asset", so matching by Name
    /// needs "Sundry Asset".
    /// </summary>
    static public readonly SecurityType SundryItems = new(15, "Sundry Asset", SecurityCategoryCode.Asset.Id, LotType.MultipleLot.Id, true);
  }
}
