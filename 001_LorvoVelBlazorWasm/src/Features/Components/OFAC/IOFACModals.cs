/*
 * What the OFAC screens need from the dialogs they hold by @ref: the details modal for a failed
 * check, the one for a passed check, and the confirmation listing the chosen actions.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;

namespace LorvoVel.BlazorWasm.Features.Components.OFAC;

public interface IOFACDetailsModal
{
    void Show(OFACAccountInfoOutDto info);
}

public interface IOFACDetailsModalForPass
{
    void Show(OFACAccountInfoOutDto info);
}

public interface IOFACConfirmationDialog
{
    void Show(List<OFACResultsItemViewModel> items, Func<Task> onConfirm);
}
