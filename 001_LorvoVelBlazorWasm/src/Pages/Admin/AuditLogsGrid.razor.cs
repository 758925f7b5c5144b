/*
 * Backs a Telerik grid of audit log entries that pulls each page from AdminService when the grid
 * asks for data. On each read, the grid request becomes a search request, and its date filter is
 * rebuilt with UTC values before the search runs. Double-clicking a row loads that entry into a
 * details modal. Clearing filters empties the grid state and rebinds it, which triggers a new
 * read. CSV and Excel exports show a loader, click a page element through JS interop, and hide the
 * loader in the matching after-export handler.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Features.Components.Filters;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.Admin;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Grid;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.Admin;

public partial class AuditLogsGrid
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; }
    [Inject]
    public ILoaderAccessor LoaderAccessor { get; set; }

    TelerikGrid<AuditLogDto> Grid { get; set; }
    bool HasActiveFilters { get; set; }
    [Inject] public AdminService AdminService { get; set; }

    /// <summary>
    /// Starts at 10 to match the first PageSizes entry and follows the grid through
    /// OnPageSizeChanged.
    /// </summary>
    private int _pageSize = 10;

    private void OnPageSizeChanged(int newPageSize)
    {
        _pageSize = newPageSize;
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        var searchRequest = args.Request.ToSearchRequest();
        AppendDateFilters(searchRequest, nameof(AuditLogDto.AuditDate));
        // This flag is read from the grid's own request, not from the rewritten search request.
        HasActiveFilters = args.Request.Filters != null && args.Request.Filters.Any();

        var results = await AdminService.SearchAsync(searchRequest);
        args.Data = results.Items;
        args.Total = results.TotalItemCount;
    }

    private void AppendDateFilters(SearchRequest request, string dateFieldName)
    {
        if(request == null)
        {
            return;
        }

        // Only the first filter on the date field is rebuilt. When Filters is null, the
        // null-conditional yields null and the request is left unchanged.
        var originalDateRange = request.Filters?.FirstOrDefault(f => f.Field == dateFieldName);
        if (originalDateRange != null)
        {
            var dateCustomIndex = 0;
            // The filter value is cast straight to DateTime, and ToUniversalTime treats an
            // unspecified kind as local time. For example, local midnight at UTC-5 becomes 05:00
            // UTC.
            var startDate = ((DateTime)originalDateRange.Value).ToUniversalTime();
            // The end of the range is read only from the first AndFilters entry. Any further
            // entries are dropped when the filter is rebuilt.
            var endDate = originalDateRange.AndFilters.Count == 0 ? (DateTime?)null : ((DateTime)originalDateRange.AndFilters[dateCustomIndex].Value).ToUniversalTime();
            var updatedFilter = new QueryFilter(dateFieldName, originalDateRange.Operator, startDate);

            if (endDate != null)
            {
                // The rebuilt end bound always uses "lte", whatever operator the original entry
                // had.
                updatedFilter.AndFilters.Add(new QueryFilter(dateFieldName, "lte", endDate.Value));
            }

            // Removing and then adding moves the rebuilt date filter to the end of the list.
            request.Filters.Remove(originalDateRange);
            request.Filters.Add(updatedFilter);
        }
    }

    AuditLogDto AuditLogItem { get; set; } = new AuditLogDto();
    private bool _showDetailsModal;

    private void OnAuditLogDetailsVisibleChanged(bool isVisible)
    {
        _showDetailsModal = isVisible;
        StateHasChanged();
    }

    private void OnRowDoubleClick(GridRowClickEventArgs args)
    {
        // Falls back to an empty DTO when the clicked item is not an AuditLogDto, so the modal
        // never binds to null.
        AuditLogItem = args.Item as AuditLogDto ?? new AuditLogDto();
        OnAuditLogDetailsVisibleChanged(true);
    }

    private async void ClearAllFilters()
    {
        // Children of composite filters are cleared before the top-level list. The state is then
        // applied, and Rebind makes ReadItems run with no filters.
        var state = Grid.GetState();
        foreach (var statefilterDescriptor in state.FilterDescriptors)
        {
            (statefilterDescriptor as CompositeFilterDescriptor)
                ?.FilterDescriptors
                .Clear();
        }
        state.FilterDescriptors.Clear();
        await Grid.SetStateAsync(state);

        Grid.Rebind();
    }

    /// <summary>
    /// The null entry is the grid's option to show all rows.
    /// </summary>
    private List<int?> PageSizes { get; } = new List<int?>() { 10, 20, null };


    private string GetAccountReviewUrl(int id)
    {
        // Both review links pass a callbackUrl that points back to the audit log page.
        return $"account/{id}/edit/review?callbackUrl=/audit-log";
    }

    private string GetFarmReviewUrl(int accountId)
    {
        return $"/account/{accountId}/edit/farms?callbackUrl=/audit-log";
    }


    private async Task ExportCsv()
    {
        // The loader stays visible until OnCSVAfterExport hides it.
        LoaderAccessor.Loader.Show("");
        var selector = ".audit-grid-export-csv-button";
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }

    private async Task ExportExcel()
    {
        LoaderAccessor.Loader.Show("");
        var selector = ".audit-grid-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", selector);
    }

    private IList<ExcelExportableColumn> ExportColumns
    {
        get
        {
            // Column fields come from member expressions. If a name cannot be resolved, the field
            // falls back to an empty string.
            var result = new List<ExcelExportableColumn>()
            {
                new ExcelExportableColumn()
                {
                    Title = "Date",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.FormattedAuditDate) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "User",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.UserEmail) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Account Name",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.Account.ShortName) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Account Number",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.Account.InternalId) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Farm Name",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.Farm.ShortName) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Farm Number",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.Farm.InternalId) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Action",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.Operation) ?? ""
                },
                new ExcelExportableColumn()
                {
                    Title = "Functionality",
                    Field = ClassMembers.GetMemberName<AuditLogDto>(x => x.ObjectType) ?? ""
                },
            };
            return result;
        }
    }
    private Task OnBeforeSpreadsheetExport(GridBeforeSpreadsheetExportEventArgs args)
    {
        args.Columns.Clear();
        // Replaces the grid's columns with a fresh list built by the ExportColumns getter, so the
        // export keeps only these eight columns in this order.
        args.Columns = ExportColumns.ToList();
        return Task.CompletedTask;
    }

    async Task OnExcelAfterExport(Telerik.Blazor.Components.GridAfterExcelExportEventArgs args)
    {
        LoaderAccessor.Loader.Hide();
    }

    async Task OnCSVAfterExport(Telerik.Blazor.Components.GridAfterCsvExportEventArgs args)
    {
        LoaderAccessor.Loader.Hide();
    }

    private string GetWindowTitle(AuditLogDto item)
    {
        // For example, ObjectType "Farm" with an empty EntityName and EntityIdString "42" gives
        // "Farm, ID 42".
        var name = string.IsNullOrEmpty(item.EntityName) ? "ID " + item.EntityIdString : item.EntityName;
        return item.ObjectType + ", " + name;
    }

    private string FormatItem(string item)
    {
        // An offset-aware parse is tried first so those values are shown in local time. Text that
        // parses as no date is returned unchanged.
        if(DateTimeOffset.TryParse(item, out var dateOffset))
        {
            return dateOffset.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss");
        }
        if (DateTime.TryParse(item, out var date))
        {
            return date.ToString("MM/dd/yyyy HH:mm:ss");
        }
        return item;
    }
}
