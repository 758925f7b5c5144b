/*
 * Builds a checkbox-list grid filter with an extra drop-down that chooses whether the checked
 * values combine with And or Or. Both controls edit the same CompositeFilterDescriptor: the
 * drop-down sets its LogicalOperator, and the Telerik checkbox list fills and replaces its inner
 * descriptors. Every read of FilterDescriptor can rewrite the member of those inner descriptors to
 * FilterField, so the list can show values from Field while filtering on another member.
 */
using Blazored.FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters
{
    public class FmCheckBoxListFilter : ComponentBase
    {
        /// <summary>
        /// Used when the caller passes no LogicalOperators. And comes first, so it is the starting
        /// operator.
        /// </summary>
        private readonly List<FilterCompositionLogicalOperator> _defaultLogicalOperators = new()
        {
            FilterCompositionLogicalOperator.And,
            FilterCompositionLogicalOperator.Or
        };

        private CompositeFilterDescriptor _filterDescriptor;

        [Parameter]
        public CompositeFilterDescriptor FilterDescriptor
        {
            // This getter runs on each render and each use, so descriptors the checkbox list adds
            // later also get FilterField. For example, with FilterField set to a member X, every
            // checked value's descriptor ends up with Member X. Nested composites are skipped
            // because the as-cast gives null, and with FilterField set the descriptor must be
            // non-null before any read.
            get
            {
                if (FilterField is not null)
                {
                    foreach (var filter in _filterDescriptor.FilterDescriptors
                             .Select(x => x as FilterDescriptor)
                             .Where(x => x is not null))
                    {
                        filter.Member = FilterField;
                    }
                }
                return _filterDescriptor;
            }
            set => _filterDescriptor = value;
        }

        [Parameter]
        public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }

        [Parameter, EditorRequired]
        public IEnumerable<object> Data { get; set; }

        [Parameter, EditorRequired]
        public string Field { get; set; }

        /// <summary>
        /// The member used to override the member in the inner FilterDescriptor.
        /// </summary>
        [Parameter]
        public string FilterField { get; set; }

        [Parameter]
        public List<FilterCompositionLogicalOperator> LogicalOperators { get; set; }

        protected override void OnInitialized()
        {
            // A null LogicalOperators falls back to the defaults, while an empty list would make
            // First throw.
            LogicalOperators ??= _defaultLogicalOperators;
            // The operator is reset to the first choice on each initialization, replacing whatever
            // operator the incoming descriptor carried.
            FilterDescriptor.LogicalOperator = LogicalOperators.First();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikDropDownList<FilterCompositionLogicalOperator, FilterCompositionLogicalOperator>>(0);
            builder.AddAttribute(1, "Data", LogicalOperators);
            builder.AddAttribute(2, "ValueField", "Operator");
            builder.AddAttribute(3, "TextField", "Text");
            builder.AddAttribute(4, "Value", FilterDescriptor.LogicalOperator);
            // Picking an operator writes it straight into the shared descriptor.
            builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<FilterCompositionLogicalOperator>(this, new Action<FilterCompositionLogicalOperator>(value => FilterDescriptor.LogicalOperator = value)));
            builder.AddAttribute(6, "ValueExpression", (Expression<Func<FilterCompositionLogicalOperator>>)(() => FilterDescriptor.LogicalOperator));
            builder.AddAttribute(7, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(8);
                settingsBuilder.AddAttribute(9, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<TelerikCheckBoxListFilter>(10);
            builder.AddAttribute(11, "Data", Data);
            builder.AddAttribute(12, "Field", Field);
            // Passing the property runs the getter, so the checkbox list receives descriptors
            // already pointed at FilterField.
            builder.AddAttribute(13, "FilterDescriptor", FilterDescriptor);
            // A new descriptor from the checkbox list is stored through the setter, and the next
            // read re-applies FilterField to it.
            builder.AddAttribute(14, "FilterDescriptorChanged", new Action<CompositeFilterDescriptor>(value =>
            {
                FilterDescriptor = value;
                FilterDescriptorChanged?.Invoke(FilterDescriptor);
            }));
            builder.CloseComponent();
        }
    }
}
