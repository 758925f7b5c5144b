using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.Components.Grids;
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.InterestedPartiesStep;

public partial class InterestedParties
{
    #region Dependency Injection
    [Inject] private LookupService LookupService { get; set; }
    #endregion

    [Parameter]
    public InterestedPartiesViewModel ViewModel { get; set; }

    private bool _isAddEditFormVisible;

    private LorvoVel.BlazorWasm.Shared.Components.Grids.InterestedPartiesGrid _grid;

    private ConfirmationDialog DeleteConfirmationDialog { get; set; }

    /// <summary>
    /// Copies the incoming parameters onto this component's properties itself, so that a missing
    /// ViewModel fails at once with an exception instead of failing later in the lifecycle.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)
    {
        parameters.SetParameterProperties(this);

        if (ViewModel == null)
        {
            throw new InvalidOperationException($"{nameof(InterestedParties)} requires a {nameof(ViewModel)} parameter.");
        }

        // The base receives an empty parameter set because the properties are already assigned; it
        // still runs the usual initialization and render steps.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // These callbacks let the view model trigger a re-render or a grid rebind from outside
        // this component.
        ViewModel.StateHasChanged = () => StateHasChanged();
        ViewModel.RebindData = () => Rebind();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // Reassigned after every render, since the dialog reference is only available once
        // rendering has run.
        ViewModel.DeleteConfirmationDialog = DeleteConfirmationDialog;
    }

    private void Rebind()
    {
        // Does nothing while _grid is null.
        _grid?.RebindAsync();
    }

    private void ShowAddEditForm()
    {
        OnAddInterestedPartyModalVisibleChanged(true);
    }

    private void OnAddInterestedPartyModalVisibleChanged(bool isVisible)
    {
        _isAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    private void OnAddInterestedPartyClicked()
    {
        ShowAddEditForm();
    }

    /// <summary>
    /// The item argument is not used; only the form's visibility changes.
    /// </summary>
    private void OnItemEdit(object item)
    {
        ShowAddEditForm();
    }

    private void OnCancel()
    {
        OnAddInterestedPartyModalVisibleChanged(false);
    }
}
