// Stand-in for Telerik UI for Blazor: input components. Each binds Value/ValueChanged and tells the
// cascaded EditContext about the change (through ValueExpression) so that validation runs.
using System.Collections.Specialized;
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public abstract class TelerikInputBase<TValue> : ComponentBase
    {
        [CascadingParameter] public EditContext CascadedEditContext { get; set; }
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [Parameter] public EventCallback<object> OnChange { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public string Width { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;

        protected async Task SetValueAsync(TValue value)
        {
            await ValueTypedAsync(value);
            await OnChange.InvokeAsync(value);
        }

        // A text box's ValueChanged fires as the user types (oninput); its OnChange when the value is confirmed
        // (onchange: leaving the box or Enter).
        protected async Task ValueTypedAsync(TValue value)
        {
            if (EqualityComparer<TValue>.Default.Equals(Value, value)) return;
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (CascadedEditContext != null && ValueExpression != null)
                CascadedEditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }

        protected void OnInput(RenderTreeBuilder b, int sequence) =>
            b.AddAttribute(sequence, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => ValueTypedAsync((TValue)(object)e.Value?.ToString())));

        protected string CssClass(string baseClass)
        {
            var invalid = CascadedEditContext != null && ValueExpression != null
                && CascadedEditContext.GetValidationMessages(FieldIdentifier.Create(ValueExpression)).Any();
            return $"{baseClass}{(invalid ? " k-invalid" : "")}{(Enabled ? "" : " k-disabled")} {Class}".TrimEnd();
        }

        // Opens an <input> with the attributes every input shares.
        protected void OpenInput(RenderTreeBuilder b, string type, string css, string value, Func<string, TValue> parse)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", type);
            b.AddAttribute(2, "id", Id);
            b.AddAttribute(3, "class", CssClass(css));
            b.AddAttribute(4, "disabled", !Enabled);
            if (Width != null) b.AddAttribute(5, "style", $"width:{Width}");
            b.AddAttribute(6, "value", value);
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(parse(e.Value?.ToString()))));
        }
    }

    public class TelerikTextBox : TelerikInputBase<string>
    {
        [Parameter] public int? MaxLength { get; set; }
        [Parameter] public string Name { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            OpenInput(b, "text", "k-textbox", Value, s => s);
            OnInput(b, 9);
            b.AddAttribute(10, "name", Name);
            if (MaxLength != null) b.AddAttribute(11, "maxlength", MaxLength);
            b.CloseElement();
        }
    }

    public class TelerikTextArea : TelerikInputBase<string>
    {
        /// <summary>
        /// AutoSize is taken but not used: the text area keeps its height, while Telerik's grows
        /// with its text when AutoSize is set.
        /// </summary>
        [Parameter] public bool AutoSize { get; set; }
        [Parameter] public string Size { get; set; }
        [Parameter] public string PlaceHolder { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "textarea");
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "class", CssClass("k-textarea"));
            b.AddAttribute(3, "disabled", !Enabled);
            b.AddAttribute(4, "placeholder", PlaceHolder);
            b.AddAttribute(5, "value", Value);
            b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync(e.Value?.ToString())));
            OnInput(b, 7);
            b.CloseElement();
        }
    }

    // Mask characters 0 9 # L ? A a & C take input; all others are literals. Value holds the input
    // characters only; the box shows them laid into the mask.
    public class TelerikMaskedTextBox : TelerikInputBase<string>
    {
        [Parameter] public string Mask { get; set; }

        private static bool IsSlot(char c) => "09#L?Aa&C".Contains(c);

        private string Masked(string raw)
        {
            if (string.IsNullOrEmpty(raw) || string.IsNullOrEmpty(Mask)) return raw;
            var i = 0;
            return string.Concat(Mask.TakeWhile(_ => i < raw.Length).Select(m => IsSlot(m) ? raw[i++] : m));
        }

        /// <summary>
        /// In this stub any letter or digit fills the next slot, whatever that slot's rule, and any
        /// other character is dropped even where the slot is &amp; or C. Telerik's masked box
        /// instead refuses a character its slot does not allow.
        /// </summary>
        private string Raw(string text) => string.IsNullOrEmpty(Mask) ? text
            : new string((text ?? "").Where(char.IsLetterOrDigit).Take(Mask.Count(IsSlot)).ToArray());

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            OpenInput(b, "text", "k-maskedtextbox", Masked(Value), Raw);
            b.AddAttribute(10, "placeholder", Mask);
            b.CloseElement();
        }
    }

    public class TelerikNumericTextBox<T> : TelerikInputBase<T>
    {
        [Parameter] public T Min { get; set; }
        [Parameter] public T Max { get; set; }
        [Parameter] public T Step { get; set; }
        [Parameter] public string Format { get; set; }
        [Parameter] public int? Decimals { get; set; }
        /// <summary>
        /// In this stub Arrows, Spinners, Step and DebounceDelay have no effect: no spin buttons
        /// are drawn, and the value is sent only when the change is confirmed. Telerik's box steps
        /// by Step from its arrows and arrow keys.
        /// </summary>
        [Parameter] public bool Arrows { get; set; } = true;
        [Parameter] public bool Spinners { get; set; } = true;
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public string InputClass { get; set; }
        [Parameter] public int DebounceDelay { get; set; }

        private bool _hasMin, _hasMax;

        public override Task SetParametersAsync(ParameterView parameters)
        {
            _hasMin |= parameters.TryGetValue<T>(nameof(Min), out _);
            _hasMax |= parameters.TryGetValue<T>(nameof(Max), out _);
            return base.SetParametersAsync(parameters);
        }

        private T Parse(string text)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (!decimal.TryParse(text, NumberStyles.Any, CultureInfo.CurrentCulture, out var number))
                return string.IsNullOrWhiteSpace(text) && Nullable.GetUnderlyingType(typeof(T)) != null ? default : Value;
            if (Decimals != null) number = Math.Round(number, Decimals.Value);
            if (_hasMin && Min != null && number < Convert.ToDecimal(Min)) number = Convert.ToDecimal(Min);
            if (_hasMax && Max != null && number > Convert.ToDecimal(Max)) number = Convert.ToDecimal(Max);
            return (T)Convert.ChangeType(number, type, CultureInfo.CurrentCulture);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var text = Value is IFormattable f ? f.ToString(Format, CultureInfo.CurrentCulture) : Value?.ToString();
            OpenInput(b, "text", $"k-numerictextbox {InputClass}", text, Parse);
            b.AddAttribute(10, "inputmode", "decimal");
            b.AddAttribute(11, "placeholder", Placeholder);
            b.CloseElement();
        }
    }

    public class TelerikDatePicker<T> : TelerikInputBase<T>
    {
        [Parameter] public DateTime Min { get; set; } = new(1900, 1, 1);
        [Parameter] public DateTime Max { get; set; } = new(2099, 12, 31);
        [Parameter] public string Format { get; set; }
        [Parameter] public CalendarView BottomView { get; set; }
        [Parameter] public List<DateTime> DisabledDates { get; set; }

        private ElementReference _input;

        public async Task FocusAsync() => await _input.FocusAsync();

        private T Parse(string text) => DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
            ? DisabledDates?.Contains(d.Date) == true ? Value : (T)(object)d : Nullable.GetUnderlyingType(typeof(T)) != null ? default : Value;

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // A native date input stands in for Telerik's picker and its popup calendar, so Format
            // and BottomView are not applied here: the browser shows the date in its own way.
            OpenInput(b, "date", "k-datepicker", (Value as DateTime?)?.ToString("yyyy-MM-dd"), Parse);
            b.AddAttribute(10, "min", Min.ToString("yyyy-MM-dd"));
            b.AddAttribute(11, "max", Max.ToString("yyyy-MM-dd"));
            b.AddElementReferenceCapture(12, r => _input = r);
            b.CloseElement();
        }
    }

    public class TelerikCheckBox<TValue> : TelerikInputBase<TValue>
    {
        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "input");
            b.AddAttribute(1, "type", "checkbox");
            b.AddAttribute(2, "id", Id);
            b.AddAttribute(3, "class", CssClass("k-checkbox"));
            b.AddAttribute(4, "disabled", !Enabled);
            b.AddAttribute(5, "checked", Value is true);
            b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetValueAsync((TValue)(object)(e.Value is true))));
            b.CloseElement();
        }
    }

    // Lists Data items through TextField/ValueField (an item without such a property stands for itself).
    // Data that is an ObservableCollection redraws the list when its items change.
    public abstract class TelerikListInputBase<TItem, TValue, TBound> : TelerikInputBase<TBound>, IDisposable
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public string TextField { get; set; } = "Text";
        [Parameter] public string ValueField { get; set; } = "Value";

        private INotifyCollectionChanged _observed;

        protected override void OnParametersSet()
        {
            if (ReferenceEquals(_observed, Data)) return;
            Dispose();
            if ((_observed = Data as INotifyCollectionChanged) != null) _observed.CollectionChanged += OnCollectionChanged;
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => InvokeAsync(StateHasChanged);

        public void Dispose()
        {
            if (_observed != null) _observed.CollectionChanged -= OnCollectionChanged;
            _observed = null;
        }

        protected List<TItem> Items => Data?.ToList() ?? new List<TItem>();
        protected string TextOf(TItem item) => Convert.ToString(Field(item, TextField), CultureInfo.CurrentCulture);
        protected TValue ValueOf(TItem item) => (TValue)MemberPath.ChangeType(Field(item, ValueField), typeof(TValue));

        private static object Field(TItem item, string name) =>
            item?.GetType().GetProperty(name) != null ? MemberPath.Get(item, name) : item;
    }

    public class DropDownListItemRenderEventArgs<TItem>
    {
        public TItem Item { get; set; }
        public string Class { get; set; }
    }

    public class MultiSelectItemRenderEventArgs<TItem>
    {
        public TItem Item { get; set; }
        public string Class { get; set; }
    }

    // An option shows ItemTemplate (the chosen one ValueTemplate, as the closed list shows it) or the item's text.
    public class TelerikDropDownList<TItem, TValue> : TelerikListInputBase<TItem, TValue, TValue>
    {
        [Parameter] public string DefaultText { get; set; }
        /// <summary>
        /// In this stub Filterable, ClearButton, Popup and DropDownListSettings change nothing on
        /// the native select: no filter box or clear button is drawn, as Telerik's list does when
        /// these are set.
        /// </summary>
        [Parameter] public bool Filterable { get; set; }
        [Parameter] public bool ClearButton { get; set; }
        [Parameter] public Action<DropDownListItemRenderEventArgs<TItem>> OnItemRender { get; set; }
        // Attributes the stand-in has no parameter for (a list passes ItemRender as plain text).
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> UnmatchedAttributes { get; set; }
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        [Parameter] public RenderFragment<TItem> ValueTemplate { get; set; }
        [Parameter] public RenderFragment DropDownListSettings { get; set; }
        [Parameter] public RenderFragment Popup { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Items;
            b.OpenElement(0, "select");
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "class", CssClass("k-dropdownlist"));
            b.AddAttribute(3, "disabled", !Enabled);
            if (Width != null) b.AddAttribute(4, "style", $"width:{Width}");
            var selected = items.FindIndex(x => Equals(ValueOf(x), Value));
            b.AddAttribute(5, "value", selected.ToString(CultureInfo.InvariantCulture));
            b.AddAttribute(6, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                SetValueAsync(int.TryParse(e.Value?.ToString(), out var i) && i >= 0 && i < items.Count ? ValueOf(items[i]) : default)));
            if (DefaultText != null || selected < 0)
            {
                b.OpenElement(7, "option");
                b.AddAttribute(8, "value", "-1");
                b.AddAttribute(9, "selected", selected < 0);
                b.AddContent(10, DefaultText);
                b.CloseElement();
            }
            for (var i = 0; i < items.Count; i++)
            {
                var args = new DropDownListItemRenderEventArgs<TItem> { Item = items[i] };
                OnItemRender?.Invoke(args);
                b.OpenElement(11, "option");
                b.AddAttribute(12, "value", i.ToString(CultureInfo.InvariantCulture));
                b.AddAttribute(13, "class", args.Class);
                b.AddAttribute(14, "disabled", args.Class?.Contains("k-disabled") == true);
                b.AddAttribute(15, "selected", i == selected);
                var template = i == selected && ValueTemplate != null ? ValueTemplate : ItemTemplate;
                if (template != null) b.AddContent(16, template(items[i]));
                else b.AddContent(17, TextOf(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class TelerikMultiSelect<TItem, TValue> : TelerikListInputBase<TItem, TValue, List<TValue>>
    {
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public Action<MultiSelectItemRenderEventArgs<TItem>> OnItemRender { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var items = Items;
            b.OpenElement(0, "select");
            b.AddAttribute(1, "multiple", true);
            b.AddAttribute(2, "id", Id);
            b.AddAttribute(3, "class", CssClass("k-multiselect"));
            b.AddAttribute(4, "disabled", !Enabled);
            // Placeholder only becomes a title tooltip in this stub; Telerik's multiselect shows
            // it as hint text in its empty input.
            b.AddAttribute(5, "title", Placeholder);
            if (Width != null) b.AddAttribute(6, "style", $"width:{Width}");
            b.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                SetValueAsync(((e.Value as IEnumerable<string>) ?? Array.Empty<string>())
                    .Select(v => ValueOf(items[int.Parse(v, CultureInfo.InvariantCulture)])).ToList())));
            for (var i = 0; i < items.Count; i++)
            {
                var args = new MultiSelectItemRenderEventArgs<TItem> { Item = items[i] };
                OnItemRender?.Invoke(args);
                b.OpenElement(8, "option");
                b.AddAttribute(9, "value", i.ToString(CultureInfo.InvariantCulture));
                b.AddAttribute(10, "class", args.Class);
                b.AddAttribute(11, "disabled", args.Class?.Contains("k-disabled") == true);
                b.AddAttribute(12, "selected", Value?.Contains(ValueOf(items[i])) == true);
                b.AddContent(13, TextOf(items[i]));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class TelerikRadioGroup<TItem, TValue> : TelerikListInputBase<TItem, TValue, TValue>
    {
        [Parameter] public RadioGroupLayout Layout { get; set; }
        [Parameter] public string ItemStyle { get; set; }

        private readonly string _name = "radio-" + Guid.NewGuid().ToString("N");

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", CssClass($"k-radio-list k-list-{Layout.ToString().ToLowerInvariant()}"));
            foreach (var item in Items)
            {
                var value = ValueOf(item);
                b.OpenElement(2, "li");
                b.AddAttribute(3, "class", $"k-radio-list-item {ItemStyle}");
                b.OpenElement(4, "label");
                b.OpenElement(5, "input");
                b.AddAttribute(6, "type", "radio");
                b.AddAttribute(7, "class", "k-radio");
                b.AddAttribute(8, "name", _name);
                b.AddAttribute(9, "disabled", !Enabled);
                b.AddAttribute(10, "checked", Equals(value, Value));
                b.AddAttribute(11, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => SetValueAsync(value)));
                b.CloseElement();
                b.AddContent(12, TextOf(item));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class AutoCompleteReadEventArgs : EventArgs
    {
        public AutoCompleteReadEventArgs(DataSourceRequest request) => Request = request;
        public DataSourceRequest Request { get; }
        public System.Collections.IEnumerable Data { get; set; }
        public int Total { get; set; }
    }

    // Typing asks OnRead for suggestions (a Contains filter on ValueField); picking one sets Value.
    public class TelerikAutoComplete<TItem> : TelerikInputBase<string>
    {
        [Parameter] public EventCallback<AutoCompleteReadEventArgs> OnRead { get; set; }
        [Parameter] public string ValueField { get; set; } = "Value";
        /// <summary>
        /// Filterable and ClearButton have no effect in this stub; Telerik's autocomplete shows a
        /// clear button when ClearButton is set.
        /// </summary>
        [Parameter] public bool Filterable { get; set; }
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public bool ClearButton { get; set; }
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }

        private List<TItem> _suggestions = new();

        private async Task TypedAsync(string text)
        {
            Value = text;
            await ValueChanged.InvokeAsync(text);
            var request = new DataSourceRequest();
            request.Filters.Add(new FilterDescriptor(ValueField, FilterOperator.Contains, text));
            var args = new AutoCompleteReadEventArgs(request);
            await OnRead.InvokeAsync(args);
            _suggestions = args.Data?.Cast<TItem>().ToList() ?? new List<TItem>();
        }

        private Task PickAsync(TItem item)
        {
            _suggestions.Clear();
            return SetValueAsync(Convert.ToString(MemberPath.Get(item, ValueField), CultureInfo.CurrentCulture));
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "span");
            b.AddAttribute(1, "class", "k-autocomplete");
            b.OpenElement(2, "input");
            b.AddAttribute(3, "id", Id);
            b.AddAttribute(4, "class", CssClass("k-input"));
            b.AddAttribute(5, "disabled", !Enabled);
            b.AddAttribute(6, "value", Value);
            b.AddAttribute(10, "placeholder", Placeholder);
            b.AddAttribute(11, "autocomplete", "off");
            b.AddAttribute(12, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => TypedAsync(e.Value?.ToString())));
            b.AddAttribute(13, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => OnChange.InvokeAsync(Value)));
            b.CloseElement();
            if (_suggestions.Count > 0)
            {
                b.OpenElement(14, "ul");
                b.AddAttribute(15, "class", "k-list-ul");
                foreach (var item in _suggestions)
                {
                    b.OpenElement(16, "li");
                    b.AddAttribute(17, "class", "k-list-item");
                    // Picked on mouse-down, which keeps the focus in the box: a blur would confirm the typed text first.
                    b.AddAttribute(18, "onmousedown", EventCallback.Factory.Create(this, () => PickAsync(item)));
                    b.AddEventPreventDefaultAttribute(19, "onmousedown", true);
                    if (ItemTemplate != null) b.AddContent(20, ItemTemplate(item));
                    else b.AddContent(21, MemberPath.Get(item, ValueField)?.ToString());
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class DropDownListPopupSettings : ComponentBase
    {
        [Parameter] public string Height { get; set; }
    }

    // Shows the messages the cascaded EditContext holds for the field named by For.
    public class TelerikValidationMessage<T> : ComponentBase, IDisposable
    {
        [CascadingParameter] public EditContext EditContext { get; set; }
        [Parameter] public Expression<Func<T>> For { get; set; }
        [Parameter] public string Class { get; set; }

        private EditContext _subscribed;

        protected override void OnParametersSet()
        {
            if (_subscribed == EditContext) return;
            Dispose();
            _subscribed = EditContext;
            if (_subscribed != null) _subscribed.OnValidationStateChanged += Changed;
        }

        private void Changed(object sender, ValidationStateChangedEventArgs e) => InvokeAsync(StateHasChanged);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (EditContext == null || For == null) return;
            foreach (var message in EditContext.GetValidationMessages(FieldIdentifier.Create(For)))
            {
                b.OpenElement(0, "div");
                b.AddAttribute(1, "class", $"k-form-error k-invalid-msg {Class}");
                b.AddContent(2, message);
                b.CloseElement();
            }
        }

        public void Dispose()
        {
            if (_subscribed != null) _subscribed.OnValidationStateChanged -= Changed;
        }
    }
}
