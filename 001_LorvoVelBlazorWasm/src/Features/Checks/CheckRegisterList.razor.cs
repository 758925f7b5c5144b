/*
 * Code-behind for the check register page. An injected view model loads its data during
 * initialization. After the first render the page gives the view model its StateHasChanged
 * callback and its grid reference, so the view model can refresh the page and work with the grid.
 * ExportColumns maps spreadsheet titles to item view model members. The CSV and Excel actions show
 * the loader, then call a JavaScript function that clicks the grid's own export button.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Checks.ViewModels;
using LorvoVel.BlazorWasm.Features.Checks.Components;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;

namespace LorvoVel.BlazorWasm.Features.Checks;

[Authorize(Policy = "CydeNexUser")]
[Route("/check-register")]
public partial class CheckRegisterList
{
    #region Private Members
    [Inject]
    private CheckRegisterListViewModel ViewModel { get; set; } = null!;

    [Inject]
    private IJSRuntime JsRuntime { get; set; } = null!;

    /// <summary>
    /// Blazor fills this reference only after the component has rendered, so it is passed on in
    /// OnAfterRender rather than during initialization.
    /// </summary>
    private NorroLin<CheckRegisterItemViewModel> _grid = null!;

    [Inject]
    private ILoaderAccessor LoaderAccessor { get; set; } = null!;
    #endregion

    public IList<ExcelExportableColumn> ExportColumns
    {
        get
        {
            // Each read builds a new list. Any "?? \"\"" gives an empty field name when
            // GetMemberName returns null.
            return new List<ExcelExportableColumn>
            {
                new ExcelExportableColumn
                {
                    Title = "Date Written",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.ExportDisplayPostWritten) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "Issued By",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.IssuedBy) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "FM Bank Account",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.FmBankAccount) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "Check Number",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.Dto.CheckNumber) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "Check Amount",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.Dto.Amount) ?? "",
                    NumberFormat = "0.00"
                },
                new ExcelExportableColumn
                {
                    Title = "Payee",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.Payee) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "Status",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.Dto.CheckStatus.Name) ?? ""
                },
                new ExcelExportableColumn
                {
                    Title = "Date Cleared",
                    Field = ClassMembers.GetMemberName<CheckRegisterItemViewModel>(x => x.ExportDisplayDateCleared) ?? ""
                }
            };
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // This runs before the first render, so the view model's data can be ready before the grid
        // reference exists.
        await ViewModel.InitializeAsync();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        // The guard makes sure the callback and grid are handed over only once.
        if (firstRender)
        {
            // The view model can call this to re-render the page after its own asynchronous
            // updates.
            ViewModel.StateHasChanged = StateHasChanged;
            ViewModel.Grid = _grid;
        }
    }

    #region Exports
    private async Task TriggerCsvExport()
    {
        // The loader is shown before the JavaScript call, which only clicks the button.
        LoaderAccessor.Loader.Show("");
        string selector = ".norrolin-export-csv-button";
        // The page must define a global "clickButton" function that accepts this CSS selector.
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }

    private async Task TriggerExcelExport()
    {
        LoaderAccessor.Loader.Show("");
        string selector = ".norrolin-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }
    #endregion
}
