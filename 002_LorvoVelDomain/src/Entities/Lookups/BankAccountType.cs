/*
 * Lists the bank account kinds as static instances, most with a distinct three-letter code and all
 * owned by "SYS".
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

public record BankAccountType : LookupEntityWithEnable
{
    /// <summary>
    /// An explicit constructor forwards to the base in its own argument order, so Enabled is passed
    /// third even though it is the last parameter here.
    /// </summary>
    public BankAccountType(int Id, string Name, string Code, string OrgControlCode, bool Enabled = true) : base(Id, Name,
        Enabled, Code, OrgControlCode)
    {
    }

    public static readonly BankAccountType CheckingAccount = new(1, "Checking Account", "DDA", "SYS");

    public static readonly BankAccountType SavingAccount = new(2, "Saving Account", "SAV", "SYS");

    public static readonly BankAccountType InstallmentLoan = new(3, "Installment Loan", "ILD", "SYS");

    public static readonly BankAccountType CertificateOfDeposit = new(4, "Certificate of Deposit", "CDD", "SYS");

    public static readonly BankAccountType CommercialLoan = new(5, "Commercial Loan", "CLS", "SYS");

    /// <summary>
    /// This is the only entry using the shared default code, so Code alone cannot identify it if
    /// other entries ever use that default too.
    /// </summary>
    public static readonly BankAccountType IraAccount = new(6, "IRA Account", LookupEntityBase.DefaultCode, "SYS");

    public static readonly BankAccountType MortgageLoan = new(7, "Mortgage Loan", "MTG", "SYS");
}
