/*
 * Saves changes to an existing interested party. SaveAsync fills an update DTO from the inherited
 * form state, attaches the chosen owner ids and sends it through the service under the party's Id.
 */
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;

public class InterestedPartyEditViewModel : InterestedPartyAddOrEditViewModel
{
    public override string Title => "Edit Interested Party";

    public override FormType FormType => FormType.Edit;

    public InterestedPartyEditViewModel(InterestedPartyService interestedPartyService, NamedPartyService namedPartyService, OwnerService ownerService, AccountOutDto account)
        : base(interestedPartyService, namedPartyService, ownerService, account)
    {
    }

    public override async Task<bool> SaveAsync()
    {
        var data = new InterestedPartyInDto();
        UpdateTo<PartyInDto, AccountInDto>(data);
        data.OwnerIds = (ICollection<int>)SelectedOwners;
        // The service's boolean is passed straight back as the save result. The add form instead
        // checks whether an object came back.
        return await InterestedPartyService.UpdateAsync(Id, data);
    }
}
