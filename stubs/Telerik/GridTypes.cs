// Stand-in for Telerik UI for Blazor: grid event arguments, contexts, state and settings components.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components.Grid;
using Telerik.DataSource;

namespace Telerik.Blazor.Components.Grid
{
    public class GridBeforeSpreadsheetExportEventArgs : EventArgs
    {
        public List<ExcelExportableColumn> Columns { get; set; } = new();
        public bool IsCancelled { get; set; }
    }

    public class GridAfterSpreadsheetExportEventArgs : EventArgs
    {
        public MemoryStream Stream { get; set; }
    }
}

namespace Telerik.Blazor.Components
{
    public class GridReadEventArgs : EventArgs
    {
        public GridReadEventArgs() : this(new DataSourceRequest()) { }
        public GridReadEventArgs(DataSourceRequest request) => Request = request;
        public DataSourceRequest Request { get; }
        public IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    public class GridCommandEventArgs : EventArgs
    {
        public GridCommandEventArgs(object item) => Item = item;
        public object Item { get; set; }
    }

    public class GridRowClickEventArgs : EventArgs
    {
        public GridRowClickEventArgs(object item) => Item = item;
        public object Item { get; }
    }

    public class GridRowRenderEventArgs : EventArgs
    {
        public object Item { get; set; }
        public string Class { get; set; }
    }

    public class GridCellRenderEventArgs : EventArgs
    {
        public object Item { get; set; }
        public string Class { get; set; }
    }

    public class GridBeforeExcelExportEventArgs : GridBeforeSpreadsheetExportEventArgs { }
    public class GridBeforeCsvExportEventArgs : GridBeforeSpreadsheetExportEventArgs { }

    public class GridAfterExcelExportEventArgs : GridAfterSpreadsheetExportEventArgs { }
    public class GridAfterCsvExportEventArgs : GridAfterSpreadsheetExportEventArgs { }

    public class FilterMenuTemplateContext
    {
        public CompositeFilterDescriptor FilterDescriptor { get; set; }
    }

    public class FooterTemplateContext { }

    // Child components that hand their settings to the grid they sit in.
    public abstract class GridSettingBase : ComponentBase
    {
        [CascadingParameter] internal GridBase Grid { get; set; }
        protected override void OnParametersSet() => Grid?.Register(this);
    }

    public class GridPagerSettings : GridSettingBase
    {
        [Parameter] public PagerInputType InputType { get; set; }
        [Parameter] public List<int?> PageSizes { get; set; }
        [Parameter] public int ButtonCount { get; set; } = 10;
        [Parameter] public bool Adaptive { get; set; }
    }

    public abstract class GridSpreadsheetExportBase : GridSettingBase
    {
        [Parameter] public string FileName { get; set; }
        [Parameter] public bool AllPages { get; set; }
        internal abstract bool IsExcel { get; }
        internal abstract Task BeforeAsync(GridBeforeSpreadsheetExportEventArgs args);
        internal abstract Task AfterAsync(MemoryStream stream);
    }

    public class GridExcelExport : GridSpreadsheetExportBase
    {
        [Parameter] public EventCallback<GridBeforeExcelExportEventArgs> OnBeforeExport { get; set; }
        [Parameter] public EventCallback<GridAfterExcelExportEventArgs> OnAfterExport { get; set; }
        internal override bool IsExcel => true;
        internal override Task BeforeAsync(GridBeforeSpreadsheetExportEventArgs args) => OnBeforeExport.InvokeAsync((GridBeforeExcelExportEventArgs)args);
        internal override Task AfterAsync(MemoryStream stream) => OnAfterExport.InvokeAsync(new GridAfterExcelExportEventArgs { Stream = stream });
    }

    public class GridCsvExport : GridSpreadsheetExportBase
    {
        [Parameter] public EventCallback<GridBeforeCsvExportEventArgs> OnBeforeExport { get; set; }
        [Parameter] public EventCallback<GridAfterCsvExportEventArgs> OnAfterExport { get; set; }
        internal override bool IsExcel => false;
        internal override Task BeforeAsync(GridBeforeSpreadsheetExportEventArgs args) => OnBeforeExport.InvokeAsync((GridBeforeCsvExportEventArgs)args);
        internal override Task AfterAsync(MemoryStream stream) => OnAfterExport.InvokeAsync(new GridAfterCsvExportEventArgs { Stream = stream });
    }

    // A toolbar button; "ExcelExport" and "CsvExport" run the grid's export.
    public class GridCommandButton : ComponentBase
    {
        [CascadingParameter] internal GridBase Grid { get; set; }
        [Parameter] public string Command { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder b)
        {
            b.OpenElement(0, "button");
            b.AddAttribute(1, "type", "button");
            b.AddAttribute(2, "class", $"k-button k-grid-{Command?.ToLowerInvariant()} {Class}");
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create(this, () => Grid?.RunCommandAsync(Command)));
            b.AddContent(4, ChildContent);
            b.CloseElement();
        }
    }
}

namespace Telerik.Blazor.Components.Common.Grid.State
{
    /// <summary>
    /// Only filter descriptors are held in this stub; Telerik's grid state also carries sorting,
    /// grouping, paging and column state.
    /// </summary>
    public class GridState<TItem>
    {
        public ICollection<IFilterDescriptor> FilterDescriptors { get; set; }
    }
}
