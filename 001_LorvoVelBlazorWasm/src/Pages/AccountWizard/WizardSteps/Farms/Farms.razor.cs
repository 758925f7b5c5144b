/*
 * Code-behind for the wizard step that lists one account's farms in a Telerik grid, opens an
 * add/edit form and deletes farms after the user confirms. Grid reads go through ReadItems, which
 * limits every search to ViewModel.AccountId and turns the returned DTOs into grid items. Add,
 * edit and cancel all go through OnAddFarmModalVisibleChanged, and FarmId and IsEdit are set first
 * so the form knows which mode to open in. After a farm is added or deleted, ViewModel.HasItems is
 * refreshed, the grid is rebound, or both.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Farms;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.Components.Grids;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ViewModels.FarmsGrid;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Farms;

public partial class Farms : IItemsUpdatable
{
    private bool _isAddEditFormVisible;

    private NorroLin<FarmGridItemViewModel> _farmsGrid;

    private FarmCreateOrEdit _partyCreateOrEditViewModel;

    private bool _hasActiveFilters;

    [Parameter]
    [EditorRequired]
    public FarmsViewModel ViewModel { get; set; }

    public bool HasActiveFilters
    {
        // Reads and writes the grid component's flag, so it works only once _farmsGrid has been
        // assigned.
        get => _farmsGrid.HasActiveFilters;
        set => _farmsGrid.HasActiveFilters = value;
    }

    private ConfirmationDialog DeleteConfirmationDialog { get; set; }

    [Inject] 
    private FarmService FarmService { get;set; }

    [Inject] 
    private LookupService LookupService { get; set; }

    public bool IsEdit { get; set; }

    public int? FarmId { get; set; }

    protected override async Task OnInitializedAsync()
    {
        ViewModel.IsLoading = false;
        await ViewModel.UpdateHasItems();
    }

    public override Task SetParametersAsync(ParameterView parameters)
    {
        // Parameters are applied here so the required ViewModel can be checked before any
        // lifecycle method uses it. The base call gets ParameterView.Empty because the values are
        // already set.
        parameters.SetParameterProperties(this);

        if (ViewModel == null)
        {
            throw new InvalidOperationException($"{nameof(Farms)} requires a {nameof(ViewModel)} parameter.");
        }

        return base.SetParametersAsync(ParameterView.Empty);
        
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        // Each grid request is narrowed to the current account by adding an Account.Id eq filter
        // to whatever filters the grid sends.
        var query = args.Request.ToSearchRequest(new List<QueryFilter>
        {
            new("Account.Id", "eq", ViewModel.AccountId),
        });
        
        // A null filter list and an empty one both count as no active filters.
        HasActiveFilters = args.Request.Filters != null
                           && args.Request.Filters.Any();

        var results = await FarmService.SearchAsync(query);

        args.Data = results.Items.Select(dto => new FarmGridItemViewModel(dto));
        args.Total = results.TotalItemCount;
    }

    private void OnAddFarmModalVisibleChanged(bool isVisible)
    {
        _isAddEditFormVisible = isVisible;
        StateHasChanged();
    }

    private void OnAddFarmClicked()
    {
        // Clearing FarmId and setting IsEdit to false puts the shared form in create mode.
        FarmId = null;
        IsEdit = false;
        OnAddFarmModalVisibleChanged(true);
    }
    
    private async Task OnFarmAddedAsync()
    {
        // The grid is rebound only when the step already showed items. For a first farm, HasItems
        // goes from false to true and the component re-renders instead.
        if (!ViewModel.HasItems)
        {
            await UpdateHasItems();
            StateHasChanged();
        }
        else
        {
            _farmsGrid.RebindAsync();
        }
    }

    private void OnCancel()
    {
        OnAddFarmModalVisibleChanged(false);
    }

    private void OnItemEdit(object item)
    {

        // FarmId comes from the selected row's DTO, and IsEdit set to true tells the form to open
        // in edit mode.
        var itemDetails = item as FarmGridItemViewModel;

        FarmId = itemDetails.Dto.Id;
        IsEdit = true;
        OnAddFarmModalVisibleChanged(true);
    }

    private void OnItemDeleteAsync(object item)
    {
        var farm = item as FarmGridItemViewModel;

        DeleteConfirmationDialog.Show(
            "Remove Farm?",
            $"Are you sure you want to Remove {farm.Dto.ShortName}? This action cannot be undone.",
            async () =>
            {
                // Runs only if the user confirms. The farm is deleted, HasItems is recounted and
                // becomes false when the last farm goes, and then the grid reloads.
                var id = farm.Dto.Id;
                await FarmService.DeleteAsync(id);
                await UpdateHasItems();
                _farmsGrid.RebindAsync();
            }, 
            "Delete",
            "Cancel");
    }

    public async Task UpdateHasItems()
    {
        await ViewModel.UpdateHasItems();
        StateHasChanged();
    }
    
}
