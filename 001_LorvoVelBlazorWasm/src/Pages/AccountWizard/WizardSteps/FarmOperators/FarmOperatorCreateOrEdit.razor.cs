/*
 * Blazor view for the farm operator create/edit view model: on initialization it passes itself to
 * the view model, exposing re-rendering, edit-context creation and validation through the view
 * interface.
 */
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public partial class FarmOperatorCreateOrEdit : ComponentBase, IEditableView<FarmOperatorCreateOrEditViewModel>
{
    [Parameter]
    public FarmOperatorCreateOrEditViewModel ViewModel { get; set; }

    public EditContext EditContext { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await ViewModel.OnLoadAsync(this);
    }

    public void UpdateView()
    {
        StateHasChanged();
    }

    public void CreateNewValidationContext(FarmOperatorCreateOrEditViewModel viewModel)
    {
        EditContext = new(viewModel);
    }

    /// <summary>
    /// Needs CreateNewValidationContext called first, or EditContext is null.
    /// </summary>
    public bool Validate()
    {
        return EditContext.Validate();
    }

    /// <summary>
    /// Forwards the selected id with the property path and list name to the shared helper.
    /// </summary>
    public void OnArrangementCodeDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
            "Dto.ArrangementCodeId", "ArrangementCodes");
    }
}
