/*
 * What every transaction shape carries: its sequence number, its check number, the check's status and
 * whether the check is written automatically.
 */
namespace LorvoVel.Shared.Dtos.TransactionDtos;

public abstract class TransactionBaseDto
{
    public int Sequence { get; set; }
    public int? CheckNumber { get; set; }
    public int? CheckStatusId { get; set; }
    public bool AutoCheck { get; set; }
}
