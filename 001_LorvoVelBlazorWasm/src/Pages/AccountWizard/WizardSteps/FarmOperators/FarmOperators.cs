/*
 * Blazor component that lists the account's farm operators in a grid and serves as the view for
 * FarmOperatorsViewModel, which calls back through it. Grid reads are server-side searches limited
 * to the account's farms. Deleting goes through a confirmation dialog, then refreshes the
 * has-items state and rebinds the grid. OFAC actions either open one of two detail modals or ask
 * the view model to show results.
 */
using System;

using System.Linq;

using System.Threading.Tasks;

using LorvoVel.BlazorWasm.Factories;

using LorvoVel.BlazorWasm.Features.Components.Grids;

using LorvoVel.BlazorWasm.Features.Components.OFAC;

using LorvoVel.BlazorWasm.Shared.Components.Dialogs;

using LorvoVel.BlazorWasm.Utilities;

using LorvoVel.Shared.Dtos.FarmOperator;

using LorvoVel.Shared.Queries;

using Microsoft.AspNetCore.Components;

using Telerik.Blazor.Components;

using Telerik.Blazor.Components.Window;



namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;



public partial class FarmOperators : IFarmOperatorsView

{

    [Inject]

    private FarmOperatorService FarmOperatorService { get; set; } = default!;



    private ConfirmationDialog DeleteConfirmationDialog { get; set; } = default!;



    private FarmOperatorsGrid _farmOperatorsGrid = default!;

    private FarmOperatorCreateOrEdit _farmOperatorCreateOrEdit = default!;

    private IOFACDetailsModal OFACDetailsModal { get; set; } = default!;

    private IOFACDetailsModalForPass OFACDetailsModalForPass { get; set; } = default!;



    [Parameter]

    [EditorRequired]

    public FarmOperatorsViewModel ViewModel { get; set; } = default!;

    public bool HasActiveFilters { get; set; }



    // IView support

    public void UpdateView() => StateHasChanged();

    /// <summary>
    /// Starts the rebind without awaiting it, so the view model and delete callback can trigger it
    /// synchronously.
    /// </summary>
    public void GridRebind() => _ = _farmOperatorsGrid.RebindAsync();



    protected override async Task OnInitializedAsync()

    {

        ViewModel.SetView(this);

        // The grid reference is assigned only after render, so the callback tolerates it being
        // null.
        ViewModel.OnOFACResultsUpdated = () => _farmOperatorsGrid?.RebindAsync();

        await ViewModel.UpdateHasItems();

    }



    /// <summary>
    /// Parameters are applied here once, then base receives an empty set so they are not applied
    /// again; a missing ViewModel fails immediately rather than at first use.
    /// </summary>
    public override Task SetParametersAsync(ParameterView parameters)

    {

        parameters.SetParameterProperties(this);

        if (ViewModel is null) {

            throw new InvalidOperationException($"{nameof(FarmOperators)} requires a {nameof(ViewModel)} parameter.");

        }

        return base.SetParametersAsync(ParameterView.Empty);

    }



    private async Task ReadItems(GridReadEventArgs args)

    {

        // The grid's own request gets one extra filter that limits results to the account's farms;
        // for account 42 that is Farm.Account.Id eq 42.
        var query = args.Request.ToSearchRequest(additionalFilters: new List<QueryFilter> { new("Farm.Account.Id", "eq", ViewModel.AccountDto.Id) });

        // Reflects only the user's grid filters, not the account filter added above.
        HasActiveFilters = args.Request.Filters != null && args.Request.Filters.Any();

        var result = await FarmOperatorService.SearchAsync(query);

        args.Data = result.Items.Select(dto => new FarmOperatorItemViewModel(dto));

        args.Total = result.TotalItemCount;

    }



    private void OnItemDeleteAsync(object item)

    {

        var viewModel = item as FarmOperatorItemViewModel;

        // The callback runs only on confirmation and deletes by the captured row's Id; the !
        // assumes every grid item is a FarmOperatorItemViewModel.
        DeleteConfirmationDialog.Show("Remove Operator?",

            $"Are you sure you want to Remove operator from farm {viewModel!.Dto.Farm.ShortName}? This action cannot be undone.",

            async () =>

            {

                var id = viewModel.Dto.Id;

                await FarmOperatorService.DeleteAsync(id);

                await ViewModel.UpdateHasItems();

                GridRebind();

            },

            "Delete", "Cancel");

    }

    private void OnViewOFACDetails(object item) {

        var viewModel = item as FarmOperatorItemViewModel;

        if (viewModel is not null && viewModel.Dto.OFACAccountInfo is not null) {

            // Error or overridden results open the full details modal; any other result opens the
            // pass modal.
            if (viewModel.Dto.OFACAccountInfo.IsError || viewModel.Dto.OFACAccountInfo.IsOverridden)

                OFACDetailsModal.Show(viewModel.Dto.OFACAccountInfo);

            else

                OFACDetailsModalForPass.Show(viewModel.Dto.OFACAccountInfo);

        }

    }

    private void OnOverrideOFAC(object item) {

        var viewModel = item as FarmOperatorItemViewModel;

        // Rows without OFAC info are ignored; otherwise the operator's Id goes to the view model.
        if (viewModel is not null && viewModel.Dto.OFACAccountInfo is not null)

            ViewModel.ShowOFACResults(viewModel.Dto.Id);

    }
}
