/*
 * Holds shared constants: date, time and decimal format patterns, integer ids grouped by topic in
 * nested classes, display strings, and GL and bank account numbers. The only behaviour is
 * GetMonths, which builds month entries from the current culture. JsonObjectConverter writes
 * date-like values with DefaultDateTimeFormat, so changing that pattern changes serialized output.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace LorvoVel.Shared
{
    public static class SharedConstants
    {
        /// <summary>
        /// This is the same pattern that JsonObjectConverter.Read parses, but Read uses its own
        /// literal, so changing this constant does not change what Read accepts.
        /// </summary>
        public const string DefaultDateFormat = "MM/dd/yyyy";
        /// <summary>
        /// Month, day and four-digit year with 24-hour time; it carries no offset or time zone.
        /// </summary>
        public const string DefaultDateTimeFormat = "MM/dd/yyyy HH:mm:ss";
        /// <summary>
        /// Always gives five decimal places and at least one integer digit: 1.5 becomes 1.50000 and
        /// 0.123456 rounds to 0.12346.
        /// </summary>
        public const string DefaultDecimalFormat = "0.00000";

        /// <summary>
        /// The class is not static, but its members are const, so they are read through the type
        /// name without an instance.
        /// </summary>
        public class PatronageTransactionDescriptions
        {
            public const string Debit1500 = "Retained Co-op Earnings from Patronage Dividend";
            public const string CreditGrain = "Patronage Received From Sale of Grain";
            public const string CreditSupplies = "Patronage Received On Services and Supplies";
        }


        /// <summary>
        /// These are plain int constants rather than enums, so they compare directly with int
        /// fields and need no casts; the other int id classes below work the same way.
        /// </summary>
        public static class TransactionSubTypeId
        {
            public const int Income = 1;
            public const int Expense = 2;
            public const int CoOpStock = 3;

        }

        public static class TransactionStatusId
        {
            public const int Posted = 1;
            public const int Pending = 2;
            public const int Overdue = 3;
        }

        public static class GrainSaleType
        {
            public const int Actual = 1;
            public const int Projected = 2;
        }

        public static class CheckStatusIds
        {
            public const int Request = 1;
            public const int Written = 2;
            public const int StopPay = 3;
            public const int OutstandingOver30Days = 4;
            public const int OutstandingOver90Days = 5;
            public const int Voided = 6;
            public const int Cleared = 7;
        }

        /// <summary>
        /// The values are not consecutive, and no member here carries 2.
        /// </summary>
        public static class SecurityTypes
        {
            public const int MoneyMarketInstrument = 1;
            public const int Grain = 3;
        }

        public static class GLAccountTypeIds
        {
            public const int Asset = 1;
            public const int Liability = 2;
            public const int Income = 3;
            public const int Expense = 4;
        }

        /// <summary>
        /// The list is grouped by topic, not in numeric order, so search the whole list for a
        /// number before adding one.
        /// </summary>
        public static class GLAccountNumber
        {
            public const int Cash = 10000;
            public const int CoOpEquity = 10400;
            public const int InvestedCash = 10500;
            public const int RetainedEarnings = 15000;
            public const int OwnersEquity = 29999;
            public const int Management = 31000;
            public const int AdvancePaymentOnGrainSales = 31140;
            public const int PatronageRefundsGrain = 31500;
            public const int GovernmentPayments = 31510;
            public const int PatronageRefundsSupplies = 31502;
            public const int FarmRental = 38000;
            public const int HouseRental = 38005;
            public const int InterestEarned = 38110;
            public const int UsGovtInterest = 38113;
            public const int MiscInterestOnInvestments = 38114;
            public const int DividendsNonTaxable = 38315;
            public const int DividendsTaxable = 38310;
            public const int DividendsUsGovt = 38314;
            public const int MiscellaneousOperatingIncome = 39000;
            public const int ManagementFeeManual = 48005;
            public const int ManagementFeeRate = 48010;
            public const int ConsultingFees = 48015;
            public const int FarmAppraisalFee = 48016;
            public const int RealEstateSaleExpense = 48019;
            public const int RealEstateTaxes = 48020;
            public const int OwnerDistribution = 49200;
            public const int CheckOff = 41090;
            public const int Storage = 41060;
            public const int Shelling = 41120;
            public const int Marketing = 41125;
            public const int Drying = 41050;
            public const int Trucking = 41100;
            public const int InFund = 41128;
            public const int CheckAmount = 41090;
        }

        /// <summary>
        /// Member names match BankAccountNumber one to one, with values 1, 2 and 3 in the same
        /// order.
        /// </summary>
        public static class BankAccountId
        {
            public const int Sweep = 1;
            public const int DdaAccount = 2;
            public const int EscrowAcct = 3;
        }

        /// <summary>
        /// Account numbers are kept as strings, so they compare as text and keep any leading zeros.
        /// </summary>
        public static class BankAccountNumber
        {
            public const string Sweep = "10077385";
            public const string DdaAccount = "10077396";
            public const string EscrowAcct = "10148940";
        }

        public static class DepartmentBalancingStatuses
        {
            public const int Unsubmitted = 1;
            public const int Submitted = 2;
            public const int ReOpened = 3;
        }

        public static class NotificationTypes
        {
            public const int Memo = 1;
            public const int System = 2;
            public const int Report = 3;
        }

        /// <summary>
        /// Values run from 1 to 8, and each failure variant directly follows its success
        /// counterpart: 6 follows 5 and 8 follows 7.
        /// </summary>
        public static class NotificationSubTypes
        {
            public const int AccountReview = 1;
            public const int DepartmentReopened = 2;
            public const int SystemDateChanged = 3;
            public const int FarmAdded = 4;
            public const int TransactionReversed = 5;
            public const int TransactionReversedFailed = 6;
            public const int TransactionSuppressedUnsuppressed = 7;
            public const int TransactionSuppressedUnsuppressedFailed = 8;
        }

        /// <summary>
        /// Like PatronageTransactionDescriptions, this class is not static. Its values are
        /// upper-case tokens, and Excel maps to "XLSX".
        /// </summary>
        public class ReportFormats
        {
            public const string PDF = "PDF";
            public const string Excel = "XLSX";
            public const string CSV = "CSV";
        }

        public static class ReportConstants
        {
            /// <summary>
            /// Eight digits with no separators, so text built with this pattern sorts
            /// chronologically as plain strings.
            /// </summary>
            public const string ReportNameDateFormat = "yyyyMMdd";
            public const string TimeFormat = "HH:mm:ss";
        }

        /// <summary>
        /// These are display strings, and several differ from their member names: ArrangementCode
        /// is "Operator Arrangement Code", ManagementCapacity is "Capacity Codes" and PostingCode
        /// is "Description Code". Search by the string when tracing where a table is used.
        /// </summary>
        public static class SystemTables
        {
            public const string AccountType = "Account Type";
            public const string SecurityType = "Security Type";
            public const string Department = "Department";
            public const string OpenReason = "Open Reason";
            public const string CloseReason = "Close Reason";
            public const string ArrangementCode = "Operator Arrangement Code";
            public const string FarmFeature = "Farm Feature";
            public const string InterestedPartyType = "Interested Party Types";
            public const string OwnerType = "Owner Type";
            public const string InvestmentPower = "Power";
            public const string Project = "Projects";
            public const string VendorType = "Vendor Type";
            public const string ManagementCapacity = "Capacity Codes";
            public const string FarmClass = "Farm Class";
            public const string BankAccount = "Bank Balance Accounts";
            public const string PostingCode = "Description Code";
        }

        public static class PartyStatus
        {
            public const int Active = 1;
            public const int InActive = 2;
            public const int Deceased = 3;
        }

        public static class AccountTypes
        {
            public const int Agency = 1;
            public const int Trust = 2;
            public const int Other = 3;
        }

        public static class HolidayTypes
        {
            public const int BankHoliday = 1;
            public const int MoneyMarketHoliday = 2;
        }

        public static class TermFrequency
        {
            public const int EndOfMonth = 1;
            public const int Daily = 2;
            public const int Monthly = 3;
            public const int SemiMonthly = 4;
        }

        public static class PostingTypes
        {
            public const int Rent = 1;
            public const int CreditOrDebit = 2;
            public const int TaxBill = 3;
        }

        public static class AdjustmentTypes
        {
            public const int Dda = 1;
            public const int Escrow = 2;
            public const int UserDefined = 3;
        }

        /// <summary>
        /// MonthNames has 13 entries, and the last is empty for 12-month calendars. Where drops
        /// blanks before Select, so Select's index counts only the kept names and January gets 1.
        /// Under en-US the first entry is built from 1, "January" and "Jan". The query is deferred,
        /// so it uses the culture in effect when the caller enumerates it.
        /// </summary>
        public static IEnumerable<MonthInfo> GetMonths()
        {
            return DateTimeFormatInfo.CurrentInfo.MonthNames
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Select((x, i) => new MonthInfo(i + 1, x, DateTimeFormatInfo.CurrentInfo.GetAbbreviatedMonthName(i + 1)));
        }

        public const string SendToAccountOfficerName = "Account Officer";
    }
}
