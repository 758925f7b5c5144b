/*
 * A wizard step that lists taxable acreages in a grid, built around a view model that must be
 * passed in as a parameter. On initialization it gives the view model callbacks to re-render this
 * component and to reload the grid. After each render it passes the delete confirmation dialog to
 * the view model. Event handlers here show or hide the add/edit form and open the tax bill modal,
 * while grid reads go to the view model.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.TaxableAcreages;

public partial class TaxableAcreages : ComponentBase
{
    private bool _isAddEditFormVisible;
    private NorroLin<TaxableAcreageGridItemViewModel> _grid;
    private ConfirmationDialog DeleteConfirmationDialog { get; set; }
    private LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.TaxBillModal TaxBillModal { get; set; }

    [Parameter]
    public TaxableAcreagesViewModel ViewModel { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // With these delegates set, the view model can refresh this component and its grid without
        // holding a reference to either.
        ViewModel.StateHasChanged = StateHasChanged;
        ViewModel.RebindData = Rebind;
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are applied early so ViewModel can be checked before anything else runs.
        parameters.SetParameterProperties(this);

        if (ViewModel == null)
        {
            throw new InvalidOperationException($"{nameof(TaxableAcreages)} requires a {nameof(ViewModel)} parameter.");
        }

        // The base call gets an empty set so that parameters are not applied a second time.
        return base.SetParametersAsync(ParameterView.Empty);
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        // Component references are filled in only during rendering, so the dialog is passed to the
        // view model here, on every render.
        ViewModel.DeleteConfirmationDialog = DeleteConfirmationDialog;
    }

    private void Rebind()
    {
        // The null check skips the reload when the grid reference has not been set yet.
        _grid?.RebindAsync();
    }

    private void ShowAddEditForm()
    {
        OnAddTaxableAcreageModalVisibleChanged(true);
    }

    private void OnAddTaxableAcreageModalVisibleChanged(bool isVisible)
    {
        _isAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    private void OnAddTaxBill(object obj)
    {
        // An argument of any other type opens nothing.
        if (obj is TaxableAcreageGridItemViewModel item)
        {
            TaxBillModal.Show(item.Dto);
        }
    }

    private void OnAddTaxableAcreageClicked()
    {
        ShowAddEditForm();
    }

    private void OnItemEdit(object item)
    {
        ShowAddEditForm();
    }

    private void OnCancel()
    {
        OnAddTaxableAcreageModalVisibleChanged(false);
    }

    private Task OnReadItems(GridReadEventArgs args)
    {
        // A null filter list and an empty one both count as no active filters.
        _grid.HasActiveFilters = args.Request.Filters is not null && args.Request.Filters.Any();

        return ViewModel.ReadItemsAction(args);
    }
}
