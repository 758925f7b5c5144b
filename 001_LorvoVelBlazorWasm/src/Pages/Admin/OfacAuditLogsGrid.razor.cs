/*
 * Shows OFAC audit log records in a server-paged Telerik grid and opens a modal with one record's
 * details when a row is double-clicked. The render tree is built by hand: BuildRenderTree lays out
 * the grid, an export split button and the details window, and hands the grid's toolbar, export,
 * pager, column and window pieces to the private Render methods. Each page, sort or filter change
 * reaches ReadItems, which converts the grid request to a SearchRequest, rewrites the AuditDate
 * filter into UTC bounds and asks AdminService for one page of items plus a total count. Export
 * shows a loader, clicks one of the grid's toolbar export buttons through JS interop, and the
 * after-export handlers hide the loader again.
 */
using LorvoVel.BlazorWasm.Features.Components.Filters;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Admin;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Grid;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.Admin
{
    public class OfacAuditLogsGrid : ComponentBase
    {
        /// <summary>
        /// Added as a valueless attribute on elements this component renders, so stylesheet rules
        /// scoped by this attribute match them; changing it detaches those styles.
        /// </summary>
        private const string CssScope = "b-h8g0qpdn5f";

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = null!;

        [Inject]
        public ILoaderAccessor LoaderAccessor { get; set; } = null!;

        /// <summary>
        /// Filled by the component reference capture in BuildRenderTree, so it stays null until the
        /// grid has rendered once; ClearAllFilters dereferences it with no null check.
        /// </summary>
        TelerikGrid<OfacAuditLogDto>? Grid;
        /// <summary>
        /// Recomputed on every read from the grid's current filters, and decides whether the Clear
        /// Filters link is rendered.
        /// </summary>
        bool HasActiveFilters { get; set; }

        [Inject]
        public AdminService AdminService { get; set; } = default!;

        /// <summary>
        /// Fed into the grid's PageSize on every render and updated through PageSizeChanged, so a
        /// re-render keeps the size the user picked instead of resetting to 10.
        /// </summary>
        private int _pageSize = 10;
        /// <summary>
        /// Options for the pager dropdown; the Telerik pager shows a null entry as an option for
        /// all items.
        /// </summary>
        private List<int?> PageSizes { get; } =
            new List<int?> { 10, 20, null };

        private void OnPageSizeChanged(int newPageSize)
        {
            this._pageSize = newPageSize;
        }

        // Server-Call to search OFACAuditLogs
        async Task ReadItems(GridReadEventArgs args)
        {
            // The grid's paging, sorting and filter descriptors are converted first, and the
            // AuditDate filter is then rewritten in place before the request leaves the component.
            SearchRequest request = args.Request.ToSearchRequest();
            AppendDateFilters(request, nameof(OfacAuditLogDto.AuditDate));

            // A null filter list gives false through the null-conditional, so the link is hidden
            // both when Filters is null and when it is empty.
            HasActiveFilters = args.Request.Filters?.Any() == true;

            // Items fill the current page and TotalItemCount lets the pager work out the page
            // count, since the grid holds no data of its own.
            var result = await this.AdminService.SearchOfacAsync(request);
            args.Data = result.Items;
            args.Total = result.TotalItemCount;
        }

        /// <summary>
        /// Finds the first filter on dateFieldName and swaps it for a QueryFilter with the same
        /// operator and a UTC start; if the grid filter carries And filters, the first one's value
        /// becomes a UTC upper bound under "lte". For example, a range filter with operator "gte"
        /// and one And filter becomes "gte start-in-UTC" with a nested "lte end-in-UTC". Filter
        /// values must be DateTime, or the casts throw; a value of unspecified kind is treated as
        /// local by ToUniversalTime.
        /// </summary>
        private void AppendDateFilters(SearchRequest request, string dateFieldName)
        {
            if (request == null)
            {
                return;
            }

            // Only the first match is rewritten; a null Filters list yields null here and leaves
            // the request unchanged.
            var filter = request.Filters?.FirstOrDefault(f => f.Field == dateFieldName);
            if (filter != null)
            {
                var filterDate = ((DateTime)filter.Value).ToUniversalTime();
                var filterOperator = filter.Operator;
                // Only the first And filter is read, and any further ones are dropped with the
                // original filter.
                var endOfDateRangePeriod = filter.AndFilters.Count == 0 ? null : (DateTime?)((DateTime)filter.AndFilters[0].Value).ToUniversalTime();

                var searchFilter = new QueryFilter(dateFieldName, filterOperator, filterDate);
                if (endOfDateRangePeriod != null)
                {
                    // The And filter's own operator is not carried over; the upper bound is always
                    // inclusive.
                    searchFilter.AndFilters.Add(new QueryFilter(dateFieldName, "lte", endOfDateRangePeriod.Value));
                }

                // Remove and then Add moves the rewritten filter to the end of the list, so filter
                // order in the request can differ from the grid's.
                request.Filters.Remove(filter);
                request.Filters.Add(searchFilter);
            }
        }

        /// <summary>
        /// Bound to the details window's Visible parameter.
        /// </summary>
        bool _showDetailsModal;
        /// <summary>
        /// Called both on row double-click and by the window's VisibleChanged when it is closed;
        /// StateHasChanged makes the new visibility render straight away.
        /// </summary>
        void OnOfacAuditLogDetailsVisibleChanged(bool isVisible)
        {
            _showDetailsModal = isVisible;
            StateHasChanged();
        }

        /// <summary>
        /// Starts as an empty DTO so GetWindowTitle and RenderWindowContent always have a non-null
        /// item to read.
        /// </summary>
        private OfacAuditLogDto AuditLogItem { get; set; } = new OfacAuditLogDto();

        // Event handler for double-clicking a row
        private void OnRowDoubleClick(GridRowClickEventArgs args)
        {
            // If the clicked item is not an OfacAuditLogDto, an empty DTO is shown instead of
            // failing.
            this.AuditLogItem = args.Item as OfacAuditLogDto ?? new OfacAuditLogDto();
            OnOfacAuditLogDetailsVisibleChanged(true);
        }

        // Clear all filters and sorting
        private async void ClearAllFilters()
        {
            // Clear filter descriptors
            var state = Grid!.GetState();
            // Inner descriptor lists of composite filters are emptied before the outer list is
            // cleared, so no filter condition survives in the state passed back to the grid.
            foreach (var descriptor in state.FilterDescriptors)
                if (descriptor is CompositeFilterDescriptor compositeFilterDescriptor)
                    compositeFilterDescriptor.FilterDescriptors.Clear();
            state.FilterDescriptors.Clear();
            // After the state is applied, Rebind triggers ReadItems again, which sees no filters
            // and sets HasActiveFilters to false, removing the link.
            await Grid!.SetStateAsync(state);

            // Rebind the grid to refresh the data
            Grid!.Rebind();
        }

        // Helper method to generate review links
        private string GetAccountReviewUrl(int id) =>
            $"account/{id}/edit/review?callbackUrl=/ofac-audit-log";

        /// <summary>
        /// Builds a root-relative path with the account id and a callbackUrl pointing back to the
        /// audit log page.
        /// </summary>
        private string GetFarmReviewUrl(int accountId) =>
            $"/account/{accountId}/edit/farms?callbackUrl=/ofac-audit-log";

        /// <summary>
        /// Shows the loader, then has the JS function clickButton click the grid toolbar button
        /// with this class, which starts the grid's CSV export; OnCSVAfterExport hides the loader.
        /// The selector must match the Class set in RenderGridToolBar.
        /// </summary>
        private async Task ExportCsv()
        {
            LoaderAccessor.Loader.Show("");
            string cssSelector = ".ofac-audit-grid-export-csv-button";
            await JsRuntime.InvokeVoidAsync("clickButton", cssSelector);
        }

        /// <summary>
        /// Same path as ExportCsv but targets the Excel command button; OnExcelAfterExport hides
        /// the loader.
        /// </summary>
        private async Task ExportExcel()
        {
            LoaderAccessor.Loader.Show("");
            string cssSelector = ".ofac-audit-grid-export-excel-button";
            await JsRuntime.InvokeVoidAsync("clickButton", cssSelector);
        }

        /// <summary>
        /// Builds a new list on every get; field names come from property expressions on the DTO
        /// and fall back to an empty string when no name is returned. The Date column exports
        /// FormattedAuditDate rather than the AuditDate value shown in the grid.
        /// </summary>
        private IList<ExcelExportableColumn> ExportColumns
        {
            get
            {
                return new List<ExcelExportableColumn>
                {
                    new ExcelExportableColumn
                    {
                        Title = "Date",
                        Field = ClassMembers.GetMemberName<OfacAuditLogDto>(x => x.FormattedAuditDate) ?? ""
                    },
                    new ExcelExportableColumn
                    {
                        Title = "User Who Made Change",
                        Field = ClassMembers.GetMemberName<OfacAuditLogDto>(x => x.UserEmail) ?? ""
                    },
                    new ExcelExportableColumn
                    {
                        Title = "Named Party",
                        Field = ClassMembers.GetMemberName<OfacAuditLogDto>(x => x.NamedPartyShortName) ?? ""
                    },
                    new ExcelExportableColumn
                    {
                        Title = "Action",
                        Field = ClassMembers.GetMemberName<OfacAuditLogDto>(x => x.Operation) ?? ""
                    },
                    new ExcelExportableColumn
                    {
                        Title = "Pass/Fail",
                        Field = ClassMembers.GetMemberName<OfacAuditLogDto>(x => x.PassFail) ?? ""
                    }
                };
            }
        }

        /// <summary>
        /// Shared by both the Excel and CSV exports through their before-export callbacks, so both
        /// files get exactly these five columns in this order regardless of the grid's columns.
        /// </summary>
        private Task OnBeforeSpreadsheetExport(GridBeforeSpreadsheetExportEventArgs args)
        {
            // Empties the list the grid supplied before the reference is replaced with the export
            // column list.
            args.Columns.Clear();
            args.Columns = ExportColumns.ToList();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sequence numbers are literal constants unique across this method and the fragments it
        /// uses, and Blazor's diffing relies on them staying stable per source position; new frames
        /// need fresh numbers, not computed ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "ofac-audit-log-grid");
            // The scope attribute is added with no value, and is repeated on each element that
            // scoped styles need to reach.
            builder.AddAttribute(2, CssScope);

            // The link appears only after a read that saw filters, since HasActiveFilters is set
            // in ReadItems.
            if (HasActiveFilters)
            {
                builder.OpenElement(3, "div");
                builder.AddAttribute(4, "class", "clear-all-container");
                builder.AddAttribute(5, CssScope);
                builder.OpenElement(6, "a");
                builder.AddAttribute(7, "class", "general-link");
                // The empty href keeps link styling while the prevent-default flag below stops the
                // click from navigating.
                builder.AddAttribute(8, "href", "");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClearAllFilters));
                builder.AddEventPreventDefaultAttribute(10, "onclick", true);
                builder.AddAttribute(11, CssScope);
                builder.AddContent(12, "Clear Filters");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenComponent<TelerikGrid<OfacAuditLogDto>>(13);
            builder.AddAttribute(14, "Height", "100%");
            builder.AddAttribute(15, "Width", "100%");
            builder.AddAttribute(16, "FilterMode", GridFilterMode.FilterMenu);
            builder.AddAttribute(17, "FilterRowDebounceDelay", 200);
            builder.AddAttribute(18, "Sortable", true);
            builder.AddAttribute(19, "Pageable", true);
            builder.AddAttribute(20, "SelectionMode", GridSelectionMode.Single);
            builder.AddAttribute(21, "ScrollMode", GridScrollMode.Scrollable);
            builder.AddAttribute(22, "PageSize", _pageSize);
            builder.AddAttribute(23, "PageSizeChanged", EventCallback.Factory.Create<int>(this, OnPageSizeChanged));
            builder.AddAttribute(24, "Resizable", true);
            // With OnRead set, the grid fetches every page through ReadItems instead of holding a
            // data collection.
            builder.AddAttribute(25, "OnRead", EventCallback.Factory.Create<GridReadEventArgs>(this, ReadItems));
            builder.AddAttribute(26, "OnRowDoubleClick", EventCallback.Factory.Create<GridRowClickEventArgs>(this, OnRowDoubleClick));
            builder.AddAttribute(27, "GridToolBar", (RenderFragment)RenderGridToolBar);
            builder.AddAttribute(39, "GridExport", (RenderFragment)RenderGridExport);
            builder.AddAttribute(51, "GridSettings", (RenderFragment)RenderGridSettings);
            builder.AddAttribute(57, "GridColumns", (RenderFragment)RenderGridColumns);
            // Stores the grid instance so ClearAllFilters can read and reset its state.
            builder.AddComponentReferenceCapture(116, value => Grid = (TelerikGrid<OfacAuditLogDto>)value);
            builder.CloseComponent();

            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "ofac-audit-list-footer");
            builder.AddAttribute(120, CssScope);
            // The main part of the split button exports Excel; its item list offers Excel or CSV.
            builder.OpenComponent<TelerikSplitButton>(121);
            builder.AddAttribute(122, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            builder.AddAttribute(123, "Rounded", "full");
            builder.AddAttribute(124, "Class", "primary-transparent");
            builder.AddAttribute(125, "SplitButtonContent", (RenderFragment)(content => content.AddContent(126, "Export")));
            builder.AddAttribute(127, "SplitButtonItems", (RenderFragment)RenderExportItems);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            // The details window sits outside the outer div and shows or hides with
            // _showDetailsModal, which VisibleChanged writes back when the Close action is used.
            builder.OpenComponent<TelerikWindow>(140);
            builder.AddAttribute(141, "Width", "1200px");
            builder.AddAttribute(142, "Centered", true);
            builder.AddAttribute(143, "Modal", true);
            builder.AddAttribute(144, "Draggable", true);
            builder.AddAttribute(145, "Resizable", false);
            builder.AddAttribute(146, "Height", "calc(100% - 200px)");
            builder.AddAttribute(147, "Visible", _showDetailsModal);
            builder.AddAttribute(148, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnOfacAuditLogDetailsVisibleChanged));
            // The title is recomputed from AuditLogItem on each render, so it follows the last
            // double-clicked row.
            builder.AddAttribute(149, "WindowTitle", (RenderFragment)(title => title.AddContent(150, GetWindowTitle(AuditLogItem))));
            builder.AddAttribute(151, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(152);
                actions.AddAttribute(153, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(154, "WindowContent", (RenderFragment)RenderWindowContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// Adds the grid's built-in Excel and CSV export command buttons; their Class values are
        /// the selectors ExportExcel and ExportCsv pass to JS, so renaming one breaks the footer
        /// export.
        /// </summary>
        private void RenderGridToolBar(RenderTreeBuilder toolBar)
        {
            toolBar.OpenComponent<GridCommandButton>(28);
            toolBar.AddAttribute(29, "Command", "ExcelExport");
            toolBar.AddAttribute(30, "Class", "ofac-audit-grid-export-excel-button");
            toolBar.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(32, "Export to Excel")));
            toolBar.CloseComponent();

            toolBar.OpenComponent<GridCommandButton>(34);
            toolBar.AddAttribute(35, "Command", "CsvExport");
            toolBar.AddAttribute(36, "Class", "ofac-audit-grid-export-csv-button");
            toolBar.AddAttribute(37, "ChildContent", (RenderFragment)(text => text.AddContent(38, "Export to Excel")));
            toolBar.CloseComponent();
        }

        /// <summary>
        /// Both exporters include all pages and share the column setup; the file name uses the
        /// local short date in the current culture, taken when this fragment renders rather than
        /// when the export runs.
        /// </summary>
        private void RenderGridExport(RenderTreeBuilder export)
        {
            export.OpenComponent<GridExcelExport>(40);
            export.AddAttribute(41, "FileName", "ofac-audit-logs_" + DateTime.Now.ToShortDateString());
            export.AddAttribute(42, "AllPages", true);
            export.AddAttribute(43, "OnBeforeExport", EventCallback.Factory.Create<GridBeforeExcelExportEventArgs>(this, OnBeforeSpreadsheetExport));
            export.AddAttribute(44, "OnAfterExport", EventCallback.Factory.Create<GridAfterExcelExportEventArgs>(this, OnExcelAfterExport));
            export.CloseComponent();

            export.OpenComponent<GridCsvExport>(46);
            export.AddAttribute(47, "FileName", "ofac-audit-logs_" + DateTime.Now.ToShortDateString());
            export.AddAttribute(48, "AllPages", true);
            export.AddAttribute(49, "OnBeforeExport", EventCallback.Factory.Create<GridBeforeCsvExportEventArgs>(this, OnBeforeSpreadsheetExport));
            export.AddAttribute(50, "OnAfterExport", EventCallback.Factory.Create<GridAfterCsvExportEventArgs>(this, OnCSVAfterExport));
            export.CloseComponent();
        }

        /// <summary>
        /// Pager with numeric buttons (five at a time), the PageSizes options and adaptive layout.
        /// </summary>
        private void RenderGridSettings(RenderTreeBuilder settings)
        {
            settings.OpenComponent<GridPagerSettings>(52);
            settings.AddAttribute(53, "InputType", PagerInputType.Buttons);
            settings.AddAttribute(54, "PageSizes", PageSizes);
            settings.AddAttribute(55, "ButtonCount", 5);
            settings.AddAttribute(56, "Adaptive", true);
            settings.CloseComponent();
        }

        /// <summary>
        /// Declares the five grid columns; the Date column's filter menu uses the range filter
        /// whose descriptor ReadItems later rewrites by the AuditDate field name, and the other
        /// four use the text field filter.
        /// </summary>
        private void RenderGridColumns(RenderTreeBuilder columns)
        {
            columns.OpenComponent<GridColumn>(58);
            columns.AddAttribute(59, "Field", nameof(OfacAuditLogDto.AuditDate));
            columns.AddAttribute(60, "Title", "Date");
            columns.AddAttribute(61, "Width", "160px");
            columns.AddAttribute(62, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)RenderDateRangeFilter);
            columns.AddAttribute(68, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = (OfacAuditLogDto)context;
                cell.OpenElement(69, "span");
                cell.AddAttribute(70, CssScope);
                // AuditDate is converted to local time and shown as month/day/year with a 24-hour
                // clock; a value of unspecified kind is treated as UTC by ToLocalTime.
                cell.AddContent(71, item.AuditDate.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss"));
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(73);
            columns.AddAttribute(74, "Field", nameof(OfacAuditLogDto.UserEmail));
            columns.AddAttribute(75, "Title", "User Who Made Change");
            columns.AddAttribute(76, "Width", "160px");
            columns.AddAttribute(77, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)RenderTextFieldFilter);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(82);
            columns.AddAttribute(83, "Field", nameof(OfacAuditLogDto.NamedPartyShortName));
            columns.AddAttribute(84, "Title", "Named Party");
            columns.AddAttribute(85, "Width", "160px");
            columns.AddAttribute(86, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)RenderTextFieldFilter);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(91);
            columns.AddAttribute(92, "Field", nameof(OfacAuditLogDto.Operation));
            columns.AddAttribute(93, "Title", "Action");
            columns.AddAttribute(94, "Width", "160px");
            columns.AddAttribute(95, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)RenderTextFieldFilter);
            columns.AddAttribute(99, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = (OfacAuditLogDto)context;
                cell.OpenElement(100, "span");
                cell.AddAttribute(101, CssScope);
                cell.AddContent(102, item.Operation);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(104);
            columns.AddAttribute(105, "Field", nameof(OfacAuditLogDto.PassFail));
            columns.AddAttribute(106, "Title", "Pass/Fail");
            columns.AddAttribute(107, "Width", "160px");
            columns.AddAttribute(108, "FilterMenuTemplate", (RenderFragment<FilterMenuTemplateContext>)RenderTextFieldFilter);
            columns.AddAttribute(112, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = (OfacAuditLogDto)context;
                cell.OpenElement(113, "span");
                cell.AddAttribute(114, CssScope);
                cell.AddContent(115, item.PassFail);
                cell.CloseElement();
            }));
            columns.CloseComponent();
        }

        /// <summary>
        /// Wraps the date range filter in the grid's filter menu; FilterDescriptorChanged writes
        /// the edited descriptor back onto the grid's template context so the grid applies it.
        /// </summary>
        private static RenderFragment RenderDateRangeFilter(FilterMenuTemplateContext context) => filter =>
        {
            filter.OpenComponent<FmDateRangeFilter>(63);
            filter.AddAttribute(64, "FilterDescriptor", context.FilterDescriptor);
            filter.AddAttribute(65, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            filter.AddAttribute(66, "Context", context);
            filter.AddAttribute(67, "ContextChanged", new Action<FilterMenuTemplateContext>(value => context = value));
            filter.CloseComponent();
        };

        /// <summary>
        /// Text filter for the string columns, bound two-way to the context's filter descriptor the
        /// same way as the date range filter.
        /// </summary>
        private static RenderFragment RenderTextFieldFilter(FilterMenuTemplateContext context) => filter =>
        {
            filter.OpenComponent<FmTextFieldFilter>(78);
            filter.AddAttribute(79, "FilterDescriptor", context.FilterDescriptor);
            filter.AddAttribute(80, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            filter.CloseComponent();
        };

        /// <summary>
        /// Items of the export split button, each wired to the same JS-driven export methods as the
        /// main button.
        /// </summary>
        private void RenderExportItems(RenderTreeBuilder items)
        {
            items.OpenComponent<SplitButtonItem>(128);
            items.AddAttribute(129, "Icon", "file-excel");
            items.AddAttribute(130, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportExcel));
            items.AddAttribute(131, "ChildContent", (RenderFragment)(text => text.AddContent(132, "Export to Excel")));
            items.CloseComponent();

            items.OpenComponent<SplitButtonItem>(134);
            items.AddAttribute(135, "Icon", "file-csv");
            items.AddAttribute(136, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportCsv));
            items.AddAttribute(137, "ChildContent", (RenderFragment)(text => text.AddContent(138, "Export to CSV")));
            items.CloseComponent();
        }

        /// <summary>
        /// For AuditType "OFAC" the first detail's RawData is shown in an auto-sized text area,
        /// which needs Details to hold at least one entry; any other type gets a non-pageable,
        /// non-sortable grid of Details whose columns RenderDetailsColumns chooses.
        /// </summary>
        private void RenderWindowContent(RenderTreeBuilder content)
        {
            content.OpenElement(155, "div");
            content.AddAttribute(156, "class", "modal-form-content");
            content.AddAttribute(157, CssScope);

            if (AuditLogItem.AuditType == "OFAC")
            {
                content.OpenComponent<TelerikTextArea>(158);
                content.AddAttribute(159, "Value", AuditLogItem.Details[0].RawData);
                content.AddAttribute(160, "AutoSize", true);
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<TelerikGrid<LogDetailsItem>>(161);
                content.AddAttribute(162, "Data", AuditLogItem.Details);
                content.AddAttribute(163, "Pageable", false);
                content.AddAttribute(164, "Sortable", false);
                content.AddAttribute(165, "FilterMode", GridFilterMode.None);
                content.AddAttribute(166, "GridColumns", (RenderFragment)RenderDetailsColumns);
                content.CloseComponent();
            }

            content.CloseElement();
        }

        /// <summary>
        /// Declares columns only for AuditType "E"; for any other type the details grid gets no
        /// columns. An "Updated" operation shows field, old and new values, and any other operation
        /// shows field and new value under the title "Value". Every value cell goes through
        /// FormatItem.
        /// </summary>
        private void RenderDetailsColumns(RenderTreeBuilder columns)
        {
            if (AuditLogItem.AuditType != "E")
            {
                return;
            }

            if (AuditLogItem.Operation == "Updated")
            {
                columns.OpenComponent<GridColumn>(167);
                columns.AddAttribute(168, "Field", nameof(LogDetailsItem.FieldName));
                columns.AddAttribute(169, "Title", "Field Name");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(171);
                columns.AddAttribute(172, "Field", nameof(LogDetailsItem.OldValue));
                columns.AddAttribute(173, "Title", "Old Value");
                columns.AddAttribute(174, "Template", (RenderFragment<object>)(context => cell =>
                    cell.AddContent(175, FormatItem((context as LogDetailsItem)?.OldValue!))));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(177);
                columns.AddAttribute(178, "Field", nameof(LogDetailsItem.NewValue));
                columns.AddAttribute(179, "Title", "New Value");
                columns.AddAttribute(180, "Template", (RenderFragment<object>)(context => cell =>
                    cell.AddContent(181, FormatItem((context as LogDetailsItem)?.NewValue!))));
                columns.CloseComponent();
            }
            else
            {
                columns.OpenComponent<GridColumn>(182);
                columns.AddAttribute(183, "Field", nameof(LogDetailsItem.FieldName));
                columns.AddAttribute(184, "Title", "Field Name");
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(186);
                columns.AddAttribute(187, "Field", nameof(LogDetailsItem.NewValue));
                columns.AddAttribute(188, "Title", "Value");
                columns.AddAttribute(189, "Template", (RenderFragment<object>)(context => cell =>
                    cell.AddContent(190, FormatItem((context as LogDetailsItem)?.NewValue!))));
                columns.CloseComponent();
            }
        }

        /// <summary>
        /// Hides the loader shown by ExportExcel once the grid finishes the Excel export.
        /// </summary>
        private async Task OnExcelAfterExport(GridAfterExcelExportEventArgs args)
        {
            LoaderAccessor.Loader.Hide();
        }
        /// <summary>
        /// Hides the loader shown by ExportCsv once the grid finishes the CSV export.
        /// </summary>
        private async Task OnCSVAfterExport(GridAfterCsvExportEventArgs args)
        {
            LoaderAccessor.Loader.Hide();
        }

        /// <summary>
        /// Uses the entity name, or "ID" plus the id string when the name is null or empty; for
        /// example ObjectType "Account" with an empty name and id string "42" gives "Account, ID
        /// 42".
        /// </summary>
        private string GetWindowTitle(OfacAuditLogDto item)
        {
            var namedParty = string.IsNullOrEmpty(item.EntityName) ? $"ID {item.EntityIdString}" : item.EntityName;
            return $"{item.ObjectType}, {namedParty}";
        }

        /// <summary>
        /// Strings that parse as dates in the current culture are reformatted as month/day/year
        /// with a 24-hour clock; anything else, such as "Active", is returned as it is.
        /// DateTimeOffset is tried first, so a value with an offset is shown in local time, while a
        /// value without one is read as local and keeps its clock time.
        /// </summary>
        private string FormatItem(string item)
        {
            if (DateTimeOffset.TryParse(item, out DateTimeOffset dateTimeOffset))
            {
                return dateTimeOffset.ToLocalTime().ToString("MM/dd/yyyy HH:mm:ss");
            }
            else if (DateTime.TryParse(item, out DateTime dateTime))
            {
                return dateTime.ToString("MM/dd/yyyy HH:mm:ss");
            }
            return item;
        }
    }
}
