/*
 * Provides a yes/no drop-down for a Telerik grid filter cell and edits the first simple filter
 * inside the cascaded composite descriptor. OnInitialized finds that descriptor, forces its
 * operator to DefaultFilterOperator and loads any existing value. After that, every selection
 * writes through CurrentValue straight into the descriptor's Value, and picking the "(All)"
 * default text sets it to null.
 */
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq.Expressions;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Telerik.DataSource;

namespace LorvoVel.BlazorWasm.Shared.Components.Filters
{
    public class FmBooleanDropDownListFilter : ComponentBase
    {
        [Parameter]
        public FilterOperator DefaultFilterOperator { get; set; } = FilterOperator.IsEqualTo;

        /// <summary>
        /// Backing field for the selection, where null means no choice.
        /// </summary>
        private bool? _value;

        /// <summary>
        /// Setting the property, not the field, is what pushes a selection into the descriptor.
        /// OnInitialized writes _value directly, so loading a stored value does not write it back.
        /// </summary>
        private bool? CurrentValue
        {
            get => _value;
            set
            {
                _value = value;
                FilterDescriptorValueChanged(_value);
            }
        }

        [Parameter]
        public IEnumerable<BoolAsYesNo> Data { get; set; }

        [CascadingParameter(Name = "FilterDescriptor")]
        public CompositeFilterDescriptor FilterDescriptor { get; set; }

        private FilterDescriptor _filterDescriptor;

        protected override void OnInitialized()
        {
            base.OnInitialized();

            // Only a simple FilterDescriptor in the first slot is accepted. A nested composite, an
            // empty list or a missing cascade leaves null, and initialization throws.
            _filterDescriptor = FilterDescriptor?.FilterDescriptors?.FirstOrDefault() as FilterDescriptor;

            if (_filterDescriptor is null)
            {
                throw new ArgumentNullException(nameof(FilterDescriptor));
            }

            // The operator is overwritten on every initialization, so any operator stored with the
            // descriptor is replaced by DefaultFilterOperator.
            _filterDescriptor.Operator = DefaultFilterOperator;

            // Sync the `Value` with the initial value in the filter descriptor
            // (e.g. value provided by a persisted grid state)
            _value = _filterDescriptor.Value is null ? _value : (bool?)_filterDescriptor.Value;
        }

        private void FilterDescriptorValueChanged(bool? value)
        {
            // Without a descriptor, the change stays only in _value.
            if (_filterDescriptor is not null)
            {
                _filterDescriptor.Value = value;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikDropDownList<BoolAsYesNo, bool?>>(0);
            builder.AddAttribute(1, "Data", Data);
            builder.AddAttribute(2, "Filterable", false);
            builder.AddAttribute(3, "DefaultText", "(All)");
            builder.AddAttribute(4, "TextField", "Text");
            builder.AddAttribute(5, "ValueField", "Value");
            builder.AddAttribute(6, "Value", CurrentValue);
            // Each pick goes through the CurrentValue setter, so the descriptor holds the new
            // value as soon as it is made.
            builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<bool?>(this, new Action<bool?>(value => CurrentValue = value)));
            builder.AddAttribute(8, "ValueExpression", (Expression<Func<bool?>>)(() => CurrentValue));
            builder.AddAttribute(9, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(10);
                settingsBuilder.AddAttribute(11, "Height", "auto");
                settingsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
