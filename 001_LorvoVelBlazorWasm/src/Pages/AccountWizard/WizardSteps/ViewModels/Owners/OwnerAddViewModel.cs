/*
 * Creating an owner: SaveAsync sends a new OwnerCreateDto and counts any non-null service result
 * as success.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.OwnerDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners
{
    public class OwnerAddViewModel : OwnerAddOrEditViewModel
    {
        public Action<OwnerAddOrEditViewModel> SetDefaultValues { get; set; }

        public OwnerAddViewModel(OwnerService ownerService) : base(ownerService) { }

        public override string Title => "Add Owner";

        public override async Task<bool> SaveAsync()
        {
            var model = new OwnerCreateDto();
            UpdateTo(model);

            return await OwnerService.CreateAsync(model) != null;
        }

        public override void Reset()
        {
            base.Reset();
            // SetDefaultValues is invoked without a null check, so it must be assigned before
            // Reset is called.
            SetDefaultValues.Invoke(this);
        }
    }
}
