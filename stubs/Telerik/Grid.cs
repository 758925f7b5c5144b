// Stand-in for Telerik UI for Blazor: TelerikGrid and its columns. Plain HTML table with a header per
// column, a row per item (from Data or OnRead), sorting, column filters, paging, selection,
// in-cell editing, templates and CSV/Excel export.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components.Common.Grid.State;
using Telerik.Blazor.Components.Grid;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;

namespace Telerik.Blazor.Components
{
    // What columns, settings and toolbar buttons see of their grid.
    public abstract class GridBase : ComponentBase
    {
        internal readonly List<GridColumnBase> Columns = new();
        internal GridPagerSettings PagerSettings;
        internal readonly List<GridSpreadsheetExportBase> Exports = new();

        internal void Register(GridSettingBase setting)
        {
            if (setting is GridPagerSettings pager) PagerSettings = pager;
            else if (setting is GridSpreadsheetExportBase export && !Exports.Contains(export)) Exports.Add(export);
        }

        internal void AddColumn(GridColumnBase column)
        {
            Columns.Add(column);
            StateHasChanged();
        }

        internal void RemoveColumn(GridColumnBase column) => Columns.Remove(column);
        internal void Refresh() => StateHasChanged();
        internal abstract Task RunCommandAsync(string command);
    }

    public abstract class GridColumnBase : ComponentBase, IDisposable
    {
        [CascadingParameter] internal GridBase Grid { get; set; }
        [Parameter] public string Title { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public Action<GridCellRenderEventArgs> OnCellRender { get; set; }

        private bool _registered, _lastVisible = true;

        protected override void OnParametersSet()
        {
            if (!_registered) { _registered = true; Grid?.AddColumn(this); }
            else if (_lastVisible != Visible) Grid?.Refresh();
            _lastVisible = Visible;
        }

        public void Dispose() => Grid?.RemoveColumn(this);
    }

    public class GridColumn : GridColumnBase
    {
        [Parameter] public string Field { get; set; }
        [Parameter] public Type FieldType { get; set; }
        [Parameter] public string DisplayFormat { get; set; }
        [Parameter] public ColumnTextAlign? TextAlign { get; set; }
        [Parameter] public bool Filterable { get; set; } = true;
        /// <summary>
        /// ShowFilterCellButtons is never read in this stub. Its filter row shows only a textbox
        /// per column, without the operator and clear buttons that Telerik shows there when this is
        /// true.
        /// </summary>
        [Parameter] public bool ShowFilterCellButtons { get; set; } = true;
        [Parameter] public bool Sortable { get; set; } = true;
        [Parameter] public bool Editable { get; set; } = true;
        [Parameter] public RenderFragment HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<object> Template { get; set; }
        [Parameter] public RenderFragment<object> EditorTemplate { get; set; }
        [Parameter] public RenderFragment<FilterMenuTemplateContext> FilterMenuTemplate { get; set; }
        [Parameter] public RenderFragment<FooterTemplateContext> FooterTemplate { get; set; }
        [Parameter] public RenderFragment Columns { get; set; }

        // A column with child Columns only groups them; the children register as the grid's columns.
        protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, Columns);
    }

    public class GridCheckboxColumn : GridColumnBase
    {
        [Parameter] public bool SelectAll { get; set; }
        [Parameter] public bool CheckBoxOnlySelection { get; set; }
    }

    public class TelerikGrid<TItem> : GridBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public EventCallback<GridReadEventArgs> OnRead { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public GridFilterMode FilterMode { get; set; }
        /// <summary>
        /// FilterRowDebounceDelay is accepted but never read here. The filter row applies its value
        /// on the input's change event, whereas Telerik filters as the user types, waiting this
        /// many milliseconds after the last keystroke.
        /// </summary>
        [Parameter] public int FilterRowDebounceDelay { get; set; }
        [Parameter] public bool Sortable { get; set; }
        [Parameter] public bool Pageable { get; set; }
        /// <summary>
        /// Resizable and ScrollMode are accepted but never read in this stub. It renders no column
        /// resize handles and no virtual scrolling body, unlike Telerik, which provides both when
        /// these are set.
        /// </summary>
        [Parameter] public bool Resizable { get; set; }
        [Parameter] public GridScrollMode ScrollMode { get; set; }
        [Parameter] public int PageSize { get; set; } = 10;
        [Parameter] public EventCallback<int> PageSizeChanged { get; set; }
        [Parameter] public GridSelectionMode SelectionMode { get; set; }
        [Parameter] public IEnumerable<TItem> SelectedItems { get; set; }
        [Parameter] public EventCallback<IEnumerable<TItem>> SelectedItemsChanged { get; set; }
        [Parameter] public GridEditMode EditMode { get; set; }
        [Parameter] public EventCallback<GridCommandEventArgs> OnUpdate { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowClick { get; set; }
        [Parameter] public EventCallback<GridRowClickEventArgs> OnRowDoubleClick { get; set; }
        [Parameter] public Action<GridRowRenderEventArgs> OnRowRender { get; set; }
        [Parameter] public RenderFragment GridColumns { get; set; }
        [Parameter] public RenderFragment GridToolBar { get; set; }
        [Parameter] public RenderFragment GridSettings { get; set; }
        [Parameter] public RenderFragment GridExport { get; set; }

        [Inject] private IJSRuntime JS { get; set; }

        private readonly List<SortDescriptor> _sorts = new();
        private readonly List<IFilterDescriptor> _activeFilters = new();
        private readonly Dictionary<GridColumn, CompositeFilterDescriptor> _columnFilters = new();
        private List<TItem> _selected = new();
        private List<TItem> _items = new();
        private int _total, _page = 1, _pageSize, _pageSizeParameter = -1;
        private bool _loaded;
        private GridColumn _filterMenuColumn;
        private (object Item, GridColumn Column) _editCell;
        private object _editModel;   // the copy of the row being edited, as the real grid edits one

        public int CurrentPage
        {
            get => _page;
            set { _page = value; Rebind(); }
        }

        /// <summary>
        /// GetState here captures only the active filters. Telerik's GetState also fills in the
        /// sorts, page, skip, selected items and column states.
        /// </summary>
        public GridState<TItem> GetState() => new() { FilterDescriptors = _activeFilters.ToList() };

        /// <summary>
        /// SetStateAsync here applies only the state's filter descriptors and always returns to
        /// page 1. Telerik also applies the state's sorts, page, skip, selection and column
        /// settings.
        /// </summary>
        public Task SetStateAsync(GridState<TItem> state) => ChangeAsync(() =>
        {
            _activeFilters.Clear();
            _activeFilters.AddRange(state.FilterDescriptors);
            foreach (var column in _columnFilters.Where(f => !_activeFilters.Contains(f.Value)).Select(f => f.Key).ToList())
                _columnFilters.Remove(column);
            _page = 1;
        });

        public void Rebind() => _ = InvokeAsync(LoadAsync);

        protected override async Task OnParametersSetAsync()
        {
            if (PageSize != _pageSizeParameter) _pageSize = _pageSizeParameter = PageSize;
            if (SelectedItems != null) _selected = SelectedItems.ToList();
            if (!_loaded) { _loaded = true; await LoadAsync(); }
        }

        private DataSourceRequest BuildRequest(bool allPages = false) => new()
        {
            Page = allPages ? 1 : _page,
            PageSize = allPages ? Math.Max(_total, 0) : Pageable ? _pageSize : 0,
            Skip = Pageable && !allPages ? (_page - 1) * _pageSize : 0,
            Filters = _activeFilters.ToList(),
            Sorts = _sorts.ToList(),
        };

        private List<TItem> ReadLocal(DataSourceRequest request)
        {
            var result = (Data ?? Enumerable.Empty<TItem>()).ToDataSourceResult(request);
            _total = result.Total;
            return result.Data.Cast<TItem>().ToList();
        }

        private async Task<List<TItem>> ReadAsync(DataSourceRequest request)
        {
            if (!OnRead.HasDelegate) return ReadLocal(request);
            var args = new GridReadEventArgs(request);
            await OnRead.InvokeAsync(args);
            _total = args.Total;
            return args.Data?.Cast<TItem>().ToList() ?? new List<TItem>();
        }

        private async Task LoadAsync()
        {
            if (OnRead.HasDelegate) _items = await ReadAsync(BuildRequest());
            StateHasChanged();
        }

        private async Task ChangeAsync(Action change)
        {
            change();
            await LoadAsync();
        }

        private IEnumerable<GridColumnBase> VisibleColumns => Columns.Where(c => c.Visible && c is not GridColumn { Columns: not null });

        private static Type FieldTypeOf(GridColumn c) => c.FieldType ?? MemberPath.GetType(typeof(TItem), c.Field) ?? typeof(string);

        private CompositeFilterDescriptor FilterFor(GridColumn column)
        {
            if (!_columnFilters.TryGetValue(column, out var composite) || composite.FilterDescriptors.Count == 0)
            {
                if (composite != null) _activeFilters.Remove(composite);
                var type = FieldTypeOf(column);
                composite = new CompositeFilterDescriptor();
                composite.FilterDescriptors.Add(new FilterDescriptor(column.Field,
                    type == typeof(string) ? FilterOperator.Contains : FilterOperator.IsEqualTo, null) { MemberType = type });
                _columnFilters[column] = composite;
            }
            return composite;
        }

        private Task ApplyFilterAsync(GridColumn column, bool apply) => ChangeAsync(() =>
        {
            var composite = FilterFor(column);
            _activeFilters.Remove(composite);
            if (apply) _activeFilters.Add(composite);
            else _columnFilters.Remove(column);
            _filterMenuColumn = null;
            _page = 1;
        });

        private Task FilterRowChangedAsync(GridColumn column, string text) => ChangeAsync(() =>
        {
            var descriptor = (FilterDescriptor)FilterFor(column).FilterDescriptors[0];
            descriptor.Value = MemberPath.ChangeType(text, descriptor.MemberType);
            _activeFilters.Remove(_columnFilters[column]);
            if (descriptor.Value != null) _activeFilters.Add(_columnFilters[column]);
            _page = 1;
        });

        private Task SortAsync(GridColumn column) => ChangeAsync(() =>
        {
            var current = _sorts.FirstOrDefault(s => s.Member == column.Field);
            _sorts.Clear();
            if (current == null) _sorts.Add(new SortDescriptor(column.Field, ListSortDirection.Ascending));
            else if (current.SortDirection == ListSortDirection.Ascending) _sorts.Add(new SortDescriptor(column.Field, ListSortDirection.Descending));
        });

        private async Task SetSelectionAsync(List<TItem> selected)
        {
            _selected = selected;
            await SelectedItemsChanged.InvokeAsync(_selected);
        }

        private Task ToggleAsync(TItem item) => SetSelectionAsync(_selected.Contains(item)
            ? _selected.Where(x => !Equals(x, item)).ToList()
            : SelectionMode == GridSelectionMode.Single ? new List<TItem> { item } : _selected.Append(item).ToList());

        private async Task RowClickAsync(TItem item, GridColumnBase column)
        {
            if (SelectionMode != GridSelectionMode.None && column is not GridCheckboxColumn && !Columns.OfType<GridCheckboxColumn>().Any(c => c.CheckBoxOnlySelection))
                await (SelectionMode == GridSelectionMode.Single ? SetSelectionAsync(new List<TItem> { item }) : ToggleAsync(item));
            if (EditMode == GridEditMode.Incell && column is GridColumn { Editable: true } c && (c.EditorTemplate != null || c.Field != null))
                await EndEditAsync(item, c);
            await OnRowClick.InvokeAsync(new GridRowClickEventArgs(item));
        }

        // Ends the row being edited (raising OnUpdate for its edited copy) and opens the next cell, if any.
        // With OnRead the rows are then read again, and the next cell opens on the same row of the new ones.
        private async Task EndEditAsync(object nextItem, GridColumn nextColumn)
        {
            var (previous, model) = (_editCell.Item, _editModel);
            if (Equals(previous, nextItem)) { _editCell = (nextItem, nextColumn); return; }
            _editCell = default;
            if (previous != null)
            {
                await OnUpdate.InvokeAsync(new GridCommandEventArgs(model));
                var index = _items.IndexOf((TItem)nextItem);
                if (OnRead.HasDelegate) { await LoadAsync(); nextItem = index < 0 ? null : _items.ElementAtOrDefault(index); }
            }
            _editCell = (nextItem, nextColumn);
            _editModel = nextItem?.GetType().GetMethod("MemberwiseClone", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(nextItem, null);
        }

        internal override async Task RunCommandAsync(string command)
        {
            var export = Exports.FirstOrDefault(e => e.IsExcel == (command == "ExcelExport"));
            if (export == null) return;
            var args = export.IsExcel ? (GridBeforeSpreadsheetExportEventArgs)new GridBeforeExcelExportEventArgs() : new GridBeforeCsvExportEventArgs();
            args.Columns = VisibleColumns.OfType<GridColumn>().Where(c => !string.IsNullOrEmpty(c.Field))
                .Select(c => new ExcelExportableColumn { Field = c.Field, Title = c.Title ?? c.Field }).ToList();
            await export.BeforeAsync(args);
            if (args.IsCancelled) return;
            var total = _total;
            var items = export.AllPages ? await ReadAsync(BuildRequest(true)) : OnRead.HasDelegate ? _items : await ReadAsync(BuildRequest());
            _total = total;
            var rows = items.Select(item => args.Columns.Select(c => MemberPath.Get(item, c.Field)).ToList()).ToList();
            var bytes = export.IsExcel ? SpreadsheetFile.Xlsx(args.Columns.Select(c => c.Title).ToList(), rows)
                : SpreadsheetFile.Csv(args.Columns.Select(c => c.Title).ToList(), rows);
            var name = (export.FileName ?? "export") + (export.IsExcel ? ".xlsx" : ".csv");
            await using (var module = await JS.InvokeAsync<IJSObjectReference>("import", "./_content/Telerik/telerik-stand-in.js"))
                await module.InvokeVoidAsync("saveFile", name, Convert.ToBase64String(bytes),
                    export.IsExcel ? "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" : "text/csv");
            await export.AfterAsync(new MemoryStream(bytes));
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var rows = OnRead.HasDelegate ? _items : ReadLocal(BuildRequest());
            var columns = VisibleColumns.ToList();
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", $"k-grid {Class}");
            b.AddAttribute(2, "style", $"{(Height != null ? $"height:{Height};" : "")}{(Width != null ? $"width:{Width};" : "")}");
            b.OpenComponent<CascadingValue<GridBase>>(3);
            b.AddAttribute(4, "Value", this);
            b.AddAttribute(5, "IsFixed", true);
            b.AddAttribute(6, "ChildContent", (RenderFragment)(c =>
            {
                if (GridToolBar != null)
                {
                    c.OpenElement(0, "div");
                    c.AddAttribute(1, "class", "k-grid-toolbar");
                    c.AddContent(2, GridToolBar);
                    c.CloseElement();
                }
                c.AddContent(3, GridSettings);
                c.AddContent(4, GridExport);
                c.AddContent(5, GridColumns);
            }));
            b.CloseComponent();

            b.OpenElement(10, "table");
            b.AddAttribute(11, "class", "k-grid-table");
            b.OpenElement(12, "thead");
            b.OpenElement(13, "tr");
            foreach (var column in columns)
            {
                b.OpenElement(14, "th");
                b.SetKey(column);
                if (column.Width != null) b.AddAttribute(15, "style", $"width:{column.Width}");
                if (column is GridColumn gc) RenderHeader(b, gc);
                else if (column is GridCheckboxColumn { SelectAll: true } && SelectionMode == GridSelectionMode.Multiple)
                {
                    var all = rows.Count > 0 && rows.All(_selected.Contains);
                    b.OpenElement(16, "input");
                    b.AddAttribute(17, "type", "checkbox");
                    b.AddAttribute(18, "class", "k-checkbox");
                    b.AddAttribute(19, "checked", all);
                    b.AddAttribute(20, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () =>
                        SetSelectionAsync(all ? _selected.Except(rows).ToList() : _selected.Union(rows).ToList())));
                    b.CloseElement();
                }
                else b.AddContent(21, column.Title);
                b.CloseElement();
            }
            b.CloseElement();
            if (FilterMode == GridFilterMode.FilterRow) RenderFilterRow(b, columns);
            b.CloseElement();

            b.OpenElement(30, "tbody");
            foreach (var item in rows)
            {
                var rowArgs = new GridRowRenderEventArgs { Item = item };
                OnRowRender?.Invoke(rowArgs);
                b.OpenElement(31, "tr");
                b.AddAttribute(32, "class", $"k-master-row {(_selected.Contains(item) ? "k-selected " : "")}{rowArgs.Class}");
                b.AddAttribute(33, "ondblclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnRowDoubleClick.InvokeAsync(new GridRowClickEventArgs(item))));
                foreach (var column in columns) RenderCell(b, item, column);
                b.CloseElement();
            }
            if (rows.Count == 0)
            {
                b.OpenElement(34, "tr");
                b.AddAttribute(35, "class", "k-grid-norecords");
                b.OpenElement(36, "td");
                b.AddAttribute(37, "colspan", columns.Count);
                b.AddContent(38, "No records available.");
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();

            if (columns.OfType<GridColumn>().Any(c => c.FooterTemplate != null))
            {
                b.OpenElement(40, "tfoot");
                b.OpenElement(41, "tr");
                foreach (var column in columns)
                {
                    b.OpenElement(42, "td");
                    b.SetKey(column);
                    if (column is GridColumn { FooterTemplate: not null } fc) b.AddContent(43, fc.FooterTemplate(new FooterTemplateContext()));
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            if (Pageable) RenderPager(b);
            b.CloseElement();
        }

        private void RenderHeader(RenderTreeBuilder b, GridColumn column)
        {
            var sortable = Sortable && column.Sortable && !string.IsNullOrEmpty(column.Field);
            var sort = _sorts.FirstOrDefault(s => s.Member == column.Field);
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-column-title" + (sortable ? " k-link" : ""));
            if (sortable) b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SortAsync(column)));
            if (column.HeaderTemplate != null) b.AddContent(3, column.HeaderTemplate);
            else b.AddContent(4, column.Title ?? column.Field);
            if (sort != null) b.AddContent(5, sort.SortDirection == ListSortDirection.Ascending ? " ▲" : " ▼");
            b.CloseElement();
            if (FilterMode != GridFilterMode.FilterMenu || !column.Filterable || string.IsNullOrEmpty(column.Field)) return;
            var composite = _columnFilters.GetValueOrDefault(column);
            b.OpenElement(6, "button");
            b.AddAttribute(7, "type", "button");
            b.AddAttribute(8, "class", "k-grid-filter" + (composite != null && _activeFilters.Contains(composite) ? " k-active" : ""));
            b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _filterMenuColumn = _filterMenuColumn == column ? null : column));
            b.AddContent(10, "⚲");
            b.CloseElement();
            if (_filterMenuColumn != column) return;
            var context = new FilterMenuTemplateContext { FilterDescriptor = FilterFor(column) };
            b.OpenElement(11, "div");
            b.AddAttribute(12, "class", "k-filter-menu");
            if (column.FilterMenuTemplate != null) b.AddContent(13, column.FilterMenuTemplate(context));
            else
            {
                // Without a FilterMenuTemplate, this stub's filter menu offers one value box with
                // a fixed operator: Contains for string fields and IsEqualTo for other types.
                // Telerik's built-in menu also lets the user choose the operator and combine two
                // conditions.
                var descriptor = (FilterDescriptor)context.FilterDescriptor.FilterDescriptors[0];
                b.OpenElement(14, "input");
                b.AddAttribute(15, "class", "k-textbox");
                b.AddAttribute(16, "value", Convert.ToString(descriptor.Value, CultureInfo.CurrentCulture));
                b.AddAttribute(17, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    descriptor.Value = MemberPath.ChangeType(e.Value?.ToString(), descriptor.MemberType)));
                b.CloseElement();
            }
            b.OpenElement(18, "div");
            b.AddAttribute(19, "class", "k-actions");
            RenderButton(b, 20, "Filter", "k-button k-primary", () => ApplyFilterAsync(column, true));
            RenderButton(b, 21, "Clear", "k-button", () => ApplyFilterAsync(column, false));
            b.CloseElement();
            b.CloseElement();
        }

        private void RenderFilterRow(RenderTreeBuilder b, List<GridColumnBase> columns)
        {
            b.OpenElement(0, "tr");
            b.AddAttribute(1, "class", "k-filter-row");
            foreach (var column in columns)
            {
                b.OpenElement(2, "td");
                b.SetKey(column);
                if (column is GridColumn { Filterable: true, Field: not null } gc)
                {
                    var value = _columnFilters.TryGetValue(gc, out var f) && f.FilterDescriptors.Count > 0 ? ((FilterDescriptor)f.FilterDescriptors[0]).Value : null;
                    b.OpenElement(3, "input");
                    b.AddAttribute(4, "class", "k-textbox");
                    b.AddAttribute(5, "value", Convert.ToString(value, CultureInfo.CurrentCulture));
                    b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => FilterRowChangedAsync(gc, e.Value?.ToString())));
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }

        private void RenderCell(RenderTreeBuilder b, TItem item, GridColumnBase column)
        {
            var cellArgs = new GridCellRenderEventArgs { Item = item };
            column.OnCellRender?.Invoke(cellArgs);
            b.OpenElement(0, "td");
            b.SetKey(column);
            if (cellArgs.Class != null) b.AddAttribute(1, "class", cellArgs.Class);
            if (column is GridColumn { TextAlign: not null } aligned) b.AddAttribute(2, "style", $"text-align:{aligned.TextAlign.ToString().ToLowerInvariant()}");
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RowClickAsync(item, column)));
            if (column is GridCheckboxColumn)
            {
                b.OpenElement(20, "input");
                b.AddAttribute(21, "type", "checkbox");
                b.AddAttribute(22, "class", "k-checkbox");
                b.AddAttribute(23, "checked", _selected.Contains(item));
                b.AddAttribute(24, "disabled", cellArgs.Class?.Contains("k-disabled") == true);
                b.AddAttribute(25, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => ToggleAsync(item)));
                b.CloseElement();
            }
            else if (column is GridColumn c)
            {
                var editing = Equals(_editCell.Item, item) && _editCell.Column == c;
                if (editing) b.AddAttribute(9, "onfocusout", EventCallback.Factory.Create<FocusEventArgs>(this, () => EndEditAsync(null, null)));
                if (editing && c.EditorTemplate != null) b.AddContent(10, c.EditorTemplate(_editModel));
                else if (editing)
                {
                    var model = _editModel;
                    b.OpenElement(11, "input");
                    b.AddAttribute(12, "class", "k-textbox");
                    b.AddAttribute(13, "value", Convert.ToString(MemberPath.Get(model, c.Field), CultureInfo.CurrentCulture));
                    b.AddAttribute(14, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => MemberPath.Set(model, c.Field, e.Value)));
                    b.CloseElement();
                }
                else if (c.Template != null) b.AddContent(15, c.Template(item));
                else
                {
                    var value = c.Field == null ? null : MemberPath.Get(item, c.Field);
                    b.AddContent(16, c.DisplayFormat != null ? string.Format(CultureInfo.CurrentCulture, c.DisplayFormat, value) : value?.ToString());
                }
            }
            b.CloseElement();
        }

        private void RenderPager(RenderTreeBuilder b)
        {
            var size = _pageSize > 0 ? _pageSize : Math.Max(_total, 1);
            var pages = Math.Max(1, (int)Math.Ceiling(_total / (double)size));
            var count = Math.Max(PagerSettings?.ButtonCount ?? 10, 1);
            var first = Math.Max(1, Math.Min(_page - count / 2, pages - count + 1));
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-pager");
            RenderButton(b, 2, "‹", "k-button k-pager-prev", () => ChangeAsync(() => _page = Math.Max(1, _page - 1)));
            for (var p = first; p <= Math.Min(pages, first + count - 1); p++)
            {
                var page = p;
                RenderButton(b, 3, p.ToString(), "k-button" + (p == _page ? " k-selected" : ""), () => ChangeAsync(() => _page = page));
            }
            RenderButton(b, 4, "›", "k-button k-pager-next", () => ChangeAsync(() => _page = Math.Min(pages, _page + 1)));
            b.OpenRegion(5);
            if (PagerSettings?.PageSizes is { Count: > 0 } sizes)
            {
                b.OpenElement(1, "select");
                b.AddAttribute(2, "class", "k-pager-sizes");
                b.AddAttribute(3, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
                {
                    var s = int.TryParse(e.Value?.ToString(), out var n) ? n : 0;
                    await ChangeAsync(() => { _pageSize = s; _page = 1; });
                    await PageSizeChanged.InvokeAsync(s);
                }));
                foreach (var s in sizes)
                {
                    b.OpenElement(4, "option");
                    b.AddAttribute(5, "value", s?.ToString() ?? "0");
                    b.AddAttribute(6, "selected", (s ?? 0) == _pageSize);
                    b.AddContent(7, s?.ToString() ?? "All");
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.OpenElement(8, "span");
            b.AddAttribute(9, "class", "k-pager-info");
            b.AddContent(10, _total == 0 ? "No items" : $"{(_page - 1) * size + 1} - {Math.Min(_page * size, _total)} of {_total} items");
            b.CloseElement();
            b.CloseRegion();
            b.CloseElement();
        }

        private void RenderButton(RenderTreeBuilder b, int seq, string text, string css, Func<Task> onClick)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", css);
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            b.AddContent(4, text);
            b.CloseElement();
            b.CloseRegion();
        }
    }
}
