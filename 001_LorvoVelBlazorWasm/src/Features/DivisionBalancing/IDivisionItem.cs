/*
 * What the division balancing rows (cash/fee balances and bank balances) share, so that
 * DivisionItemComparer can order them: system rows by name first, then manually created ones.
 */
namespace LorvoVel.BlazorWasm.Features.DivisionBalancing;

public interface IDivisionItem
{
    string? Name { get; }
    bool IsManuallyCreated { get; }
}
