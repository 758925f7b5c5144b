/*
 * One row of the OFAC results grid: the check result and the action (remove or override) the user
 * picks for it, with the override description the override needs.
 */
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;

public class OFACResultsItemViewModel
{
    public OFACAccountInfoOutDto OFACInfo { get; set; }
    public string SelectedAction { get; set; } = "";
    public string OverrideMessage { get; set; } = "";
    public bool OverrideMessageEnabled => SelectedAction == OFACResultsViewModel.ResultAction.Override;
}
