/*
 * Renders the add-or-edit form for a security as a Telerik form and binds every field two-way to
 * the ViewModel parameter: each editor reads its value from a view-model property and writes
 * changes back through its ValueChanged callback. Initialization awaits ViewModel.LoadAsync, which
 * supplies the drop-down lists that the render tree reads. A FluentValidationValidator hooked to
 * the view model's EditContext feeds the validation messages placed under most fields. IsEdit
 * switches both the read-only ID row and the set of footer buttons. Changes in the department and
 * security-type drop-downs are passed, with property names given as strings, to
 * DropDownDisableHelper, which also renders those lists' items.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Securities.Views;

/// <summary>
/// Builds its markup in C# through BuildRenderTree, so every element, attribute and callback is set
/// up explicitly in the method below.
/// </summary>
public class SecurityAddOrEdit : ComponentBase
{
    /// <summary>
    /// Must be supplied by the parent, since null! only silences the compiler. Both rendering and
    /// OnInitializedAsync dereference it straight away, so a missing value fails on first use.
    /// </summary>
    [Parameter] public ViewModels.SecurityAddOrEditViewModelBase ViewModel { get; set; } = null!;

    /// <summary>
    /// Every frame has a fixed sequence number that Blazor uses to match frames between renders
    /// when it diffs them. The conditional parts (the ID row, and the edit or add buttons) have
    /// their own number ranges, so switching IsEdit adds or removes frames without mixing them up
    /// with the fields that follow. Any new element needs a number that no other frame in this
    /// method uses.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "Model", ViewModel);
        // The form's EditContext comes from the view model, so the validator below and the view
        // model's save methods work on the same validation state.
        builder.AddAttribute(2, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(3, "ButtonsLayout", FormButtonsLayout.Stretch);
        builder.AddAttribute(4, "FormValidation", new RenderFragment(validation =>
        {
            // Takes no parameters and attaches to the form's cascading EditContext. It supplies
            // the messages that each TelerikValidationMessage shows further down.
            validation.OpenComponent<FluentValidationValidator>(5);
            validation.CloseComponent();
        }));
        builder.AddAttribute(6, "FormItems", new RenderFragment(items =>
        {
            items.OpenElement(7, "div");
            items.AddAttribute(8, "class", "modal-form-content");
            items.OpenComponent<FormGroup>(9);
            items.AddAttribute(10, "Columns", 2);
            items.AddAttribute(11, "ColumnSpacing", "15px");
            items.AddAttribute(12, "ChildContent", new RenderFragment(group =>
            {
                // The security ID appears only when editing an existing record. It is plain label
                // text spanning both columns, so the user can't change it.
                if (ViewModel.IsEdit)
                {
                    group.OpenComponent<FormItem>(13);
                    group.AddAttribute(14, "ColSpan", 2);
                    group.AddAttribute(15, "Template", new RenderFragment(item =>
                    {
                        item.OpenElement(16, "label");
                        item.AddAttribute(17, "class", "k-label k-form-label");
                        item.AddContent(18, "Security ID: ");
                        item.AddContent(19, ViewModel.Id);
                        item.CloseElement();
                    }));
                    group.CloseComponent();
                }

                group.OpenComponent<FormItem>(20);
                group.AddAttribute(21, "ColSpan", 2);
                // Field names the view-model property for this form item. Because a Template
                // provides the editor, the binding itself comes from the Value, ValueChanged and
                // ValueExpression attributes inside the template.
                group.AddAttribute(22, "Field", "DepartmentId");
                group.AddAttribute(23, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(24, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
                    item.OpenComponent<TelerikDropDownList<BankDto, int?>>(25);
                    item.AddAttribute(26, "Data", ViewModel.Departments);
                    // With DepartmentId null, the drop-down shows "Global", so a null value stands
                    // for no specific department rather than a missing choice.
                    item.AddAttribute(27, "DefaultText", "Global");
                    item.AddAttribute(28, "TextField", "Name");
                    item.AddAttribute(29, "ValueField", "Id");
                    // OnChange fires when the user commits a choice, after ValueChanged has
                    // already stored the new DepartmentId.
                    item.AddAttribute(30, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                    // Every rendered item is passed through the shared helper, which gets the
                    // BankDto item being drawn.
                    item.AddAttribute(31, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(Shared.DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    item.AddAttribute(32, "Id", "department");
                    item.AddAttribute(33, "Value", ViewModel.DepartmentId);
                    item.AddAttribute(34, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    // ValueExpression identifies DepartmentId as the field for validation. The
                    // validation message below uses the same lambda, so its errors appear under
                    // this control.
                    item.AddAttribute(35, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    item.AddAttribute(36, "DropDownListSettings", new RenderFragment(settings =>
                    {
                        settings.OpenComponent<DropDownListPopupSettings>(37);
                        // Auto height lets the popup size to its item count instead of a fixed
                        // height.
                        settings.AddAttribute(38, "Height", "auto");
                        settings.CloseComponent();
                    }));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<int?>>(39);
                    item.AddAttribute(40, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(41);
                group.AddAttribute(42, "Field", "InternalId");
                group.AddAttribute(43, "LabelText", "Security Number");
                group.AddAttribute(44, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(45, "<label class=\"k-label k-form-label\" for=\"internalId\">Security Number</label>");
                    item.OpenComponent<TelerikTextBox>(46);
                    item.AddAttribute(47, "Id", "internalId");
                    // Runs FixInternalIdIfEntered when the text box commits its value, on blur or
                    // Enter rather than on every keystroke. By then ValueChanged has already
                    // written InternalId, so the view model method sees the typed text.
                    item.AddAttribute(48, "OnChange", EventCallback.Factory.Create<object>(this, ViewModel.FixInternalIdIfEntered));
                    item.AddAttribute(49, "Value", ViewModel.InternalId);
                    item.AddAttribute(50, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ViewModel.InternalId = value));
                    item.AddAttribute(51, "ValueExpression", (Expression<Func<string>>)(() => ViewModel.InternalId));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<string>>(52);
                    item.AddAttribute(53, "For", (Expression<Func<string>>)(() => ViewModel.InternalId));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(54);
                group.AddAttribute(55, "Field", "TypeId");
                group.AddAttribute(56, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(57, "<label class=\"k-label k-form-label\" for=\"securityType\">Security Type *</label>");
                    item.OpenComponent<TelerikDropDownList<LookupWithEnableDto, int?>>(58);
                    item.AddAttribute(59, "Data", ViewModel.SecurityTypes);
                    item.AddAttribute(60, "TextField", "Name");
                    item.AddAttribute(61, "ValueField", "Id");
                    item.AddAttribute(62, "OnChange", EventCallback.Factory.Create<object>(this, OnSecurityTypeDropDownChange));
                    item.AddAttribute(63, "OnItemRender", new Action<DropDownListItemRenderEventArgs<LookupWithEnableDto>>(Shared.DropDownDisableHelper.OnDropDownItemRender<LookupWithEnableDto>));
                    item.AddAttribute(64, "Id", "securityType");
                    item.AddAttribute(65, "Value", ViewModel.TypeId);
                    item.AddAttribute(66, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.TypeId = value));
                    item.AddAttribute(67, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.TypeId));
                    // Each list item shows the type's Id, a space and its Name. For example, Id 3
                    // with Name "Bond" renders as "3 Bond".
                    item.AddAttribute(68, "ItemTemplate", new RenderFragment<LookupWithEnableDto>(context => template =>
                    {
                        template.OpenElement(69, "span");
                        template.AddContent(70, context.Id);
                        template.AddContent(71, " ");
                        template.AddContent(72, context.Name);
                        template.CloseElement();
                    }));
                    // The selected value uses the same Id-plus-Name layout as the list items, so
                    // the closed drop-down matches what was picked.
                    item.AddAttribute(73, "ValueTemplate", new RenderFragment<LookupWithEnableDto>(context => template =>
                    {
                        template.OpenElement(74, "span");
                        template.AddContent(75, context.Id);
                        template.AddContent(76, " ");
                        template.AddContent(77, context.Name);
                        template.CloseElement();
                    }));
                    item.AddAttribute(78, "DropDownListSettings", new RenderFragment(settings =>
                    {
                        settings.OpenComponent<DropDownListPopupSettings>(79);
                        settings.AddAttribute(80, "Height", "auto");
                        settings.CloseComponent();
                    }));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<int?>>(81);
                    item.AddAttribute(82, "For", (Expression<Func<int?>>)(() => ViewModel.TypeId));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                // No Template is given, so the Telerik form creates its default editor for the
                // Name property of the model. The asterisk in the label is text only; whether the
                // field is required depends on the validator.
                group.OpenComponent<FormItem>(83);
                group.AddAttribute(84, "ColSpan", 2);
                group.AddAttribute(85, "Field", "Name");
                group.AddAttribute(86, "LabelText", "Security Name *");
                group.CloseComponent();

                group.OpenComponent<FormItem>(87);
                group.AddAttribute(88, "ColSpan", 2);
                group.AddAttribute(89, "LabelText", "Security Description");
                group.AddAttribute(90, "Field", "SecurityDescription");
                // TextArea replaces the default single-line editor that the form would otherwise
                // create for this string property.
                group.AddAttribute(91, "EditorType", FormEditorType.TextArea);
                group.CloseComponent();

                group.OpenComponent<FormItem>(92);
                group.AddAttribute(93, "Field", "GLAccountId");
                group.AddAttribute(94, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(95, "<label class=\"k-label k-form-label\" for=\"glAccount\">G.L. Account *</label>");
                    item.OpenComponent<Autocomplete>(96);
                    // Both account pickers query the same route. The Inventory and Income flags
                    // set on each one tell the shared Autocomplete component which accounts to
                    // offer.
                    item.AddAttribute(97, "RouteEntity", "glAccount/security");
                    item.AddAttribute(98, "Id", "glAccount");
                    item.AddAttribute(99, "Inventory", true);
                    // Passes the current TypeId, so the account picker re-renders with the new
                    // security type whenever the type drop-down changes.
                    item.AddAttribute(100, "SecurityType", ViewModel.TypeId);
                    item.AddAttribute(101, "SelectedId", ViewModel.GLAccountId);
                    // GLAccountId is a non-nullable int, so this picker uses the SelectedId pair.
                    // The income picker below binds a nullable id through the SelectedIdNullable
                    // pair.
                    item.AddAttribute(102, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.GLAccountId = value));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<int>>(103);
                    item.AddAttribute(104, "For", (Expression<Func<int>>)(() => ViewModel.GLAccountId));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(105);
                group.AddAttribute(106, "Field", "IncomeGLAccountId");
                group.AddAttribute(107, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(108, "<label class=\"k-label k-form-label\" for=\"incomeGLAccount\">Income G.L. Account</label>");
                    item.OpenComponent<Autocomplete>(109);
                    item.AddAttribute(110, "RouteEntity", "glAccount/security");
                    item.AddAttribute(111, "Id", "incomeGLAccount");
                    item.AddAttribute(112, "Income", true);
                    // The income account may be left empty, because IncomeGLAccountId is int? and
                    // is bound through the nullable pair.
                    item.AddAttribute(113, "SelectedIdNullable", ViewModel.IncomeGLAccountId);
                    item.AddAttribute(114, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.IncomeGLAccountId = value));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<int?>>(115);
                    item.AddAttribute(116, "For", (Expression<Func<int?>>)(() => ViewModel.IncomeGLAccountId));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(117);
                group.AddAttribute(118, "Field", "CropYear");
                group.AddAttribute(119, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(120, "<label class=\"k-label k-form-label\" for=\"cropYear\">Crop Year</label>");
                    item.OpenComponent<TelerikNumericTextBox<short?>>(121);
                    // Crop year is optional (short?) and limited to the range 1900 through 2200.
                    // The bounds are cast to short to match the box's value type.
                    item.AddAttribute(122, "Min", (short)1900);
                    item.AddAttribute(123, "Max", (short)2200);
                    item.AddAttribute(124, "Placeholder", " ");
                    item.AddAttribute(125, "Id", "cropYear");
                    item.AddAttribute(126, "Value", ViewModel.CropYear);
                    item.AddAttribute(127, "ValueChanged", EventCallback.Factory.Create<short?>(this, value => ViewModel.CropYear = value));
                    item.AddAttribute(128, "ValueExpression", (Expression<Func<short?>>)(() => ViewModel.CropYear));
                    item.CloseComponent();
                    item.OpenComponent<TelerikValidationMessage<short?>>(129);
                    item.AddAttribute(130, "For", (Expression<Func<short?>>)(() => ViewModel.CropYear));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(131);
                group.AddAttribute(132, "Field", "UnitPrice");
                group.AddAttribute(133, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(134, "<label class=\"k-label k-form-label\" for=\"amount\">Unit Price</label>");
                    // Unit price is a non-nullable decimal with a minimum of 0. The box is never
                    // empty and starts from whatever UnitPrice holds.
                    item.OpenComponent<TelerikNumericTextBox<decimal>>(135);
                    item.AddAttribute(136, "Min", 0m);
                    item.AddAttribute(137, "Id", "amount");
                    item.AddAttribute(138, "Decimals", 4);
                    // C4 is a currency format with four decimals in the current culture. Under
                    // en-US, a value of 12.5 displays as $12.5000.
                    item.AddAttribute(139, "Format", "C4");
                    item.AddAttribute(140, "Value", ViewModel.UnitPrice);
                    item.AddAttribute(141, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ViewModel.UnitPrice = value));
                    item.AddAttribute(142, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.UnitPrice));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(143);
                group.AddAttribute(144, "ColSpan", 2);
                group.AddAttribute(145, "LabelText", "Unit Description");
                group.AddAttribute(146, "Field", "UnitDescription");
                group.AddAttribute(147, "EditorType", FormEditorType.TextArea);
                group.CloseComponent();

                group.OpenComponent<FormItem>(148);
                group.AddAttribute(149, "Field", "MaturityDate");
                group.AddAttribute(150, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(151, "<label class=\"k-label k-form-label\" for=\"maturityDate\">Maturity Date</label>");
                    item.OpenComponent<TelerikDatePicker<DateTime?>>(152);
                    item.AddAttribute(153, "Id", "maturityDate");
                    // Dates are shown and typed month first, so 03/04/2025 means March 4.
                    item.AddAttribute(154, "Format", "MM/dd/yyyy");
                    item.AddAttribute(155, "Value", ViewModel.MaturityDate);
                    item.AddAttribute(156, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.MaturityDate = value));
                    item.AddAttribute(157, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.MaturityDate));
                    item.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(158);
                group.AddAttribute(159, "Field", "MaxPrice");
                group.AddAttribute(160, "Template", new RenderFragment(item =>
                {
                    item.AddMarkupContent(161, "<label class=\"k-label k-form-label\" for=\"maxPrice\">Max Price</label>");
                    item.OpenComponent<TelerikNumericTextBox<decimal>>(162);
                    item.AddAttribute(163, "Min", 0m);
                    item.AddAttribute(164, "Id", "maxPrice");
                    item.AddAttribute(165, "Decimals", 4);
                    // Uses the same currency format and lower bound as unit price. No validation
                    // message is rendered for this field.
                    item.AddAttribute(166, "Format", "C4");
                    item.AddAttribute(167, "Value", ViewModel.MaxPrice);
                    item.AddAttribute(168, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => ViewModel.MaxPrice = value));
                    item.AddAttribute(169, "ValueExpression", (Expression<Func<decimal>>)(() => ViewModel.MaxPrice));
                    item.CloseComponent();
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();
            items.CloseElement();
        }));
        builder.AddAttribute(170, "FormButtons", new RenderFragment(buttons =>
        {
            buttons.OpenElement(171, "div");
            buttons.AddAttribute(172, "class", "modal-form-footer");
            buttons.OpenComponent<TelerikButton>(173);
            // Cancel hands the click straight to the view model's Close. Nothing here resets the
            // form or its EditContext.
            buttons.AddAttribute(174, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Close));
            buttons.AddAttribute(175, "Class", "primary-link");
            buttons.AddAttribute(176, "ChildContent", new RenderFragment(content => content.AddContent(177, "Cancel")));
            buttons.CloseComponent();
            // In edit mode there is a single Save button. In add mode there are two: Save and
            // Close, and Save and Add Another. Save and Save and Close both call
            // SaveAndCloseAsync. Only the add-mode pair calls SaveAndAnotherAsync.
            if (ViewModel.IsEdit)
            {
                buttons.OpenComponent<TelerikButton>(178);
                buttons.AddAttribute(179, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
                buttons.AddAttribute(180, "Rounded", "full");
                buttons.AddAttribute(181, "ThemeColor", "primary");
                buttons.AddAttribute(182, "ChildContent", new RenderFragment(content => content.AddContent(183, "Save")));
                buttons.CloseComponent();
            }
            else
            {
                buttons.OpenComponent<TelerikButton>(184);
                buttons.AddAttribute(185, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
                buttons.AddAttribute(186, "Rounded", "full");
                buttons.AddAttribute(187, "Class", "primary-transparent");
                buttons.AddAttribute(188, "ChildContent", new RenderFragment(content => content.AddContent(189, "Save and Close")));
                buttons.CloseComponent();
                buttons.OpenComponent<TelerikButton>(190);
                buttons.AddAttribute(191, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndAnotherAsync));
                buttons.AddAttribute(192, "Rounded", "full");
                buttons.AddAttribute(193, "ThemeColor", "primary");
                buttons.AddAttribute(194, "ChildContent", new RenderFragment(content => content.AddContent(195, "Save and Add Another")));
                buttons.CloseComponent();
            }
            buttons.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor can render the component once while LoadAsync is still awaiting, so the form may
    /// first appear with unloaded drop-down data. When the task completes, Blazor renders again
    /// with the loaded lists.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.LoadAsync();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Passes the view model plus the bound property and list property names as strings. Renaming
    /// TypeId or SecurityTypes on the view model requires updating these literals too, because the
    /// compiler doesn't check them.
    /// </summary>
    public void OnSecurityTypeDropDownChange(object valueId)
    {
        Shared.DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "TypeId", "SecurityTypes");
    }

    /// <summary>
    /// Works the same way as the security-type handler, but with DepartmentId and Departments. The
    /// strings must match the view-model property names exactly.
    /// </summary>
    public void OnDepartmentDropDownChange(object valueId)
    {
        Shared.DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, "DepartmentId", "Departments");
    }
}
