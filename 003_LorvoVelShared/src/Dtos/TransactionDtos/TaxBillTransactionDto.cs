/*
 * Payment of real estate tax bills posted as transactions.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

/// <summary>
/// Not derived from TransactionBaseDto, so it declares its own Sequence and has no check number or
/// check status fields.
/// </summary>
public class TaxBillTransactionDto
{
    public int DepartmentId { get; set; }
    public string Description { get; set; }
    public int? PostingCodeId { get; set; }
    public int? TransactionStatusId { get; set; }
    public DateTime EffectiveDate { get; set; }
    public DateTime? PostDate { get; set; }
    public bool BulkPost { get; set; }
    /// <summary>
    /// Asks for the chosen bills to be posted as one transaction per farm.
    /// </summary>
    public bool OneTransactionPerFarm { get; set; }
    /// <summary>
    /// Bills are named by id only, unlike the saved details shape, which carries the full bills.
    /// </summary>
    public List<int> TaxBillIds { get; set; } = new();
    public int Sequence { get; set; }
}
