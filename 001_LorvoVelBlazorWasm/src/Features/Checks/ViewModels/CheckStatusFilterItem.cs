/*
 * Wraps one status lookup so it can be used as a check status filter entry.
 */
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Features.Checks.ViewModels;

public class CheckStatusFilterItem
{
    public CheckStatusFilterItem(LookupDto status)
    {
        CheckStatus = status;
    }

    public LookupDto CheckStatus { get; }
}
