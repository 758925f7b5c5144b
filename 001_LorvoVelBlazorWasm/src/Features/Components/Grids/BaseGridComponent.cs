/*
 * Holds the shared state and behaviour behind the Telerik grid wrappers: the parameters a
 * subclass's render tree hands to a TelerikGrid, the Grid reference that tree captures, and
 * helpers that act on that grid. Paging and selection round-trip through here, because the grid
 * reports changes to OnPageSizeChanged and SelectedItemsChanged, which store them for the next
 * render. Both spreadsheet formats pass through one pair of export handlers.
 */
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;
using Telerik.Blazor.Components.Grid;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.DataSource.Extensions;
using System.Text.Json;
using Telerik.DataSource;
using System.Linq.Expressions;
using Telerik.Blazor.Components.Common.Grid.State;

namespace LorvoVel.BlazorWasm.Features.Components.Grids
{
    public class BaseGridComponent<TItem> : ComponentBase
    {
        /// <summary>
        /// Null until a subclass's reference capture runs during render, so CurrentPage,
        /// RebindAsync and ClearAllFilters need at least one render to have completed.
        /// </summary>
        protected TelerikGrid<TItem>? Grid { get; set; }
        [Inject]
        private ILoaderAccessor LoaderAccessor { get; set; }
        /// <summary>
        /// Passes straight through to the captured grid, so the current page lives in the grid
        /// rather than in this class.
        /// </summary>
        public int CurrentPage
        {
            get => Grid.CurrentPage;
            set => Grid.CurrentPage = value;
        }

        [Parameter] public bool HasItems { get; set; }
        [Parameter] public bool HasActiveFilters { get; set; }
        [Parameter] public bool HasEmptyStateTemplate { get; set; }
        [Parameter] public RenderFragment EmptyGridTemplate { get; set; }
        [Parameter] public Action OnItemAdd { get; set; }
        [Parameter, EditorRequired] public RenderFragment? Columns { get; set; }
        [Parameter] public IList<ExcelExportableColumn>? ExportColumns { get; set; }
        [CascadingParameter] public ErrorHandler ErrorHandler { get; set; }
        [Parameter, EditorRequired] public Func<GridReadEventArgs, Task> OnReadItems { get; set; }
        [Parameter] public Action<IEnumerable<TItem>>? OnSelectedItemsChangedAction { get; set; }

        [Parameter] public GridEditMode EditMode { get; set; }

        [Parameter] public string Height { get; set; } = "100%";
        /// <summary>
        /// Telerik's pager offers the null entry as its show-all choice, and 10 matches the
        /// starting PageSize.
        /// </summary>
        [Parameter] public List<int?> PageSizes { get; set; } = new() { 10, 20, null };
        [Parameter] public bool Sortable { get; set; } = true;
        [Parameter] public bool Pageable { get; set; } = true;
        [Parameter] public GridFilterMode FilterMode { get; set; } = GridFilterMode.FilterMenu;
        [Parameter] public GridSelectionMode GridSelectionMode { get; set; } = GridSelectionMode.Single;
        [Parameter] public List<QueryFilter> AdditionalFilters { get; set; } = new();
        [Parameter] public string? SpreadsheetExportFileName { get; set; } = "FARM export";        
        [Parameter] public IEnumerable<TItem> SelectedItems { get; set; } = new List<TItem>();        
        /// <summary>
        /// The no-op defaults let the grid always receive a delegate even when the parent supplies
        /// none.
        /// </summary>
        [Parameter] public Action<GridRowRenderEventArgs> OnRowRenderHandler { get; set; } = _ => { };
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public Action<GridCommandEventArgs> OnUpdate { get; set; } = _ => { };

        protected List<ContextMenuItem>? ContextMenuActions { get; set; }
        /// <summary>
        /// Starts at 10 and then follows whatever the pager reports, because each render passes
        /// this value back as the grid's PageSize.
        /// </summary>
        protected int PageSize { get; set; } = 10;

        /// <summary>
        /// If the new size were not stored, the next render would push the old PageSize back into
        /// the grid and undo the user's choice.
        /// </summary>
        protected void OnPageSizeChanged(int newPageSize) => PageSize = newPageSize;

        /// <summary>
        /// Keeps SelectedItems in step so the next render hands the grid the selection it just
        /// reported, then notifies the parent only if it supplied a callback.
        /// </summary>
        protected void SelectedItemsChanged(IEnumerable<TItem> items)
        {
            SelectedItems = items;
            OnSelectedItemsChangedAction?.Invoke(items);
        }

        /// <summary>
        /// Task.Yield makes the method complete asynchronously, so an awaiting caller resumes only
        /// after other queued work on the UI thread has had a turn.
        /// </summary>
        public virtual async Task RebindAsync()
        {
            Grid.Rebind();
            await Task.Yield();
        }

        public virtual void Rebind()
        {
            // A wrapper's grid is captured when the wrapper first renders, which reads the data anyway.
            Grid?.Rebind();
        }

        /// <summary>
        /// Reads the grid's current state, empties the inner list of each composite descriptor and
        /// then the top-level list, and applies the emptied state. It then rebinds so OnReadItems
        /// runs again with no filters. For example, a state holding one composite descriptor with
        /// two conditions ends with zero descriptors at both levels.
        /// </summary>
        public virtual async void ClearAllFilters()
        {
            var state = Grid.GetState();
            foreach (var filter in state.FilterDescriptors)
            {
                if (filter is CompositeFilterDescriptor compositeFilterDescriptor)
                {
                    compositeFilterDescriptor.FilterDescriptors.Clear();
                }
            }
            state.FilterDescriptors.Clear();
            await Grid.SetStateAsync(state);

            Grid.Rebind();
        }

        /// <summary>
        /// The Excel and CSV handlers share one implementation through their common spreadsheet
        /// event-args base type.
        /// </summary>
        protected Task OnExcelBeforeExport(GridBeforeExcelExportEventArgs args) => OnBeforeSpreadsheetExport(args);
        protected Task OnExcelAfterExport(GridAfterExcelExportEventArgs args) => OnAfterSpreadsheetExport(args);
        protected Task OnCsvBeforeExport(GridBeforeCsvExportEventArgs args) => OnBeforeSpreadsheetExport(args);
        protected Task OnCsvAfterExport(GridAfterCsvExportEventArgs args) => OnAfterSpreadsheetExport(args);

        /// <summary>
        /// When ExportColumns is null, the columns built from the grid's own columns are left as
        /// they are.
        /// </summary>
        private Task OnBeforeSpreadsheetExport(GridBeforeSpreadsheetExportEventArgs args)
        {
            if (ExportColumns is not null)
            {
                // if we have specified custom columns we clear the default columns created out of the actual grid columns
                args.Columns.Clear();
                // if we have specified columns
                args.Columns = ExportColumns.ToList();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs after either format finishes exporting, and nothing in this class shows the loader
        /// that it hides.
        /// </summary>
        private Task OnAfterSpreadsheetExport(GridAfterSpreadsheetExportEventArgs args)
        {
            LoaderAccessor.Loader.Hide();
            return Task.CompletedTask;
        }
    }
}
