/*
 * Creation shape of a tickler: account and farm, type, schedule, recipients by id, report types
 * and the pending transaction it may post.
 */
using LorvoVel.Shared.Dtos.TransactionDtos;

namespace LorvoVel.Shared.Dtos.Tickler;

public class TicklerCreateDto
{
    public int AccountId { get; set; }
    public int? FarmId { get; set; }
    public int TicklerTypeId { get; set; }
    public int TermFrequencyId { get; set; }
    public int? RenewalTerm { get; set; }
    public DateTime EffectiveDate { get; set; }
    public string Description { get; set; }
    public List<int> Recipients { get; set; } = new();
    public List<int> RecipientGroups { get; set; } = new();
    public List<int> ReportTypes { get; set; } = new();
    public List<int> ExternalRecipients { get; set; } = new();
    public bool SendToAccountOfficer { get; set; }
    public DebitCreditTransactionDto PendingTransactionDto { get; set; }
}
