/*
 * A farm operator as it is created: the farm, the operating party, the arrangement and the lease.
 */
namespace LorvoVel.Shared.Dtos.FarmOperator;

public class FarmOperatorCreateDto
{
    public int FarmId { get; set; }
    public int PartyId { get; set; }
    public int ArrangementCodeId { get; set; }
    public decimal OperatorPercent { get; set; }
    public bool PrimaryOperator { get; set; }
    public bool AutomaticRenewable { get; set; }
    public DateTime DateLeaseSigned { get; set; }
    public DateTime? LeaseRenewalDate { get; set; }
    public DateTime? CycleDate { get; set; }
    public string Notes { get; set; }
}
