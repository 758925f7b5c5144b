/*
 * Edits a from–to range for a decimal column inside a grid filter menu template. It works on
 * Context.FilterDescriptor, not on the FilterDescriptor parameter. On init the two boxes are
 * filled from the first descriptor and, if there is one, the second. Any change in either box
 * rewrites the pair as "member >= min AND member <= max": the first descriptor is reused and the
 * second is replaced or appended.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters;

public partial class FmNumericRangeFilter
{
    [Parameter]
    public CompositeFilterDescriptor FilterDescriptor { get; set; } = new();// default in case the filter is used before the grid inits it (looks weird, but it avoids NREs in site code)

    [Parameter]
    public string Format { get; set; } = "N";

    [Parameter]
    public decimal Min { get; set; } = decimal.MinValue;

    [Parameter]
    public decimal Max { get; set; } = decimal.MaxValue;

    [Parameter]
    public int Decimals { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;

    [Parameter]
    public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }

    [Parameter]
    public FilterMenuTemplateContext Context { get; set; }

    [Parameter]
    public Action<FilterMenuTemplateContext> ContextChanged { get; set; }

    public decimal? MinValue { get; set; }
    public decimal? MaxValue { get; set; }

    protected override void OnInitialized() {
        // Indexing [0] throws if the composite is empty; a non-simple descriptor casts to null,
        // and the ?. below then leaves the box empty.
        var filterDescriptor = Context.FilterDescriptor.FilterDescriptors[0] as FilterDescriptor;

        // Only boxes that are still empty are filled, so values already set are kept.
        if (MinValue == null) {
            MinValue = filterDescriptor?.Value as decimal?;
        }

        if (Context.FilterDescriptor.FilterDescriptors.Count > 1) {
            var filterDescriptor1 = Context.FilterDescriptor.FilterDescriptors[1] as FilterDescriptor;
            if (MaxValue == null) {
                MaxValue = filterDescriptor1?.Value as decimal?;
            }
        }
    }

    private void OnChange() {
        var filterDescriptor0 = Context.FilterDescriptor.FilterDescriptors[0] as FilterDescriptor;

        filterDescriptor0.Value = MinValue;
        filterDescriptor0.Operator = FilterOperator.IsGreaterThanOrEqualTo;

        // The upper bound is rebuilt on the lower bound's member each time: for example, Price
        // with 10 and 50 gives Price >= 10 and Price <= 50. A null box keeps a null value in its
        // descriptor.
        var filterDescriptor1 = new FilterDescriptor(filterDescriptor0.Member, FilterOperator.IsLessThanOrEqualTo, MaxValue) {
            MemberType = typeof(decimal)
        };

        if (Context.FilterDescriptor.FilterDescriptors.Count > 1) {
            Context.FilterDescriptor.FilterDescriptors[1] = filterDescriptor1;
        }
        else {
            Context.FilterDescriptor.FilterDescriptors.Add(filterDescriptor1);
        }

        // And makes both bounds apply at once, not just either one.
        Context.FilterDescriptor.LogicalOperator = FilterCompositionLogicalOperator.And;
    }
}
