/*
 * Editing an owner: SaveAsync sends an OwnerInDto for the current Id and returns the service's
 * success flag.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.OwnerDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners
{
    public class OwnerEditViewModel : OwnerAddOrEditViewModel
    {
        public OwnerEditViewModel(OwnerService ownerService) : base(ownerService) { }

        public override string Title => "Edit Owner";

        public override async Task<bool> SaveAsync()
        {
            var model = new OwnerInDto();
            UpdateTo(model);

            return await OwnerService.UpdateAsync(Id, model);
        }
    }
}
