/*
 * Supplies the column set for a Telerik grid of taxable acreages as a hand-built render tree.
 * SetParametersAsync copies in the four required parameters and checks them. OnInitializedAsync
 * then builds the row context menu from the three callbacks, and BuildRenderTree adds one
 * GridColumn per field plus a trailing menu column. Cell templates receive each row as object and
 * cast it to TaxableAcreageGridItemViewModel. Helper factories build the filter menus, and each
 * one writes filter changes back into the grid's FilterMenuTemplateContext.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;
using LorvoVel.BlazorWasm.Shared.Components.ContextMenu;
using LorvoVel.BlazorWasm.Shared.Components.Filters;
using LorvoVel.Shared.Dtos;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.TaxableAcreages
{
    public class TaxableAcreagesGridColumns : ComponentBase
    {
        /// <summary>
        /// This callback is handed to the Edit context menu item. Its value is checked in
        /// SetParametersAsync, so leaving it unset throws instead of rendering.
        /// </summary>
        [Parameter, EditorRequired]
        public Action<object> OnItemEdit { get; set; } = null!;

        [Parameter, EditorRequired]
        public Action<object> OnItemDelete { get; set; } = null!;

        /// <summary>
        /// These lookups are the choices offered by the State column's checkbox filter, which
        /// matches them by their Name.
        /// </summary>
        [Parameter, EditorRequired]
        public ICollection<LookupDto> States { get; set; } = null!;

        [Parameter, EditorRequired]
        public Action<object> OnAddTaxBill { get; set; } = null!;

        /// <summary>
        /// The list is built once in OnInitializedAsync from the callbacks as they were at that
        /// moment. Later parameter updates do not rebuild it.
        /// </summary>
        private List<ContextMenuItem> ContextMenuActions { get; set; } = null!;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            // Parameters are copied onto the properties first so the checks below see what the
            // parent passed. An unset one keeps its null! default and triggers the matching
            // InvalidOperationException.
            parameters.SetParameterProperties(this);

            if (OnItemEdit == null)
            {
                throw new InvalidOperationException($"{nameof(TaxableAcreagesGridColumns)} requires a {nameof(OnItemEdit)} parameter.");
            }

            if (OnItemDelete == null)
            {
                throw new InvalidOperationException($"{nameof(TaxableAcreagesGridColumns)} requires a {nameof(OnItemDelete)} parameter.");
            }

            if (OnAddTaxBill == null)
            {
                throw new InvalidOperationException($"{nameof(TaxableAcreagesGridColumns)} requires a {nameof(OnAddTaxBill)} parameter.");
            }

            if (States == null)
            {
                throw new InvalidOperationException($"{nameof(TaxableAcreagesGridColumns)} requires a {nameof(States)} parameter.");
            }

            // Passing ParameterView.Empty lets the base class run its normal lifecycle without
            // assigning the properties a second time.
            return base.SetParametersAsync(ParameterView.Empty);
        }

        protected override async Task OnInitializedAsync()
        {
            // The items are listed as Edit, Add Tax Bill, Remove, and each one passes its callback
            // through unchanged.
            ContextMenuActions = new List<ContextMenuItem>
            {
                new() { Text = "Edit", Action = OnItemEdit },
                new() { Text = "Add Tax Bill", Action = OnAddTaxBill },
                new() { Text = "Remove", Action = OnItemDelete }
            };

            // Nothing is awaited here; the line only completes the async method.
            await Task.CompletedTask;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are grouped in tens per column (0, 10, 20, up to 80), so every
            // attribute keeps a fixed, distinct sequence number from one render to the next.
            builder.OpenComponent<GridColumn>(0);
            // Farm.ShortName is the member path the column binds to, while the cell shows the
            // short name above Farm.InternalId. The HeaderTemplate takes the place of a Title.
            builder.AddAttribute(1, "Field", "Farm.ShortName");
            builder.AddAttribute(2, "Width", "225px");
            builder.AddAttribute(3, "HeaderTemplate", TwoLineHeader("Farm Name", "Farm #"));
            builder.AddAttribute(4, "FilterMenuTemplate", TextFilter());
            builder.AddAttribute(5, "Template", TwoLineCell(item => item.Farm.ShortName, item => item.Farm.InternalId));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(10);
            builder.AddAttribute(11, "Field", "ParcelNumber");
            builder.AddAttribute(12, "Title", "Parcel #");
            builder.AddAttribute(13, "Width", "220px");
            builder.AddAttribute(14, "FilterMenuTemplate", TextFilter());
            // Most cells read from item.Dto, but the farm and county columns read properties on
            // the view model itself.
            builder.AddAttribute(15, "Template", SpanCell(item => item.Dto.ParcelNumber));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(20);
            builder.AddAttribute(21, "Field", "NumberOfAcres");
            builder.AddAttribute(22, "Title", "# of Acres");
            builder.AddAttribute(23, "Width", "220px");
            // The acre filter uses 3 decimals with the format #,##0.000, so 1234.5 shows as
            // 1,234.500 under a culture that uses comma grouping.
            builder.AddAttribute(24, "FilterMenuTemplate", NumericRangeFilter(3, "#,##0.000"));
            builder.AddAttribute(25, "Template", SpanCell(item => item.Dto.NumberOfAcres));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(30);
            builder.AddAttribute(31, "Field", "Section");
            builder.AddAttribute(32, "Title", "Section");
            builder.AddAttribute(33, "Width", "220px");
            // Section is filtered as a whole number: 0 decimals and no format, so the helper skips
            // the Format attribute.
            builder.AddAttribute(34, "FilterMenuTemplate", NumericRangeFilter(0));
            builder.AddAttribute(35, "Template", SpanCell(item => item.Dto.Section));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(40);
            builder.AddAttribute(41, "Field", "TownshipName");
            builder.AddAttribute(42, "Width", "220px");
            builder.AddAttribute(43, "HeaderTemplate", TwoLineHeader("Township Name", "Township #"));
            builder.AddAttribute(44, "FilterMenuTemplate", TextFilter());
            // The column binds to TownshipName, and the township number is shown on the line below
            // it.
            builder.AddAttribute(45, "Template", TwoLineCell(item => item.Dto.TownshipName, item => item.Dto.TownshipNumber));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(50);
            builder.AddAttribute(51, "Field", "Range");
            builder.AddAttribute(52, "Title", "Range");
            builder.AddAttribute(53, "Width", "220px");
            builder.AddAttribute(54, "FilterMenuTemplate", TextFilter());
            builder.AddAttribute(55, "Template", SpanCell(item => item.Dto.Range));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(60);
            builder.AddAttribute(61, "Field", "CountyParty.OrgName");
            builder.AddAttribute(62, "Title", "County");
            builder.AddAttribute(63, "Width", "220px");
            builder.AddAttribute(64, "FilterMenuTemplate", TextFilter());
            // The cell shows OrgName, or DisplayName when OrgName is null or empty. If CountyParty
            // is null, the content is null.
            builder.AddAttribute(65, "Template", SpanCell(item => string.IsNullOrEmpty(item.CountyParty?.OrgName)
                ? item.CountyParty?.DisplayName
                : item.CountyParty?.OrgName));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(70);
            // No Width is set here, so this column's width is left to the grid, unlike the
            // fixed-width columns.
            builder.AddAttribute(71, "Title", "State");
            builder.AddAttribute(72, "Field", "State.Name");
            builder.AddAttribute(73, "FilterMenuTemplate", StateFilter());
            builder.AddAttribute(74, "Template", SpanCell(item => item.Dto.State?.Name));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(80);
            // This column has no Field; its template places a ContextMenu for the row object and
            // passes it the shared ContextMenuActions list.
            builder.AddAttribute(81, "Width", "46px");
            builder.AddAttribute(82, "Template", (RenderFragment<object>)(context => menuBuilder =>
            {
                // Numbering restarts at 0 because this builder belongs to the cell fragment, not
                // to the column tree.
                menuBuilder.OpenComponent<ContextMenu>(0);
                menuBuilder.AddAttribute(1, "Item", context);
                menuBuilder.AddAttribute(2, "Actions", ContextMenuActions);
                menuBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// This helper is an instance method, unlike the others, because it reads States. The
        /// checkbox list shows each state's Name and applies it to State.Name with Or, so picking
        /// several states matches rows in any of them.
        /// </summary>
        private RenderFragment<FilterMenuTemplateContext> StateFilter() => context => builder =>
        {
            builder.OpenComponent<FmCheckBoxListFilter>(0);
            builder.AddAttribute(1, "Data", (IEnumerable<object>)States);
            builder.AddAttribute(2, "Field", "Name");
            builder.AddAttribute(3, "FilterField", "State.Name");
            builder.AddAttribute(4, "LogicalOperators", new List<FilterCompositionLogicalOperator> { FilterCompositionLogicalOperator.Or });
            builder.AddAttribute(5, "FilterDescriptor", context.FilterDescriptor);
            // The changed descriptor is copied into the grid's template context, which acts as the
            // setter half of a two-way binding.
            builder.AddAttribute(6, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// The two labels are rendered as spans separated by a br, for example "Farm Name" above
        /// "Farm #".
        /// </summary>
        private static RenderFragment TwoLineHeader(string firstLine, string secondLine) => builder =>
        {
            builder.OpenElement(0, "span");
            builder.AddContent(1, firstLine);
            builder.CloseElement();
            builder.OpenElement(2, "br");
            builder.CloseElement();
            builder.OpenElement(3, "span");
            builder.AddContent(4, secondLine);
            builder.CloseElement();
        };

        /// <summary>
        /// This is the plain text filter used by the string columns, bound to the context's
        /// FilterDescriptor in the same way as the other filters.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> TextFilter() => context => builder =>
        {
            builder.OpenComponent<FmTextFieldFilter>(0);
            builder.AddAttribute(1, "FilterDescriptor", context.FilterDescriptor);
            builder.AddAttribute(2, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// The Format attribute is added only when a format is given. Min is fixed at zero for
        /// every numeric column that uses this helper.
        /// </summary>
        private static RenderFragment<FilterMenuTemplateContext> NumericRangeFilter(int decimals, string? format = null) => context => builder =>
        {
            builder.OpenComponent<FmNumericRangeFilter>(0);
            if (format != null)
            {
                builder.AddAttribute(1, "Format", format);
            }
            builder.AddAttribute(2, "Decimals", decimals);
            builder.AddAttribute(3, "Min", decimal.Zero);
            builder.AddAttribute(4, "FilterDescriptor", context.FilterDescriptor);
            builder.AddAttribute(5, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value => context.FilterDescriptor = value));
            // The whole template context is passed to the filter component as well as the
            // descriptor.
            builder.AddAttribute(6, "Context", context);
            builder.AddAttribute(7, "ContextChanged", new Action<FilterMenuTemplateContext>(value => context = value));
            builder.CloseComponent();
        };

        /// <summary>
        /// This wraps one value from the row in a span. It assumes every row is a
        /// TaxableAcreageGridItemViewModel, because the selector receives the result of an as-cast.
        /// </summary>
        private static RenderFragment<object> SpanCell(Func<TaxableAcreageGridItemViewModel, object?> value) => context => builder =>
        {
            var item = context as TaxableAcreageGridItemViewModel;
            builder.OpenElement(0, "span");
            builder.AddContent(1, value(item!));
            builder.CloseElement();
        };

        /// <summary>
        /// This uses the same cast as SpanCell but puts each value in its own div so the two stack,
        /// for example the farm short name over its internal id.
        /// </summary>
        private static RenderFragment<object> TwoLineCell(Func<TaxableAcreageGridItemViewModel, object?> firstLine, Func<TaxableAcreageGridItemViewModel, object?> secondLine) => context => builder =>
        {
            var item = context as TaxableAcreageGridItemViewModel;
            builder.OpenElement(0, "div");
            builder.AddContent(1, firstLine(item!));
            builder.CloseElement();
            builder.OpenElement(2, "div");
            builder.AddContent(3, secondLine(item!));
            builder.CloseElement();
        };
    }
}
