/*
 * A numeric filter cell that mirrors one number into the first simple descriptor of the supplied
 * composite. On init it reads back any stored value, or uses TNumber's default when there is none.
 * Every edit through CurrentValue then overwrites that descriptor's value, while the operator
 * stays as the grid set it.
 */
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters;

public partial class FmNumericFilter<TNumber>
{
    [Parameter]
    public CompositeFilterDescriptor FilterDescriptor { get; set; } = new();// default in case the filter is used before the grid inits it (looks weird, but it avoids NREs in site code)

    [Parameter]
    public int Decimals { get; set; } = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalDigits;

    [Parameter]
    public string Format { get; set; } = "N";

    [Parameter]
    public TNumber Value { get; set; }

    [Parameter]
    public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }

    [Parameter]
    public TNumber Min { get; set; }

    [Parameter]
    public TNumber Max { get; set; }

    protected override void OnInitialized() {
        base.OnInitialized();

        _filterDescriptor = FilterDescriptor.FilterDescriptors.First() as FilterDescriptor;
        if (_filterDescriptor == null) { throw new ArgumentNullException(nameof(FilterDescriptor)); }

        // This is an unboxing cast, so the stored value must be exactly TNumber: a boxed int
        // throws when TNumber is decimal.
        Value = _filterDescriptor.Value == null ? default : (TNumber)_filterDescriptor.Value;
    }

    internal TNumber CurrentValue {
        get => Value;
        set {
            Value = value;
            FilterDescriptorValueChanged(Value);
        }
    }

    private FilterDescriptor _filterDescriptor;
    private void FilterDescriptorValueChanged(TNumber value) {
        _filterDescriptor.Value = value;
    }
}
