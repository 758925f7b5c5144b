/*
 * Defines the fixed set of ledger posting codes as static instances. Each code pairs an id and
 * name with the id of the PostingType that groups it, plus a description template from the private
 * Descriptions constants. Codes numbered up to 12 are Rent, 13 to 28 are CreditOrDebit and 29 to
 * 31 are TaxBill. Description and PostingTypeId stay settable after construction, while the
 * PostingType navigation can only be supplied in an object initializer.
 */
using LorvoVel.Domain.Entities.Base;
using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups;

public record PostingCode : LookupEntityWithEnable, IAuditableEntity
{
    /// <summary>
    /// Hidden from debugger variable windows so each value appears once, through its public
    /// property; the same holds for the other backing fields.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int _postingTypeId;


    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _description;



    /// <summary>
    /// Readonly and assigned only through the init accessor below; the constructor never sets it,
    /// so the static codes carry a null PostingType and identify their type only by PostingTypeId.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly PostingType _postingType;

    /// <summary>
    /// Passes id, name and enabled to the base lookup constructor and sets the two own properties;
    /// enabled defaults to true, so every static code below is enabled. As a record, its generated
    /// equality also compares the private fields here, so two codes with the same id but different
    /// description text are not equal.
    /// </summary>
    public PostingCode(int id, string name, int postingTypeId, string description, bool enabled = true) : base(id, name, enabled)
    {
        PostingTypeId = postingTypeId;
        Description = description;
    }

    /// <summary>
    /// Holds the id of a PostingType, for example PostingType.Rent.Id, which is 1; nothing here
    /// checks that the id exists.
    /// </summary>
    public int PostingTypeId { get => _postingTypeId; set => _postingTypeId = value; }

    public string Description { get => _description; set => _description = value; }

    /// <summary>
    /// Init-only: it can be given in an object initializer or a with expression but not changed
    /// afterwards.
    /// </summary>
    public PostingType PostingType { get => _postingType; init => _postingType = value; }

    /// <summary>
    /// Field initializers run in declaration order the first time PostingCode is used, and reading
    /// PostingType.Rent.Id first initializes PostingType's statics. For example, HouseRent gets id
    /// 1, name HOUSE RENT, PostingTypeId 1 and the template HOUSE RENT (MONTH YEAR).
    /// </summary>
    public static PostingCode HouseRent = new(1, "HOUSE RENT", PostingType.Rent.Id, Descriptions.HouseRent);
    public static PostingCode LotRent = new(2, "LOT RENT", PostingType.Rent.Id, Descriptions.LotRent);
    public static PostingCode BuildingRent = new(3, "BUILDING RENT", PostingType.Rent.Id, Descriptions.BuildingRent);
    public static PostingCode LateFee = new(4, "LATE FEE", PostingType.Rent.Id, Descriptions.LateFee);
    public static PostingCode FirstHalfCashRent = new(5, "FIRST HALF CASH RENT", PostingType.Rent.Id, Descriptions.FirstHalfCashRent);
    public static PostingCode SecondHalfCashRent = new(6, "SECOND HALF CASH RENT", PostingType.Rent.Id, Descriptions.SecondHalfCashRent);
    public static PostingCode FullCashRent = new(7, "CASH RENT IN FULL", PostingType.Rent.Id, Descriptions.FullCashRent);
    public static PostingCode FirstHalfPrivilegeRent = new(8, "FIRST HALF PRIVILEGE RENT", PostingType.Rent.Id, Descriptions.FirstHalfPrivilegeRent);
    public static PostingCode SecondHalfPrivilegeRent = new(9, "SECOND HALF PRIVILEGE RENT", PostingType.Rent.Id, Descriptions.SecondHalfPrivilegeRent);
    public static PostingCode BaseCashRent = new(11, "BASE CASH RENT", PostingType.Rent.Id, Descriptions.BaseCashRent);
    public static PostingCode FlexCashRent = new(12, "FLEX CASH RENT", PostingType.Rent.Id, Descriptions.FlexCashRent);
    /// <summary>
    /// From here to InsuranceRefund all codes use CreditOrDebit, id 2, covering utility,
    /// soil-testing and insurance charges together with their reimbursement, dividend and refund
    /// entries.
    /// </summary>
    public static PostingCode ElectricService = new(13, "ELECTRIC SERVICE", PostingType.CreditOrDebit.Id, Descriptions.ElectricService);
    public static PostingCode ElectricServiceReimbursement = new(14, "ELECTRIC SERVICE REIMBURSEMENT", PostingType.CreditOrDebit.Id, Descriptions.ElectricServiceReimbursement);
    public static PostingCode SoilTesting = new(15, "SOIL TESTING", PostingType.CreditOrDebit.Id, Descriptions.SolidTesting);
    public static PostingCode SoilReimbursement = new(16, "SOIL TESTING REIMBURSEMENT", PostingType.CreditOrDebit.Id, Descriptions.SolidReimbursement);
    public static PostingCode CropInsuranceSettlement = new(17, "CROP INSURANCE SETTLEMENT", PostingType.CreditOrDebit.Id, Descriptions.CropInsuranceSettlement);
    public static PostingCode CropInsuranceSettlementReplant = new(18, "CROP INSURANCE SETTLEMENT-REPLANT", PostingType.CreditOrDebit.Id, Descriptions.CropInsuranceSettlementReplant);
    public static PostingCode CropInsuranceSettlementDamage = new(19, "CROP INSURANCE SETTLEMENT-DAMAGE", PostingType.CreditOrDebit.Id, Descriptions.CropInsuranceSettlementDamage);
    public static PostingCode CropHailDividend = new(20, "CROP HAIL DIVIDEND", PostingType.CreditOrDebit.Id, Descriptions.CropHailDividend);
    /// <summary>
    /// Differs from LiabilityInsurance in that its template carries a policy-number blank as well
    /// as the period.
    /// </summary>
    public static PostingCode PolicyLiabilityInsurance = new(21, "LIABILITY INSURANCE PREMIUM WITH POLICY #", PostingType.CreditOrDebit.Id, Descriptions.PolicyLiabilityInsurance);
    public static PostingCode LiabilityInsurance = new(22, "LIABILITY INSURANCE PREMIUM", PostingType.CreditOrDebit.Id, Descriptions.LiabilityInsurance);
    public static PostingCode CropHailInsurancePremium = new(23, "CROP HAIL INSURANCE PREMIUM", PostingType.CreditOrDebit.Id, Descriptions.CropHailInsurancePremium);
    public static PostingCode CropHailInsurancePremiumCrop = new(24, "CROP HAIL INSURANCE PREMIUM-CROP BREAKDOWN", PostingType.CreditOrDebit.Id, Descriptions.CropHailInsurancePremiumCrop);
    public static PostingCode MultiPerilInsurancePremium = new(25, "MULTI PERIL INSURANCE PREMIUM", PostingType.CreditOrDebit.Id, Descriptions.MultiPerilInsurancePremium);
    public static PostingCode MultiPerilInsurancePremiumCrop = new(26, "MULTI PERIL INSURANCE PREMIUM-CROP BREAKDOWN", PostingType.CreditOrDebit.Id, Descriptions.MultiPerilInsurancePremiumCrop);
    public static PostingCode WheatInsurancePremium = new(27, "WHEAT INSURANCE PREMIUM", PostingType.CreditOrDebit.Id, Descriptions.WheatInsurancePremium);
    public static PostingCode InsuranceRefund = new(28, "INSURANCE REFUND", PostingType.CreditOrDebit.Id, Descriptions.InsuranceRefund);
    /// <summary>
    /// Tax-bill codes use TaxBill, id 3, and unlike the others their names are in mixed case.
    /// </summary>
    public static PostingCode FirstInstallment = new(29, "First Installment", PostingType.TaxBill.Id, Descriptions.FirstInstallment);
    public static PostingCode SecondInstallment = new(30, "Second Installment", PostingType.TaxBill.Id, Descriptions.SecondInstallment);
    public static PostingCode YearInFull = new(31, "Year in Full", PostingType.TaxBill.Id, Descriptions.YearInFull);

    /// <summary>
    /// Private, so these templates are reachable only through each code's Description. In them,
    /// parenthesized upper-case words mark a value to write in, M/D/YY TO M/D/YY a date range,
    /// $XXXX an amount and a run of underscores a policy-number blank.
    /// </summary>
    private static class Descriptions
    {
        public const string HouseRent = "HOUSE RENT (MONTH YEAR)";
        public const string LotRent = "LOT RENT (MONTH YEAR)";
        public const string BuildingRent = "BUILDING RENT (MONTH YEAR)";
        public const string LateFee = "LATE FEE (MONTH YEAR)";
        public const string FirstHalfCashRent = "FIRST HALF (YEAR) CASH RENT";
        public const string SecondHalfCashRent = "SECOND HALF (YEAR) CASH RENT";
        public const string FullCashRent = "(YEAR) CASH RENT IN FULL";
        public const string FirstHalfPrivilegeRent = "FIRST HALF (YEAR) PRIVILEGE RENT";
        public const string SecondHalfPrivilegeRent = "SECOND HALF (YEAR) PRIVILEGE RENT";
        public const string BaseCashRent= "(YEAR) BASE CASH RENT";
        public const string FlexCashRent= "(YEAR) FLEX CASH RENT";
        public const string ElectricService = "ELECTRIC SERVICE (M/D/YY TO M/D/YY)";
        public const string ElectricServiceReimbursement = "OPERATOR REIMBURSEMENT FOR ELECTRIC SERVICE (M/D/YY TO M/D/YY)";
        public const string SolidTesting = "BASIC SOIL TESTING ON (NUMBER) AC";
        public const string SolidReimbursement = "OPERATOR REIMBURSEMENT FOR BASIC SOIL TESTING ON (NUMBER) AC";
        public const string CropInsuranceSettlement = "INSURANCE SETTLEMENT ON (YEAR) CROP (CORN/SOYBEANS)";
        public const string CropInsuranceSettlementReplant = "INSURANCE SETTLEMENT ON (YEAR) REPLANT (CORN/SOYBEANS)";
        /// <summary>
        /// Has four slots in one line: acreage, crop, damage type and date.
        /// </summary>
        public const string CropInsuranceSettlementDamage = "INSURANCE SETTLEMENT ON (NO. OF AC.) (CORN/SOYBEANS) DUE TO (TYPE OF DAMAGE) DAMAGE ON (M/D/YY)";
        public const string CropHailDividend = "(YEAR) CROP HAIL DIVIDEND";
        public const string PolicyLiabilityInsurance = "ANNUAL PREMIUM DUE FOR PROPERTY AND LIABILITY INSURANCE FOR THE PERIOD (M/D/YY TO M/D/YY) ON POLICY #__________";
        public const string LiabilityInsurance = "BUILDING & LIABILITY INSURANCE PREMIUM (M/D/YY TO M/D/YY)";
        public const string CropHailInsurancePremium = "(YEAR) CROP HAIL INSURANCE PREMIUM";
        /// <summary>
        /// The \n breaks make a four-line template of heading, corn amount, soybean amount and
        /// policy number; MultiPerilInsurancePremiumCrop below uses the same layout.
        /// </summary>
        public const string CropHailInsurancePremiumCrop = "(YEAR) CROP HAIL PREMIUM\nCORN: $XXXX\nSOYBEAN: $XXXX\nPOLICY #____________";
        public const string MultiPerilInsurancePremium ="(YEAR) MULTI PERIL CROP INSURANCE PREMIUM";
        public const string MultiPerilInsurancePremiumCrop = "PREMIUM FOR (YEAR) FEDERAL CROP INSURANCE\nCORN: $XXXX\nSOYBEAN: $XXXX\nPOLICY #____________";
        public const string WheatInsurancePremium = "(YEAR) WHEAT INSURANCE PREMIUM";
        /// <summary>
        /// The first slot takes two values, year and insurance type, separated by a comma.
        /// </summary>
        public const string InsuranceRefund = "REFUND ON (YEAR, INSURANCE TYPE) PREMIUM OVERPAYMENT DUE TO (REASON)";
        public const string FirstInstallment = "(YEAR) REAL ESTATE TAXES - FIRST INSTALLMENT";
        public const string SecondInstallment = "(YEAR) REAL ESTATE TAXES - SECOND INSTALLMENT";
        public const string YearInFull = "(YEAR) REAL ESTATE TAXES";
    }

}
