/*
 * Holds the page's injected services, startup wiring and export actions that the render tree above
 * relies on. At startup the component gives its StateHasChanged to the view model and then awaits
 * ViewModel.InitializeAsync. After the first render it passes the captured grid to the view model.
 * Each export button shows the loader and asks JavaScript to click an element found by CSS class,
 * and that element carries out the export.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.GrainSales;

[Authorize(Policy = "CydeNexUser")]
[Route("/grain-sales")]
public partial class GrainSaleList : ComponentBase
{
    [Inject] private ILoaderAccessor LoaderAccessor { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] private ViewModels.GrainSalesViewModel ViewModel { get; set; }
    /// <summary>
    /// The grid's component reference capture fills this field while a render batch is applied. It
    /// stays null until the first render has completed.
    /// </summary>
    private NorroLin<ViewModels.GrainSaleItemViewModel> _grid;

    /// <summary>
    /// The list is rebuilt on every get, and the markup reads it on each render. Title is the
    /// export header. Field comes from ClassMembers.GetMemberName over the member path, and a null
    /// result becomes an empty string.
    /// </summary>
    public IList<ExcelExportableColumn> ExportColumns
    {
        get
        {
            var exportColumns = new List<ExcelExportableColumn>
            {
                new()
                {
                    Title = "Department",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.Account.Department.Name) ?? ""
                },
                new()
                {
                    Title = "Officer",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.Farm.FarmManager.Name) ?? ""
                },
                new()
                {
                    Title = "Account Short Name",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.Account.ShortName) ?? ""
                },
                new()
                {
                    Title = "Account Number",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.Account.InternalId) ?? ""
                },
                new()
                {
                    Title = "Farm Short Name",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.Farm.ShortName) ??
                            ""
                },
                new()
                {
                    Title = "Farm Number",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.Farm.InternalId) ??
                            ""
                },
                new()
                {
                    Title = "Security Name",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.Security.DisplayName) ?? ""
                },
                new()
                {
                    Title = "Beginning Inventory",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x =>
                        x.Dto.BeginningInventory) ?? ""
                },
                new()
                {
                    Title = "Type",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.Type) ?? ""
                },
                new()
                {
                    Title = "% Sold",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.PercentageSold) ??
                            ""
                },
                new()
                {
                    Title = "Avg Price",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.AvgPrice) ?? ""
                },
                new()
                {
                    Title = "Bushels Sold",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.BushelsSold) ?? ""
                },
                new()
                {
                    Title = "Gross Sold",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.GrossSold) ?? ""
                },
                new()
                {
                    Title = "Free Bushels",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.FreeBushels) ?? ""
                },
                new()
                {
                    Title = "Bushels to Sell",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.BushelsToSell) ??
                            ""
                },
                new()
                {
                    Title = "Discr Mktg",
                    Field = ClassMembers.GetMemberName<ViewModels.GrainSaleItemViewModel>(x => x.Dto.DiscrMktg) ?? ""
                },
            };

            return exportColumns;
        }
    }

    /// <summary>
    /// The first render can happen while InitializeAsync is still awaiting; Blazor renders again
    /// once the task completes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
    }

    /// <summary>
    /// Blazor runs OnInitialized before OnInitializedAsync, so the view model already holds this
    /// delegate when InitializeAsync starts and can ask for re-renders while it loads.
    /// </summary>
    protected override void OnInitialized()
    {
        ViewModel.StateHasChanged = StateHasChanged;
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // The grid reference exists only once the first render has been applied, so it is handed
        // over then, and only once.
        if (firstRender)
        {
            ViewModel.Grid = _grid;
        }
    }

    private async Task TriggerCsvExport()
    {
        // The loader is shown with an empty message and is not hidden in this method.
        LoaderAccessor.Loader.Show("");
        string csvExportButtonSelector = $".norrolin-export-csv-button";
        // Calls the JavaScript function clickButton with the class selector, so the matching
        // element performs the CSV export.
        await JsRuntime.InvokeVoidAsync("clickButton", csvExportButtonSelector);
    }

    private async Task TriggerExcelExport()
    {
        LoaderAccessor.Loader.Show("");

        // Follows the same path as the CSV export, but targets the Excel export element's class.
        string csvExportButtonSelector = $".norrolin-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", csvExportButtonSelector);
    }
}
