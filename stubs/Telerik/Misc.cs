// Stand-in for Telerik UI for Blazor: buttons, loader, tooltip, menus, panel bar, notification,
// wizard and the check-box list filter, as plain HTML.
using System.Collections;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class TelerikButton : ComponentBase
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public string Rounded { get; set; }
        [Parameter] public string ThemeColor { get; set; }
        [Parameter] public string Size { get; set; }
        [Parameter] public string FillMode { get; set; }
        [Parameter] public string Icon { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public bool Hidden { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Hidden) return;
            b.OpenElement(0, "button");
            b.AddMultipleAttributes(1, AdditionalAttributes);
            b.AddAttribute(2, "type", "button");
            b.AddAttribute(3, "class", $"k-button k-button-{FillMode ?? "solid"}-{ThemeColor ?? "base"} k-rounded-{Rounded ?? "md"}"
                + $"{(Size != null ? " k-button-" + Size : "")} {Class} {AdditionalAttributes?.GetValueOrDefault("class")}".TrimEnd());
            b.AddAttribute(4, "disabled", !Enabled);
            if (OnClick.HasDelegate) b.AddAttribute(5, "onclick", OnClick);
            if (Icon != null) b.AddMarkupContent(6, $"<span class=\"k-icon k-i-{Icon}\"></span>");
            b.AddContent(7, ChildContent);
            b.CloseElement();
        }
    }

    // The main button runs OnClick; the arrow opens the list of SplitButtonItems.
    public class TelerikSplitButton : ComponentBase
    {
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public string Rounded { get; set; }
        [Parameter] public string ThemeColor { get; set; }
        [Parameter] public RenderFragment SplitButtonContent { get; set; }
        [Parameter] public RenderFragment SplitButtonItems { get; set; }
        [Parameter] public RenderFragment SplitButtonSettings { get; set; }

        /// <summary>
        /// In this stub the list is closed only by the arrow or by picking an item; Telerik's split
        /// button also closes its popup on a click outside it.
        /// </summary>
        private bool _open;

        internal void Close()
        {
            _open = false;
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var css = $"k-button k-button-solid-{ThemeColor ?? "base"} k-rounded-{Rounded ?? "md"}";
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", $"k-split-button {Class}");
            b.OpenElement(2, "button");
            b.AddAttribute(3, "type", "button");
            b.AddAttribute(4, "class", css);
            b.AddAttribute(5, "onclick", OnClick);
            b.AddContent(6, SplitButtonContent);
            b.CloseElement();
            b.OpenElement(7, "button");
            b.AddAttribute(8, "type", "button");
            b.AddAttribute(9, "class", css + " k-split-button-arrow");
            b.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = !_open));
            b.AddContent(11, "▾");
            b.CloseElement();
            if (_open)
            {
                b.OpenElement(12, "ul");
                b.AddAttribute(13, "class", "k-menu-group k-popup");
                b.OpenComponent<CascadingValue<TelerikSplitButton>>(14);
                b.AddAttribute(15, "Value", this);
                b.AddAttribute(16, "IsFixed", true);
                b.AddAttribute(17, "ChildContent", SplitButtonItems);
                b.CloseComponent();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class SplitButtonItem : ComponentBase
    {
        [CascadingParameter] public TelerikSplitButton SplitButton { get; set; }
        [Parameter] public string Icon { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        private async Task ClickAsync(MouseEventArgs e)
        {
            SplitButton?.Close();
            await OnClick.InvokeAsync(e);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "li");
            b.AddAttribute(1, "class", "k-item k-menu-item");
            b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ClickAsync));
            if (Icon != null) b.AddMarkupContent(3, $"<span class=\"k-icon k-i-{Icon}\"></span>");
            b.AddContent(4, ChildContent);
            b.CloseElement();
        }
    }

    public class SplitButtonPopupSettings : ComponentBase
    {
        [Parameter] public string Height { get; set; }
    }

    public enum LoaderType { Pulsing, InfiniteSpinner, ConvergingSpinner }

    public class TelerikLoader : ComponentBase
    {
        [Parameter] public bool Visible { get; set; } = true;
        [Parameter] public string Size { get; set; }
        [Parameter] public LoaderType Type { get; set; }
        [Parameter] public string ThemeColor { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (!Visible) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", $"k-loader k-loader-{Size ?? "md"} k-loader-{ThemeColor ?? "primary"} k-loader-{Type.ToString().ToLowerInvariant()}");
            b.AddAttribute(2, "role", "status");
            // Plain text stands in for Telerik's animated indicator, so in this stub Type changes
            // only the CSS class name.
            b.AddContent(3, "Loading…");
            b.CloseElement();
        }
    }

    public class TooltipTemplateContext
    {
        public Dictionary<string, string> DataAttributes { get; set; } = new();
    }

    // Tooltips need pointer tracking on other elements; the stand-in renders nothing.
    public class TelerikTooltip : ComponentBase
    {
        [Parameter] public string TargetSelector { get; set; }
        [Parameter] public TooltipPosition Position { get; set; }
        [Parameter] public TooltipShowEvent ShowOn { get; set; }
        [Parameter] public RenderFragment<TooltipTemplateContext> Template { get; set; }
    }

    // Items come from Data; children are read from an "Items" property, texts from "Text", links from "Url".
    public class TelerikMenu<TItem> : ComponentBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public EventCallback<TItem> OnClick { get; set; }
        [Parameter] public RenderFragment<TItem> ItemTemplate { get; set; }
        [Parameter] public string Class { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b) => RenderItems(b, Data, $"k-menu {Class}");

        private void RenderItems(RenderTreeBuilder b, IEnumerable<TItem> items, string css)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", css);
            foreach (var item in items ?? Enumerable.Empty<TItem>())
            {
                b.OpenElement(2, "li");
                b.AddAttribute(3, "class", "k-item k-menu-item");
                b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnClick.InvokeAsync(item)));
                b.AddEventStopPropagationAttribute(5, "onclick", true);
                if (ItemTemplate != null) b.AddContent(6, ItemTemplate(item));
                else b.AddContent(7, MemberPath.Get(item, "Text")?.ToString());
                // In this stub every level is rendered nested and always open, unlike Telerik's
                // menu, which opens child groups as popups. No link is made from an item's Url
                // either, though Telerik's menu navigates to it.
                if (MemberPath.Get(item, "Items") is IEnumerable<TItem> children && children.Any())
                    RenderItems(b, children, "k-menu-group");
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class TelerikContextMenu<TItem> : ComponentBase
    {
        [Parameter] public IEnumerable<TItem> Data { get; set; }
        [Parameter] public EventCallback<TItem> OnClick { get; set; }
        [Parameter] public string DisabledField { get; set; } = "Disabled";
        [Parameter] public string Class { get; set; }

        private (double X, double Y)? _position;

        public Task ShowAsync(double x, double y)
        {
            _position = (x, y);
            StateHasChanged();
            return Task.CompletedTask;
        }

        private async Task PickAsync(TItem item)
        {
            _position = null;
            await OnClick.InvokeAsync(item);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (_position is not { } p) return;
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-overlay k-context-menu-overlay");
            b.AddAttribute(2, "style", "background:transparent");
            b.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _position = null));
            b.CloseElement();
            b.OpenElement(4, "ul");
            b.AddAttribute(5, "class", $"k-context-menu k-menu-group {Class}");
            // At the click; moved back by as much as it would run past the window's right or bottom edge.
            b.AddAttribute(6, "style", FormattableString.Invariant(
                $"position:fixed;left:{p.X}px;top:{p.Y}px;z-index:10000;translate:min(0px,calc(100vw - {p.X}px - 100%)) min(0px,calc(100vh - {p.Y}px - 100%))"));
            foreach (var item in Data ?? Enumerable.Empty<TItem>())
            {
                var disabled = MemberPath.Get(item, DisabledField) is true;
                b.OpenElement(7, "li");
                b.AddAttribute(8, "class", "k-item k-menu-item" + (disabled ? " k-disabled" : ""));
                if (!disabled) b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickAsync(item)));
                b.AddContent(10, MemberPath.Get(item, "Text")?.ToString());
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    // Each Data item is a header (click toggles it) with content shown while it is expanded.
    public class TelerikPanelBar : ComponentBase
    {
        [Parameter] public IEnumerable<object> Data { get; set; }
        /// <summary>
        /// In this stub toggles change only the private expanded list, and no ExpandedItemsChanged
        /// callback exists to report them, unlike Telerik's panel bar, which raises that callback
        /// on each toggle.
        /// </summary>
        [Parameter] public IEnumerable<object> ExpandedItems { get; set; }
        [Parameter] public RenderFragment PanelBarBindings { get; set; }

        internal PanelBarBinding Binding { get; set; }
        private List<object> _expanded = new();
        private IEnumerable<object> _expandedParameter;

        protected override void OnParametersSet()
        {
            if (ExpandedItems != _expandedParameter) _expanded = (_expandedParameter = ExpandedItems)?.ToList() ?? new List<object>();
        }

        internal void Refresh() => StateHasChanged();

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenComponent<CascadingValue<TelerikPanelBar>>(0);
            b.AddAttribute(1, "Value", this);
            b.AddAttribute(2, "IsFixed", true);
            b.AddAttribute(3, "ChildContent", PanelBarBindings);
            b.CloseComponent();
            b.OpenElement(4, "ul");
            b.AddAttribute(5, "class", "k-panelbar");
            foreach (var item in Data ?? Enumerable.Empty<object>())
            {
                var expanded = _expanded.Contains(item);
                b.OpenElement(6, "li");
                b.AddAttribute(7, "class", "k-panelbar-item" + (expanded ? " k-expanded" : ""));
                b.OpenElement(8, "span");
                b.AddAttribute(9, "class", "k-link k-panelbar-header");
                b.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    if (!_expanded.Remove(item)) _expanded.Add(item);
                }));
                if (Binding?.HeaderTemplate != null) b.AddContent(11, Binding.HeaderTemplate(item));
                else b.AddContent(12, MemberPath.Get(item, "Text")?.ToString());
                b.CloseElement();
                if (expanded && Binding?.ContentTemplate != null)
                {
                    b.OpenElement(13, "div");
                    b.AddAttribute(14, "class", "k-panelbar-content");
                    b.AddContent(15, Binding.ContentTemplate(item));
                    b.CloseElement();
                }
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class PanelBarBinding : ComponentBase
    {
        [CascadingParameter] public TelerikPanelBar PanelBar { get; set; }
        [Parameter] public RenderFragment<object> HeaderTemplate { get; set; }
        [Parameter] public RenderFragment<object> ContentTemplate { get; set; }

        protected override void OnParametersSet()
        {
            var first = PanelBar is { Binding: null };
            if (PanelBar != null) PanelBar.Binding = this;
            if (first) PanelBar.Refresh();
        }
    }

    public class NotificationModel
    {
        public string Text { get; set; }
        public string ThemeColor { get; set; }
        public int CloseAfter { get; set; } = 5000;
    }

    public class TelerikNotification : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public NotificationHorizontalPosition HorizontalPosition { get; set; }
        [Parameter] public NotificationVerticalPosition VerticalPosition { get; set; }
        /// <summary>
        /// AnimationDuration is taken but not used: notifications appear and vanish at once in this
        /// stub, where Telerik animates them over that many milliseconds.
        /// </summary>
        [Parameter] public int AnimationDuration { get; set; } = 300;

        private readonly List<NotificationModel> _shown = new();

        public void Show(NotificationModel model)
        {
            _shown.Add(model);
            InvokeAsync(StateHasChanged);
            if (model.CloseAfter > 0)
                _ = Task.Delay(model.CloseAfter).ContinueWith(_ => InvokeAsync(() => Hide(model)));
        }

        private void Hide(NotificationModel model)
        {
            _shown.Remove(model);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", $"k-notification-group {Class}");
            b.AddAttribute(2, "data-position", $"{VerticalPosition} {HorizontalPosition}".ToLowerInvariant());
            foreach (var model in _shown)
            {
                b.OpenElement(3, "div");
                b.AddAttribute(4, "class", $"k-notification k-notification-{model.ThemeColor}");
                b.AddAttribute(5, "role", "alert");
                b.OpenElement(6, "span");
                b.AddAttribute(7, "class", "k-notification-content");
                b.AddContent(8, model.Text);
                b.CloseElement();
                b.OpenElement(9, "button");
                b.AddAttribute(10, "type", "button");
                b.AddAttribute(11, "class", "k-notification-actions");
                b.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Hide(model)));
                b.AddContent(13, "×");
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class WizardStepChangeEventArgs : EventArgs
    {
        public int TargetIndex { get; set; }
        public bool IsCancelled { get; set; }
    }

    public class WizardStepperSettings : ComponentBase
    {
        /// <summary>
        /// Linear is not applied: the stepper lets any enabled step be picked in this stub, while
        /// Telerik's linear wizard does not let the user skip ahead.
        /// </summary>
        [Parameter] public bool Linear { get; set; }
    }

    // Shows a stepper of the registered WizardSteps and the content of step Value. Moving away from a
    // step raises that step's OnChange, which may cancel the move.
    public class TelerikWizard : ComponentBase
    {
        [Parameter] public int Value { get; set; }
        [Parameter] public EventCallback<int> ValueChanged { get; set; }
        [Parameter] public bool ShowPager { get; set; } = true;
        [Parameter] public RenderFragment WizardSettings { get; set; }
        [Parameter] public RenderFragment WizardSteps { get; set; }
        /// <summary>
        /// Buttons come only from WizardButtons in this stub; without that template no Previous,
        /// Next or Done buttons appear, although Telerik's wizard shows them by default.
        /// </summary>
        [Parameter] public RenderFragment<int> WizardButtons { get; set; }

        internal readonly List<WizardStep> Steps = new();

        internal void AddStep(WizardStep step)
        {
            Steps.Add(step);
            StateHasChanged();
        }

        internal void Refresh() => StateHasChanged();

        private async Task GoToAsync(int index)
        {
            if (index == Value || index < 0 || index >= Steps.Count || Steps[index].Disabled) return;
            var args = new WizardStepChangeEventArgs { TargetIndex = index };
            if (Value >= 0 && Value < Steps.Count) await Steps[Value].OnChange.InvokeAsync(args);
            if (args.IsCancelled) return;
            Value = index;
            await ValueChanged.InvokeAsync(index);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "k-wizard");
            b.OpenComponent<CascadingValue<TelerikWizard>>(2);
            b.AddAttribute(3, "Value", this);
            b.AddAttribute(4, "IsFixed", true);
            b.AddAttribute(5, "ChildContent", WizardSteps);
            b.CloseComponent();
            b.OpenElement(6, "ol");
            b.AddAttribute(7, "class", "k-stepper k-step-list");
            for (var i = 0; i < Steps.Count; i++)
            {
                var index = i;
                b.OpenElement(8, "li");
                b.AddAttribute(9, "class", "k-step" + (i == Value ? " k-step-current" : "") + (Steps[i].Disabled ? " k-step-disabled" : ""));
                b.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoToAsync(index)));
                b.AddContent(11, Steps[i].Label);
                b.CloseElement();
            }
            b.CloseElement();
            b.OpenElement(12, "div");
            b.AddAttribute(13, "class", "k-wizard-content");
            if (Value >= 0 && Value < Steps.Count) b.AddContent(14, Steps[Value].Content);
            b.CloseElement();
            if (ShowPager) b.AddMarkupContent(15, $"<span class=\"k-wizard-pager\">Step {Value + 1} of {Steps.Count}</span>");
            if (WizardButtons != null)
            {
                b.OpenElement(16, "div");
                b.AddAttribute(17, "class", "k-wizard-buttons");
                b.AddContent(18, WizardButtons(Value));
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    public class WizardStep : ComponentBase, IDisposable
    {
        [CascadingParameter] public TelerikWizard Wizard { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public string Text { get; set; }
        [Parameter] public bool Disabled { get; set; }
        [Parameter] public EventCallback<WizardStepChangeEventArgs> OnChange { get; set; }
        [Parameter] public RenderFragment Content { get; set; }

        private bool _registered, _lastDisabled;

        protected override void OnParametersSet()
        {
            if (!_registered) { _registered = true; Wizard?.AddStep(this); }
            else if (_lastDisabled != Disabled) Wizard?.Refresh();
            _lastDisabled = Disabled;
        }

        public void Dispose() => Wizard?.Steps.Remove(this);
    }

    // One check box per distinct value of Field in Data; the checked values become IsEqualTo
    // descriptors joined by Or in FilterDescriptor.
    public class TelerikCheckBoxListFilter : ComponentBase
    {
        [Parameter] public IEnumerable Data { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public CompositeFilterDescriptor FilterDescriptor { get; set; }
        [Parameter] public Action<CompositeFilterDescriptor> FilterDescriptorChanged { get; set; }

        private bool IsChecked(object value) => FilterDescriptor?.FilterDescriptors.OfType<FilterDescriptor>()
            .Any(f => f.Operator == FilterOperator.IsEqualTo && Equals(f.Value, value)) == true;

        private void Toggle(object value)
        {
            var descriptor = FilterDescriptor ?? new CompositeFilterDescriptor();
            var existing = descriptor.FilterDescriptors.OfType<FilterDescriptor>().Where(f => Equals(f.Value, value)).ToList();
            if (existing.Count > 0) existing.ForEach(f => descriptor.FilterDescriptors.Remove(f));
            else
            {
                foreach (var empty in descriptor.FilterDescriptors.OfType<FilterDescriptor>().Where(f => f.Value == null).ToList())
                    descriptor.FilterDescriptors.Remove(empty);
                descriptor.FilterDescriptors.Add(new FilterDescriptor(Field, FilterOperator.IsEqualTo, value) { MemberType = value?.GetType() });
            }
            descriptor.LogicalOperator = FilterCompositionLogicalOperator.Or;
            FilterDescriptor = descriptor;
            FilterDescriptorChanged?.Invoke(descriptor);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "ul");
            b.AddAttribute(1, "class", "k-checkbox-list");
            foreach (var value in (Data ?? Array.Empty<object>()).Cast<object>().Select(x => MemberPath.Get(x, Field)).Distinct())
            {
                b.OpenElement(2, "li");
                b.AddAttribute(3, "class", "k-checkbox-list-item");
                b.OpenElement(4, "label");
                b.OpenElement(5, "input");
                b.AddAttribute(6, "type", "checkbox");
                b.AddAttribute(7, "class", "k-checkbox");
                b.AddAttribute(8, "checked", IsChecked(value));
                b.AddAttribute(9, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, () => Toggle(value)));
                b.CloseElement();
                b.AddContent(10, value?.ToString());
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
