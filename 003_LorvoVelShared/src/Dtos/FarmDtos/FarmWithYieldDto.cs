/*
 * A farm of an account with its projected yield of one security and the bushels still unpriced.
 */
namespace LorvoVel.Shared.Dtos.FarmDtos;

public class FarmWithYieldDto
{
    public int FarmId { get; set; }
    public bool IsProjected { get; set; }
    public decimal Unpriced { get; set; }
    public string FarmName { get; set; }
    public decimal Current { get; set; }
    public decimal Commited { get; set; }
}
