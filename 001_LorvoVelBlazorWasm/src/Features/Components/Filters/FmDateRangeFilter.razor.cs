using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Features.Components.Filters
{
    public class FmDateRangeFilter : ComponentBase
    {
        /// <summary>
        /// Added with no value to both wrapper divs, so they carry the same attribute marker.
        /// </summary>
        private const string ScopeAttribute = "b-mho9uy3aqu";

        [Parameter]
        public CompositeFilterDescriptor FilterDescriptor { get; set; } = new CompositeFilterDescriptor();
        [Parameter]
        public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }
        [Parameter]
        public FilterMenuTemplateContext Context { get; set; }
        [Parameter]
        public Action<FilterMenuTemplateContext> ContextChanged { get; set; }

        [Parameter] public string Format { get; set; } = "MM/dd/yyyy";

        /// <summary>
        /// Min and Max default to the full DateTime range and go unchanged to both pickers,
        /// limiting what either one offers.
        /// </summary>
        [Parameter] public DateTime Min { get; set; } = DateTime.MinValue;
        [Parameter] public DateTime Max { get; set; } = DateTime.MaxValue;
        [Parameter] public Action<DateTime> MaxChanged { get; set; }

        /// <summary>
        /// Each picker's ValueChanged writes its bound here, and OnChange turns these two values
        /// into filter descriptors.
        /// </summary>
        public DateTime? MinValue { get; set; }
        public DateTime? MaxValue { get; set; }
        /// <summary>
        /// Seeds the pickers from the existing filter. Entry 0 supplies the lower bound, and entry
        /// 1 supplies the upper bound if it exists. A value that is already set is kept. Entry 0
        /// must exist.
        /// </summary>
        protected override void OnInitialized()
        {
            var minFilter = Context.FilterDescriptor.FilterDescriptors[0] as FilterDescriptor;
            if (MinValue == null)
            {
                MinValue = minFilter?.Value as DateTime?;
            }

            if (Context.FilterDescriptor.FilterDescriptors.Count > 1)
            {
                var maxFilter = Context.FilterDescriptor.FilterDescriptors[1] as FilterDescriptor;
                if (MaxValue == null)
                {
                    MaxValue = maxFilter?.Value as DateTime?;
                }
            }
        }


        /// <summary>
        /// Runs after either picker changes. It rewrites entry 0 as a greater-or-equal bound, then
        /// builds a new less-or-equal bound on the same member and puts it at entry 1, replacing or
        /// appending.
        /// </summary>
        void OnChange()
        {
            var gte = Context.FilterDescriptor.FilterDescriptors[0] as FilterDescriptor;
            gte.Value = MinValue?.Date;
            gte.Operator = FilterOperator.IsGreaterThanOrEqualTo;
            // Moves the upper bound to the last tick of its day: a chosen day becomes the next
            // midnight minus one tick, so later times that day still match. A null MaxValue stays
            // null.
            DateTime? maxValue = MaxValue?.Date.AddDays(1).AddTicks(-1);
            var lte = new FilterDescriptor(gte.Member, FilterOperator.IsLessThanOrEqualTo, maxValue);
            lte.MemberType = typeof(DateTime);
            if (Context.FilterDescriptor.FilterDescriptors.Count > 1)
            {
                Context.FilterDescriptor.FilterDescriptors[1] = lte;
            }
            else
            {
                Context.FilterDescriptor.FilterDescriptors.Add(lte);
            }
            // And makes both bounds apply together, giving an inclusive range.
            Context.FilterDescriptor.LogicalOperator = FilterCompositionLogicalOperator.And;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "k-filtercell");
            builder.AddAttribute(2, ScopeAttribute);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "k-filter-wrapper");
            builder.AddAttribute(5, ScopeAttribute);

            // Each picker takes eight sequence numbers: the first uses 6 to 13, the dash uses 14,
            // and the second uses 15 to 22. Changing the count in AddDatePicker means shifting
            // these.
            AddDatePicker(builder, 6, MinValue, value => { MinValue = value; }, () => MinValue);
            builder.AddMarkupContent(14, "\n        -\n        ");
            AddDatePicker(builder, 15, MaxValue, value => { MaxValue = value; }, () => MaxValue);

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Value, ValueChanged and ValueExpression give the picker two-way binding, and OnChange
        /// rebuilds the filter. Sequence numbers run from sequence to sequence+7.
        /// </summary>
        private void AddDatePicker(RenderTreeBuilder builder, int sequence, DateTime? value,
            Action<DateTime?> valueChanged, Expression<Func<DateTime?>> valueExpression)
        {
            builder.OpenComponent<TelerikDatePicker<DateTime?>>(sequence);
            builder.AddAttribute(sequence + 1, "Min", Min);
            builder.AddAttribute(sequence + 2, "Max", Max);
            builder.AddAttribute(sequence + 3, "Format", Format);
            builder.AddAttribute(sequence + 4, "OnChange", EventCallback.Factory.Create<object>(this, OnChange));
            builder.AddAttribute(sequence + 5, "Value", value);
            builder.AddAttribute(sequence + 6, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, valueChanged));
            builder.AddAttribute(sequence + 7, "ValueExpression", valueExpression);
            builder.CloseComponent();
        }
    }
}
