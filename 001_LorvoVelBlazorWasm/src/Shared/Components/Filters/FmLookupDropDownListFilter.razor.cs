/*
 * Binds a drop-down of lookup names to the first simple filter inside the grid's cascaded
 * composite descriptor. OnInitialized takes that filter, sets its operator to
 * DefaultFilterOperator (equality unless overridden) and shows any value already stored, so a
 * reopened filter keeps its choice. After that, every selection goes through the CurrentValue
 * setter and is written straight back to the filter.
 */
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters;

public partial class FmLookupDropDownListFilter
{
    private string _value;
    private string CurrentValue
    {
        get => _value;
        set
        {
            _value = value;
            FilterDescriptorValueChanged(_value);
        }
    }

    [Parameter]
    public IEnumerable<LookupDto> Data { get; set; }

    [Parameter]
    public FilterOperator DefaultFilterOperator { get; set; } = FilterOperator.IsEqualTo;

    [CascadingParameter(Name = "FilterDescriptor")]
    public CompositeFilterDescriptor FilterDescriptor { get; set; } = default!;

    private FilterDescriptor _filterDescriptor;

    protected override void OnInitialized() {
        base.OnInitialized();

        _filterDescriptor = FilterDescriptor.FilterDescriptors.First() as FilterDescriptor;
        if (_filterDescriptor == null) { throw new ArgumentNullException(nameof(FilterDescriptor)); }

        _filterDescriptor.Operator = DefaultFilterOperator;
        // The cast to string throws if the grid stored a value of another type.
        _value = _filterDescriptor.Value != null ? (string)_filterDescriptor.Value : _value;
    }

    private void FilterDescriptorValueChanged(string value) {
        if (_filterDescriptor != null) {
            _filterDescriptor.Value = value;
        }
    }
}
