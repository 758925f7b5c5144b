/*
 * Holds a land entry's integer id and name, both freely settable.
 */
namespace LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.ViewModels;

public class LandViewModel
{
    public int Id { get; set; }
    public string Name { get; set; } = default!;
}
