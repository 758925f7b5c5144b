/*
 * A text filter cell with an operator drop-down, both bound to the first simple descriptor of the
 * supplied composite. Init reads back any stored text and falls back to StartsWith and Contains
 * when no operator list is given. It then checks that DefaultFilterOperator is in that list before
 * applying it. The drop-down writes the operator directly, and typed text goes through
 * CurrentValue.
 */
using Microsoft.AspNetCore.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters;

public partial class FmTextFieldFilter
{
    private readonly List<FilterOperator> _defaultOperators = new() {
        FilterOperator.StartsWith,
        FilterOperator.Contains
    };

    [Parameter]
    public CompositeFilterDescriptor FilterDescriptor { get; set; } = new();// default in case the filter is used before the grid inits it (looks weird, but it avoids NREs in site code)

    [Parameter]
    public string Value { get; set; }

    [Parameter]
    public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }

    [Parameter]
    public List<FilterOperator> Operators { get; set; }

    [Parameter]
    public FilterOperator DefaultFilterOperator { get; set; } = FilterOperator.Contains;

    internal string CurrentValue {
        get => Value;
        set {
            Value = value;
            FilterDescriptorValueChanged(Value);
        }
    }

    protected override void OnInitialized() {
        base.OnInitialized();

        _filterDescriptor = FilterDescriptor.FilterDescriptors.First() as FilterDescriptor;
        if (_filterDescriptor == null) { throw new ArgumentNullException(nameof(FilterDescriptor)); }

        Value = _filterDescriptor.Value as string;

        Operators ??= _defaultOperators;

        // With the default list, a DefaultFilterOperator of IsEqualTo throws here because only
        // StartsWith and Contains are allowed.
        if (!Operators.Contains(DefaultFilterOperator)) { throw new ArgumentOutOfRangeException(nameof(DefaultFilterOperator)); }

        _filterDescriptor.Operator = DefaultFilterOperator;
    }

    private FilterDescriptor _filterDescriptor;

    private void FilterDescriptorValueChanged(string value) {
        // Empty text is stored as null, so a cleared box leaves the same value as one never typed
        // in.
        if (string.IsNullOrEmpty(value)) {
            value = null;
        }

        _filterDescriptor.Value = value;
    }
}
