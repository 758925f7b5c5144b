/*
 * Builds a Telerik modal for adding, editing or viewing a tax bill, writing the render tree by
 * hand instead of using Razor markup. An injected view model holds every field value, the loading
 * flag, the mode and the save logic. This component only renders that state and forwards edits
 * back into it. Each Show overload opens the window and starts a load. Every open and close goes
 * through VisibleChanged, which clears the view model. The component re-renders on each
 * PropertyChanged from the view model, so results from loads that are not awaited still reach the
 * screen. The save buttons call the view model's Save, then either close the window or reset it
 * for another entry.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Components.TaxBillComponent
{
    /// <summary>
    /// Rendering is done in code, so every builder call needs a sequence number that stays fixed.
    /// Helpers wrap their output in regions so their inner numbering can restart at 0 without
    /// clashing with the caller's numbers.
    /// </summary>
    public class TaxBillModal : ComponentBase
    {
        [Inject]
        private TaxBillViewModel ViewModel { get; set; } = default!;

        /// <summary>
        /// Passed to the window's Visible parameter. It changes only through VisibleChanged.
        /// </summary>
        private bool IsVisible { get; set; }
        /// <summary>
        /// Shown in the window title for non-Add modes. It is set only by Show(int, ...).
        /// </summary>
        private int Id { get; set; }
        /// <summary>
        /// Filled by the component reference capture on the Date Due picker. SaveAndAnotherAsync
        /// uses it to put focus back on the first field a user usually re-enters.
        /// </summary>
        private TelerikDatePicker<DateTime?>? DateDueRef { get; set; } = default!;

        /// <summary>
        /// Optional callback from the caller of Show(int, ...). It runs after each successful save,
        /// before the window closes or resets.
        /// </summary>
        private Action? _onSave;

        /// <summary>
        /// In Add mode the title is plain. Any other mode appends the id, so Id 42 in Edit mode
        /// gives "Tax Bill Maintenance (42)".
        /// </summary>
        private string WindowTitle => ViewModel.Mode == ModalMode.Add ? "Tax Bill Maintenance" : $"Tax Bill Maintenance ({Id})";

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Width", "600px");
            builder.AddAttribute(2, "Centered", true);
            builder.AddAttribute(3, "Modal", true);
            builder.AddAttribute(4, "Draggable", false);
            builder.AddAttribute(5, "Resizable", false);
            builder.AddAttribute(6, "Height", "calc(100% - 200px)");
            builder.AddAttribute(7, "Visible", IsVisible);
            // The window's built-in Close action also reports through this callback with false, so
            // closing by the title bar clears the view model the same way Cancel does.
            builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChanged));
            builder.AddAttribute(9, "WindowTitle", (RenderFragment)(title => title.AddContent(0, WindowTitle)));
            builder.AddAttribute(10, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.CloseComponent();
            }));
            // The content is a method group, so the loading check inside it runs again on each
            // render of the window.
            builder.AddAttribute(11, "WindowContent", (RenderFragment)BuildWindowContent);
            builder.CloseComponent();
        }

        private void BuildWindowContent(RenderTreeBuilder builder)
        {
            // While loading, only a centered spinner is drawn and the form is skipped entirely.
            // Its sequence numbers (0 to 4) differ from the form's (5 to 11), so the diff does not
            // confuse the two branches.
            if (ViewModel.IsLoading)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                builder.OpenComponent<TelerikLoader>(2);
                builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
                builder.AddAttribute(4, "Size", "lg");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenComponent<TelerikForm>(5);
            builder.AddAttribute(6, "Model", ViewModel);
            builder.AddAttribute(7, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            // The form gets the view model's own EditContext, so validation state and field
            // tracking stay with the view model across renders.
            builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
            builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
            {
                // With no parameters, the FluentValidation validator works against the cascaded
                // EditContext, which is what produces the messages shown by each
                // AddValidationMessage.
                validation.OpenComponent<FluentValidationValidator>(0);
                validation.CloseComponent();
            }));
            builder.AddAttribute(10, "FormItems", (RenderFragment)(items =>
            {
                items.OpenElement(0, "div");
                items.AddAttribute(1, "class", "modal-form-content");
                items.OpenComponent<FormGroup>(2);
                items.AddAttribute(3, "Columns", 2);
                items.AddAttribute(4, "ColumnSpacing", "15px");
                items.AddAttribute(5, "ChildContent", (RenderFragment)BuildFormItems);
                items.CloseComponent();
                items.CloseElement();
            }));
            builder.AddAttribute(11, "FormButtons", (RenderFragment)BuildFormButtons);
            builder.CloseComponent();
        }

        /// <summary>
        /// The fields follow a cascade. Account needs a department, Farm needs both a department
        /// and an account, and Taxable Acreage needs a farm. Each enabled flag below is computed at
        /// render time, so a field unlocks on the re-render that follows the property change.
        /// </summary>
        private void BuildFormItems(RenderTreeBuilder builder)
        {
            AddFormItem(builder, 0, "DepartmentId", template =>
            {
                template.AddMarkupContent(0, Label("department", "Department *"));
                // The list items are typed as BankDto. Name supplies the shown text and Id
                // supplies the bound value.
                template.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
                template.AddAttribute(2, "Data", ViewModel.Departments);
                template.AddAttribute(3, "TextField", "Name");
                template.AddAttribute(4, "ValueField", "Id");
                // OnChange is wired in addition to ValueChanged, so the helper can act on the
                // committed choice after the two-way binding has already set DepartmentId.
                template.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                template.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                template.AddAttribute(7, "Id", "department");
                template.AddAttribute(8, "Value", ViewModel.DepartmentId);
                template.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                // ValueExpression tells the form which model property the editor is bound to. The
                // EditContext needs this to map validation messages to the field.
                template.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                template.CloseComponent();
                AddValidationMessage(template, 11, () => ViewModel.DepartmentId);
            }, colSpan: 2);

            AddFormItem(builder, 1, "AccountId", template =>
            {
                template.AddMarkupContent(0, Label("account", "Account *"));
                template.OpenComponent<Autocomplete>(1);
                template.AddAttribute(2, "RouteEntity", "account");
                template.AddAttribute(3, "Id", "account");
                // The autocomplete receives the department as a filter and can also push a
                // department back through DepartmentIdChanged.
                template.AddAttribute(4, "DepartmentId", ViewModel.DepartmentId);
                template.AddAttribute(5, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                template.AddAttribute(6, "SelectedId", ViewModel.AccountId);
                template.AddAttribute(7, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                template.CloseComponent();
                AddValidationMessage(template, 8, () => ViewModel.AccountId);
            }, colSpan: 2, enabled: ViewModel.DepartmentId > 0);

            AddFormItem(builder, 2, "FarmId", template =>
            {
                template.AddMarkupContent(0, Label("farm", "Farm *"));
                template.OpenComponent<Autocomplete>(1);
                template.AddAttribute(2, "RouteEntity", "farm");
                template.AddAttribute(3, "Id", "farm");
                // The account id is cast to int? to fit the parameter type the farm autocomplete
                // expects for its account filter.
                template.AddAttribute(4, "AccountId", (int?)ViewModel.AccountId);
                template.AddAttribute(5, "SelectedIdNullable", ViewModel.FarmId);
                template.AddAttribute(6, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
                template.CloseComponent();
                AddValidationMessage(template, 7, () => ViewModel.FarmId);
            }, colSpan: 2, enabled: ViewModel.DepartmentId > 0 && ViewModel.AccountId > 0);

            AddFormItem(builder, 3, "TaxableAcreageId", template =>
            {
                template.AddMarkupContent(0, Label("taxable-acreage", "Taxable Acreage *"));
                template.OpenComponent<TelerikDropDownList<TaxableAcreageOutDto, int?>>(1);
                template.AddAttribute(2, "Data", ViewModel.TaxableAcreages);
                template.AddAttribute(3, "TextField", "ParcelNumber");
                template.AddAttribute(4, "ValueField", "Id");
                template.AddAttribute(5, "Id", "taxable-acreage");
                template.AddAttribute(6, "Value", ViewModel.TaxableAcreageId);
                template.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.TaxableAcreageId = value));
                template.AddAttribute(8, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.TaxableAcreageId));
                // The popup height is set to auto so the list grows with its items.
                template.AddAttribute(9, "DropDownListSettings", (RenderFragment)(settings =>
                {
                    settings.OpenComponent<DropDownListPopupSettings>(0);
                    settings.AddAttribute(1, "Height", "auto");
                    settings.CloseComponent();
                }));
                template.CloseComponent();
                AddValidationMessage(template, 10, () => ViewModel.TaxableAcreageId);
            }, colSpan: 2, enabled: ViewModel.FarmId > 0);

            AddFormItem(builder, 4, "DateDue", template =>
            {
                template.AddMarkupContent(0, Label("dateDue", "Date Due *"));
                template.OpenComponent<TelerikDatePicker<DateTime?>>(1);
                template.AddAttribute(2, "Id", "dateDue");
                template.AddAttribute(3, "Format", "MM/dd/yyyy");
                template.AddAttribute(4, "Value", ViewModel.DateDue);
                template.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.DateDue = value));
                template.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.DateDue));
                // The capture runs on each render that includes this picker, so DateDueRef always
                // points at the current instance.
                template.AddComponentReferenceCapture(7, reference => DateDueRef = (TelerikDatePicker<DateTime?>)reference);
                template.CloseComponent();
                AddValidationMessage(template, 8, () => ViewModel.DateDue);
            });

            AddFormItem(builder, 5, "TaxYear", template =>
            {
                template.AddMarkupContent(0, Label("taxYear", "Tax Year *"));
                template.OpenComponent<TelerikNumericTextBox<short?>>(1);
                // Entries are limited to 1900 through 2200. The single-space placeholder replaces
                // the box's default placeholder text.
                template.AddAttribute(2, "Min", (short?)1900);
                template.AddAttribute(3, "Max", (short?)2200);
                template.AddAttribute(4, "Placeholder", " ");
                template.AddAttribute(5, "Id", "taxYear");
                template.AddAttribute(6, "Value", ViewModel.TaxYear);
                template.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<short?>(this, value => ViewModel.TaxYear = value));
                template.AddAttribute(8, "ValueExpression", (Expression<Func<short?>>)(() => ViewModel.TaxYear));
                template.CloseComponent();
                AddValidationMessage(template, 9, () => ViewModel.TaxYear);
            });

            AddFormItem(builder, 6, "AssessedValue", template =>
            {
                template.AddMarkupContent(0, Label("assessedValue", "Assessed Value *"));
                AddCurrencyBox(template, 1, "assessedValue", ViewModel.AssessedValue, value => ViewModel.AssessedValue = value, () => ViewModel.AssessedValue);
                AddValidationMessage(template, 2, () => ViewModel.AssessedValue);
            });

            AddFormItem(builder, 7, "AmountDue", template =>
            {
                template.AddMarkupContent(0, Label("amountDue", "Amount Due *"));
                AddCurrencyBox(template, 1, "amountDue", ViewModel.AmountDue, value => ViewModel.AmountDue = value, () => ViewModel.AmountDue);
                AddValidationMessage(template, 2, () => ViewModel.AmountDue);
            });

            // There is no template here, so the form draws its own editor for the model's Vendor
            // property, disabled so the value is read-only. The number 8 comes after the regions 0
            // to 7 above it.
            builder.OpenComponent<FormItem>(8);
            builder.AddAttribute(9, "ColSpan", 2);
            builder.AddAttribute(10, "Field", "Vendor");
            builder.AddAttribute(11, "LabelText", "Vendor (county)");
            builder.AddAttribute(12, "Enabled", false);
            builder.CloseComponent();

            // Date Paid and Check Number are added only in View mode, and both are disabled. The
            // regions 13 and 14 keep their numbers whether or not they are rendered.
            if (ViewModel.Mode == ModalMode.View)
            {
                AddFormItem(builder, 13, "DatePaid", template =>
                {
                    template.AddMarkupContent(0, Label("datePaid", "Date Paid"));
                    template.OpenComponent<TelerikDatePicker<DateTime?>>(1);
                    template.AddAttribute(2, "Id", "datePaid");
                    template.AddAttribute(3, "Format", "MM/dd/yyyy");
                    template.AddAttribute(4, "Enabled", false);
                    template.AddAttribute(5, "Value", ViewModel.DatePaid);
                    template.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.DatePaid = value));
                    template.AddAttribute(7, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.DatePaid));
                    template.CloseComponent();
                    AddValidationMessage(template, 8, () => ViewModel.DatePaid);
                });
            }

            if (ViewModel.Mode == ModalMode.View)
            {
                AddFormItem(builder, 14, "CheckNumber", template =>
                {
                    template.AddMarkupContent(0, Label("checkNumber", "Check Number"));
                    template.OpenComponent<TelerikNumericTextBox<int?>>(1);
                    template.AddAttribute(2, "Min", (int?)0);
                    // The upper limit of 999999999 fits within int, so the bound int? cannot
                    // overflow when the value is entered.
                    template.AddAttribute(3, "Max", (int?)999999999);
                    template.AddAttribute(4, "Decimals", 0);
                    template.AddAttribute(5, "Placeholder", " ");
                    template.AddAttribute(6, "Enabled", false);
                    template.AddAttribute(7, "Id", "checkNumber");
                    template.AddAttribute(8, "Value", ViewModel.CheckNumber);
                    template.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.CheckNumber = value));
                    template.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.CheckNumber));
                    template.CloseComponent();
                    AddValidationMessage(template, 11, () => ViewModel.CheckNumber);
                });
            }
        }

        /// <summary>
        /// The three save buttons are always emitted and are only hidden by mode. Add mode shows
        /// "Save and Close" and "Save and Add Another", Edit mode shows "Save Changes", and View
        /// mode shows only Cancel.
        /// </summary>
        private void BuildFormButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "modal-form-footer");

            builder.OpenComponent<TelerikButton>(2);
            builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(4, "Class", "primary-link");
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
            builder.CloseComponent();

            AddSaveButton(builder, 6, "Save and Close", SaveAndCloseAsync, ModalMode.Add, cssClass: "primary-transparent");
            AddSaveButton(builder, 7, "Save and Add Another", SaveAndAnotherAsync, ModalMode.Add, themeColor: "primary");
            AddSaveButton(builder, 8, "Save Changes", SaveAndCloseAsync, ModalMode.Edit, themeColor: "primary");

            builder.CloseElement();
        }

        /// <summary>
        /// Each button sits in its own region. When cssClass or themeColor is null, the attribute
        /// for 3 or 4 is simply not added, while the other attributes keep their numbers.
        /// </summary>
        private void AddSaveButton(RenderTreeBuilder builder, int sequence, string text, Func<Task> onClick, ModalMode shownInMode, string? cssClass = null, string? themeColor = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikButton>(0);
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "Rounded", "full");
            if (cssClass != null)
            {
                builder.AddAttribute(3, "Class", cssClass);
            }
            if (themeColor != null)
            {
                builder.AddAttribute(4, "ThemeColor", themeColor);
            }
            // Enabled comes from the view model on every render, so the button unlocks through the
            // PropertyChanged re-render.
            builder.AddAttribute(5, "Enabled", ViewModel.IsSaveEnabled);
            builder.AddAttribute(6, "Hidden", ViewModel.Mode != shownInMode);
            builder.AddAttribute(7, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// A shared currency editor: it accepts 0 through 999999999, keeps two decimals and shows
        /// values with the "C2" currency format. The Action is wrapped in an EventCallback so the
        /// component re-renders after each change.
        /// </summary>
        private void AddCurrencyBox(RenderTreeBuilder builder, int sequence, string id, decimal? value, Action<decimal?> valueChanged, Expression<Func<decimal?>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikNumericTextBox<decimal?>>(0);
            builder.AddAttribute(1, "Min", (decimal?)0m);
            builder.AddAttribute(2, "Max", (decimal?)999999999m);
            builder.AddAttribute(3, "Decimals", 2);
            builder.AddAttribute(4, "Placeholder", " ");
            builder.AddAttribute(5, "Format", "C2");
            builder.AddAttribute(6, "Id", id);
            builder.AddAttribute(7, "Value", value);
            builder.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, valueChanged));
            builder.AddAttribute(9, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// ColSpan and Enabled are added only when the caller supplies them. When they are left
        /// out, the FormItem falls back to its own defaults.
        /// </summary>
        private static void AddFormItem(RenderTreeBuilder builder, int sequence, string field, RenderFragment template, int? colSpan = null, bool? enabled = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<FormItem>(0);
            if (colSpan.HasValue)
            {
                builder.AddAttribute(1, "ColSpan", colSpan.Value);
            }
            builder.AddAttribute(2, "Field", field);
            if (enabled.HasValue)
            {
                builder.AddAttribute(3, "Enabled", enabled.Value);
            }
            builder.AddAttribute(4, "Template", template);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// TValue is inferred from the bound property expression, so one helper covers the int?,
        /// short?, decimal? and DateTime? fields.
        /// </summary>
        private static void AddValidationMessage<TValue>(RenderTreeBuilder builder, int sequence, Expression<Func<TValue>> field)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikValidationMessage<TValue>>(0);
            builder.AddAttribute(1, "For", field);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Returns raw markup. forId and text are inserted as they are, so they are rendered as
        /// HTML. forId must match the Id given to the editor that follows it.
        /// </summary>
        private static string Label(string forId, string text)
            => $"<label class=\"k-label k-form-label\" for=\"{forId}\">{text}</label>";

        protected override Task OnInitializedAsync()
        {
            // Any view model property change re-renders the whole modal. This is how the results
            // of loads that are not awaited, and changes to IsLoading, appear.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();

            return base.OnInitializedAsync();
        }

        /// <summary>
        /// Opens for a new entry. Mode is not set here, so whatever mode the view model already
        /// holds stays in place. Id and _onSave are not reset either.
        /// </summary>
        public void Show()
        {
            // VisibleChanged clears the view model before the load starts, so old values are gone
            // before new ones arrive.
            VisibleChanged(true);
            // LoadAsync is not awaited. Show returns at once, and later changes reach the screen
            // through the PropertyChanged re-render.
            ViewModel.LoadAsync();
            StateHasChanged();
        }

        /// <summary>
        /// Mode defaults to Edit, and View can be passed as well. Clearing happens first, then the
        /// mode and id are set, and only then does the load for that id begin.
        /// </summary>
        public void Show(int id, ModalMode mode = ModalMode.Edit, Action? onSave = null)
        {
            VisibleChanged(true);
            ViewModel.Mode = mode;
            Id = id;
            ViewModel.LoadAsync(id);
            _onSave = onSave;
            StateHasChanged();
        }

        /// <summary>
        /// Opens starting from a taxable acreage record. The load is given the record, so the view
        /// model can fill its fields from it.
        /// </summary>
        public void Show(TaxableAcreageOutDto taxableAcreage)
        {
            VisibleChanged(true);
            ViewModel.LoadAsync(taxableAcreage);
            StateHasChanged();
        }

        /// <summary>
        /// Every open and close clears the view model, so a closed modal never keeps data over to
        /// its next opening.
        /// </summary>
        private void VisibleChanged(bool visible)
        {
            IsVisible = visible;
            ViewModel.Clear();
        }

        private void Cancel()
        {
            VisibleChanged(false);
        }

        /// <summary>
        /// The window closes, and the callback runs, only when Save reports success. On failure the
        /// modal stays open with its validation messages.
        /// </summary>
        private async Task SaveAndCloseAsync()
        {
            if (await ViewModel.Save())
            {
                _onSave?.Invoke();
                VisibleChanged(false);
            }
        }

        private async Task SaveAndAnotherAsync()
        {
            if (await ViewModel.Save())
            {
                _onSave?.Invoke();
                // A partial clear (all: false) resets only the fields covered by the view model's
                // partial clear, so repeated entries can keep the remaining fields. Focus then
                // moves to Date Due.
                ViewModel.Clear(all: false);
                // This relies on the Date Due picker having rendered at least once, which is true
                // whenever the form, and so this button, is on screen.
                await DateDueRef!.FocusAsync();
            }
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // The property names are passed as strings through nameof, so the helper can work on
            // the view model without a typed reference to these members.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }
    }
}
