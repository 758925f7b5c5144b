/*
 * A posted or pending transaction as the API returns it: sequence, account, farm, GL account,
 * vendor, amount, dates and its looked-up type, status, operation and reversal flag.
 */
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.Shared.Dtos.TransactionDtos;

/// <summary>
/// Stands alone rather than deriving from TransactionBaseDto: it repeats Sequence, CheckNumber and
/// AutoCheck but has no CheckStatusId.
/// </summary>
public class TransactionOutDto
{
    public int Id { get; set; }
    public int Sequence { get; set; }
    public int DepartmentId { get; set; }
    public AccountOutDto Account { get; set; }
    public FarmOutDto Farm { get; set; }
    public GLAccountOutDto GLAccount { get; set; }
    /// <summary>
    /// The vendor as a full named party record.
    /// </summary>
    public PartyOutDto Vendor { get; set; }
    public decimal Amount { get; set; }
    public string Description { get; set; }
    public int? CheckNumber { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    /// <summary>
    /// The raw id next to its lookup below; cast to OperationTypeCode it names the kind of
    /// sequence, for example 7 is MoneyMarketInterest.
    /// </summary>
    public int OperationTypeId { get; set; }
    public LookupDto OperationType { get; set; }
    public LookupDto TransactionType { get; set; }
    /// <summary>
    /// Its Id follows TransactionStatusEnum: 1 posted, 2 pending.
    /// </summary>
    public LookupDto TransactionStatus { get; set; }
    public LookupDto ReversalFlag { get; set; }
    public bool StatementFlag { get; set; }
    /// <summary>
    /// Only the security's id, name and code, not a full security record.
    /// </summary>
    public LookupDto Security { get; set; }
    public LookupDto TransactionSubType { get; set; }
    public int? PostingCodeId { get; set; }
    public decimal? Units { get; set; }
    public string InvoiceNumber { get; set; }
    public bool AutoCheck { get; set; }
    public bool BulkPost { get; set; }
    public bool NonCheckItem { get; set; }
    public bool SuppressFee { get; set; }
}
