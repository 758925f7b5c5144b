// Stand-in for Telerik UI for Blazor: TelerikForm, an EditForm over its FormItems, with FormGroup.
using System.Globalization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Telerik.DataSource;

namespace Telerik.Blazor.Components
{
    public class TelerikForm : ComponentBase
    {
        [Parameter] public object Model { get; set; }
        [Parameter] public EditContext EditContext { get; set; }
        [Parameter] public FormButtonsLayout ButtonsLayout { get; set; }
        [Parameter] public RenderFragment FormValidation { get; set; }
        [Parameter] public RenderFragment FormItems { get; set; }
        [Parameter] public RenderFragment FormButtons { get; set; }

        private EditContext _context;

        protected override void OnParametersSet() =>
            _context = EditContext ?? (Model == null || _context?.Model == Model ? _context : new EditContext(Model));

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // A form whose owner has not made its EditContext yet (DepartmentsModal while it loads) shows nothing.
            if (_context == null) return;
            // With no FormItems the form's layout stays empty in this stub, whereas Telerik's form
            // generates an item for each public property of the model.
            b.OpenComponent<EditForm>(0);
            b.AddAttribute(1, "EditContext", _context);
            b.AddAttribute(2, "class", "k-form");
            b.AddAttribute(3, "ChildContent", (RenderFragment<EditContext>)(_ => c =>
            {
                c.AddContent(0, FormValidation);
                c.OpenElement(1, "div");
                c.AddAttribute(2, "class", "k-form-layout");
                // Not fixed: each redraw of the form reaches its FormItems (see FormItem.Form).
                c.OpenComponent<CascadingValue<TelerikForm>>(3);
                c.AddAttribute(4, "Value", this);
                c.AddAttribute(5, "ChildContent", FormItems);
                c.CloseComponent();
                c.CloseElement();
                c.OpenElement(6, "div");
                c.AddAttribute(7, "class", $"k-form-buttons k-buttons-{ButtonsLayout.ToString().ToLowerInvariant()}");
                if (FormButtons != null) c.AddContent(8, FormButtons);
                else
                {
                    c.OpenElement(9, "button");
                    c.AddAttribute(10, "type", "submit");
                    c.AddAttribute(11, "class", "k-button k-form-submit");
                    c.AddContent(12, "Submit");
                    c.CloseElement();
                }
                c.CloseElement();
            }));
            b.CloseComponent();
        }
    }

    // A field of the form: its Template, or a label with an editor for the model property named by Field.
    public class FormItem : ComponentBase, IDisposable
    {
        [CascadingParameter] public EditContext EditContext { get; set; }
        // Redraws the editor with the model's current value whenever the form redraws.
        [CascadingParameter] public TelerikForm Form { get; set; }
        [Parameter] public string Field { get; set; }
        [Parameter] public string LabelText { get; set; }
        [Parameter] public FormEditorType EditorType { get; set; }
        [Parameter] public int? ColSpan { get; set; }
        [Parameter] public string Class { get; set; }
        [Parameter] public bool Enabled { get; set; } = true;
        [Parameter] public RenderFragment Template { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> AdditionalAttributes { get; set; }

        private FieldIdentifier FieldId
        {
            get
            {
                var dot = Field.LastIndexOf('.');
                return new FieldIdentifier(dot < 0 ? EditContext.Model : MemberPath.Get(EditContext.Model, Field[..dot]), Field[(dot + 1)..]);
            }
        }

        // Rerenders its editor's validation messages when the form validates.
        private EditContext _watched;
        protected override void OnParametersSet()
        {
            if (_watched == EditContext || Template != null) return;
            if (_watched != null) _watched.OnValidationStateChanged -= OnValidationStateChanged;
            if ((_watched = EditContext) != null) _watched.OnValidationStateChanged += OnValidationStateChanged;
        }

        private void OnValidationStateChanged(object sender, ValidationStateChangedEventArgs e) => StateHasChanged();

        public void Dispose()
        {
            if (_watched != null) _watched.OnValidationStateChanged -= OnValidationStateChanged;
        }

        private void Set(object value)
        {
            MemberPath.Set(EditContext.Model, Field, value);
            EditContext.NotifyFieldChanged(FieldId);
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddMultipleAttributes(1, AdditionalAttributes);
            var extra = AdditionalAttributes?.GetValueOrDefault("class");
            b.AddAttribute(2, "class", $"k-form-field {Class} {extra}".TrimEnd());
            if (ColSpan != null) b.AddAttribute(3, "style", $"grid-column: span {ColSpan}");
            if (Template != null)
            {
                // A disabled fieldset disables the template's editors; display:contents leaves the layout as it is.
                b.OpenElement(4, "fieldset");
                b.AddAttribute(5, "disabled", !Enabled);
                b.AddAttribute(6, "style", "display:contents");
                b.AddContent(7, Template);
                b.CloseElement();
            }
            else if (EditContext != null && Field != null) RenderEditor(b);
            b.CloseElement();
        }

        private void RenderEditor(RenderTreeBuilder b)
        {
            var type = Nullable.GetUnderlyingType(MemberPath.GetType(EditContext.Model.GetType(), Field) ?? typeof(string))
                ?? MemberPath.GetType(EditContext.Model.GetType(), Field) ?? typeof(string);
            var value = MemberPath.Get(EditContext.Model, Field);
            var id = Field.Replace('.', '_');
            b.OpenElement(10, "label");
            b.AddAttribute(11, "class", "k-label k-form-label");
            b.AddAttribute(12, "for", id);
            b.AddContent(13, LabelText ?? Field);
            b.CloseElement();
            var isText = EditorType == FormEditorType.TextArea;
            // The editor is always a plain input or textarea in this stub, and numbers, enums and
            // other types are typed as text and converted on change, unlike Telerik's FormItem,
            // which picks a numeric text box, date picker, check box or drop-down list by the
            // field's type.
            b.OpenElement(14, isText ? "textarea" : "input");
            b.AddAttribute(15, "id", id);
            b.AddAttribute(16, "disabled", !Enabled);
            if (type == typeof(bool))
            {
                b.AddAttribute(17, "type", "checkbox");
                b.AddAttribute(18, "class", "k-checkbox");
                b.AddAttribute(19, "checked", value is true);
                b.AddAttribute(20, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => Set(e.Value is true)));
            }
            else
            {
                if (!isText) b.AddAttribute(21, "type", type == typeof(DateTime) ? "date" : "text");
                b.AddAttribute(22, "class", isText ? "k-textarea" : "k-textbox");
                b.AddAttribute(23, "value", value is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(value, CultureInfo.CurrentCulture));
                b.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e =>
                    Set(type == typeof(string) ? e.Value : MemberPath.ChangeType(e.Value?.ToString(), type))));
            }
            b.CloseElement();
            foreach (var message in EditContext.GetValidationMessages(FieldId))
            {
                b.OpenElement(25, "div");
                b.AddAttribute(26, "class", "k-form-error");
                b.AddContent(27, message);
                b.CloseElement();
            }
        }
    }

    public class FormGroup : ComponentBase
    {
        [Parameter] public string LabelText { get; set; }
        [Parameter] public int Columns { get; set; } = 1;
        [Parameter] public string ColumnSpacing { get; set; }
        [Parameter] public RenderFragment ChildContent { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "fieldset");
            b.AddAttribute(1, "class", "k-form-fieldset");
            if (LabelText != null)
            {
                b.OpenElement(2, "legend");
                b.AddAttribute(3, "class", "k-form-legend");
                b.AddContent(4, LabelText);
                b.CloseElement();
            }
            b.OpenElement(5, "div");
            b.AddAttribute(6, "class", "k-form-layout k-grid-cols-" + Columns);
            b.AddAttribute(7, "style", $"display:grid;grid-template-columns:repeat({Columns},minmax(0,1fr));column-gap:{ColumnSpacing}");
            b.AddContent(8, ChildContent);
            b.CloseElement();
            b.CloseElement();
        }
    }

    public class TelerikFormGroup : FormGroup { }
}
