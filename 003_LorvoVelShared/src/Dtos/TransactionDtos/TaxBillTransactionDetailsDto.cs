/*
 * A tax bill payment transaction as it was saved, to edit it: the account, county, tax year and
 * the bills paid.
 */
using LorvoVel.Shared.Dtos.TaxBill;

namespace LorvoVel.Shared.Dtos.TransactionDtos;

public class TaxBillTransactionDetailsDto : TransactionBaseDto
{
    public int DepartmentId { get; set; }
    public int AccountId { get; set; }
    public int? CountyId { get; set; }
    public short? TaxYear { get; set; }
    public string Description { get; set; }
    public int? PostingCodeId { get; set; }
    public int? TransactionStatusId { get; set; }
    public int? ReversalFlagId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    public bool BulkPost { get; set; }
    public bool OneTransactionPerFarm { get; set; }
    public List<TaxBillOutDto> TaxBills { get; set; } = new();
}
