/*
 * Builds a report criteria form by hand on a render tree, with every value read from and written
 * back to the injected view model. While the view model reports loading, only a centred spinner is
 * drawn. After that, a Telerik form appears with department, officer and account pickers, a date
 * range and a summary/detail choice, followed by Cancel, Export and Run Report buttons. Each
 * input's change handler writes straight into the view model. The view model asks for re-renders
 * through a delegate and through its PropertyChanged event, both hooked up during initialisation.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

/// <summary>
/// Only users who satisfy the named authorization policy can reach this component.
/// </summary>
[Authorize(Policy = "CydeNexUser")]
public class MiscReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Filled in by dependency injection before OnInitializedAsync runs, which is why the default!
    /// initialiser only silences the nullable warning.
    /// </summary>
    [Inject] private MiscReportSelectionCriteriaViewModel ViewModel { get; set; } = default!;
    
    /// <summary>
    /// While InitializeAsync is pending, Blazor renders with IsLoading in effect, so the spinner
    /// branch shows. When this method completes, Blazor renders again and draws the form.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        
        // Hands the view model this component's re-render method, so it can refresh the screen
        // after work of its own.
        ViewModel.StateHasChanged = StateHasChanged;
        // Any property change raised by the view model triggers a re-render, since the form reads
        // every value from it. The handler is attached only after InitializeAsync, so changes made
        // during loading reach the screen through the render Blazor does when initialisation
        // finishes.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        
        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// Hands the shared helper the view model, the raw selected value, and the names of the
    /// property that holds the selection and the list it came from.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));

    /// <summary>
    /// Sequence numbers must increase in source order within each builder and stay fixed between
    /// renders so Blazor's diffing can match frames. Gaps such as 17 and 38 are harmless. Reusing
    /// or reordering numbers would make updates less efficient or mismatch components.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ViewModel.IsLoading)
        {
            // Returning early means the form and its EditContext are never built while loading.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            builder.OpenComponent<TelerikLoader>(2);
            // Always true here, because this branch runs only while IsLoading is set.
            builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
            builder.AddAttribute(4, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        builder.OpenComponent<TelerikForm>(5);
        builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(7, "Model", (object)ViewModel);
        builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
        // The Blazored validator runs FluentValidation rules against the form's EditContext, and
        // the TelerikValidationMessage under each field shows the results.
        builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(10);
            validation.CloseComponent();
        }));
        builder.AddAttribute(11, "FormItems", (RenderFragment)(items =>
        {
            items.OpenElement(12, "div");
            items.AddAttribute(13, "class", "modal-form-content");
            items.OpenElement(14, "label");
            items.AddAttribute(15, "class", "k-label k-form-label");
            // Report title taken from the view model.
            items.AddContent(16, ViewModel.Name);
            items.CloseElement();
            items.OpenComponent<FormGroup>(18);
            // A two-column grid: fields with ColSpan 2 take a full row, so Start and End Date
            // share one row and the summary choice sits alone in the first column below them.
            items.AddAttribute(19, "Columns", 2);
            items.AddAttribute(20, "ColumnSpacing", "15px");
            items.AddAttribute(21, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(22);
                group.AddAttribute(23, "Field", "DepartmentId");
                group.AddAttribute(24, "ColSpan", 2);
                group.AddAttribute(25, "Template", (RenderFragment)(field =>
                {
                    field.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
                    // The value type is int? so that null stands for no department, which the
                    // DefaultText shows as "(All)".
                    field.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                    field.AddAttribute(28, "Data", ViewModel.Departments);
                    field.AddAttribute(29, "TextField", "Name");
                    field.AddAttribute(30, "ValueField", "Id");
                    field.AddAttribute(31, "DefaultText", "(All)");
                    // OnChange is a separate callback from ValueChanged. It passes the selected
                    // value as object to the helper, while ValueChanged stores it.
                    field.AddAttribute(32, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                    // Each department item passes through the same helper as it renders, pairing
                    // with the OnChange handler above.
                    field.AddAttribute(33, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    field.AddAttribute(34, "Id", "department");
                    field.AddAttribute(35, "Value", ViewModel.DepartmentId);
                    // Creating the callback with this as receiver makes the component re-render
                    // after the assignment, as with every other callback here.
                    field.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    // Value, ValueChanged and ValueExpression together expand a two-way binding.
                    // The expression tells the EditContext which field this is, so validation
                    // state and messages land on DepartmentId.
                    field.AddAttribute(37, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    field.CloseComponent();
                    field.OpenComponent<TelerikValidationMessage<int?>>(39);
                    field.AddAttribute(40, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    field.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(42);
                group.AddAttribute(43, "Field", "OfficerId");
                group.AddAttribute(44, "ColSpan", 2);
                group.AddAttribute(45, "Template", (RenderFragment)(field =>
                {
                    field.AddMarkupContent(46, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
                    field.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(47);
                    // Also int?, so null means all officers.
                    field.AddAttribute(48, "Data", ViewModel.Officers);
                    field.AddAttribute(49, "TextField", "Name");
                    field.AddAttribute(50, "ValueField", "Id");
                    field.AddAttribute(51, "DefaultText", "(All)");
                    field.AddAttribute(52, "Id", "accountOfficer");
                    field.AddAttribute(53, "Value", ViewModel.OfficerId);
                    field.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
                    field.AddAttribute(55, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                    field.AddAttribute(56, "DropDownListSettings", (RenderFragment)(settings =>
                    {
                        settings.OpenComponent<DropDownListPopupSettings>(57);
                        // Lets the popup size itself to its items rather than using a fixed
                        // height.
                        settings.AddAttribute(58, "Height", "auto");
                        settings.CloseComponent();
                    }));
                    field.CloseComponent();
                    field.OpenComponent<TelerikValidationMessage<int?>>(60);
                    field.AddAttribute(61, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                    field.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(63);
                group.AddAttribute(64, "Field", "AccountId");
                group.AddAttribute(65, "ColSpan", 2);
                group.AddAttribute(66, "Template", (RenderFragment)(field =>
                {
                    field.AddMarkupContent(67, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
                    // Bound both ways on two properties: it can write AccountId and also write
                    // DepartmentId back, which changes the Department drop-down on the next
                    // render. OfficerId only flows into it.
                    field.OpenComponent<Autocomplete>(68);
                    field.AddAttribute(69, "RouteEntity", "account");
                    field.AddAttribute(70, "Id", "account");
                    field.AddAttribute(71, "OfficerId", ViewModel.OfficerId);
                    field.AddAttribute(72, "IgnoreStatus", (bool?)true);
                    field.AddAttribute(73, "Placeholder", "(All)");
                    field.AddAttribute(74, "SelectedId", ViewModel.AccountId);
                    // AccountId is a non-nullable int, so the callback and validation message
                    // below use int rather than int?.
                    field.AddAttribute(75, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                    field.AddAttribute(76, "DepartmentId", ViewModel.DepartmentId);
                    field.AddAttribute(77, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    field.CloseComponent();
                    // The generic type must match AccountId's int type for the For expression to
                    // compile.
                    field.OpenComponent<TelerikValidationMessage<int>>(79);
                    field.AddAttribute(80, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
                    field.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(82);
                group.AddAttribute(83, "Field", "StartDate");
                group.AddAttribute(84, "Template", (RenderFragment)(field =>
                {
                    field.AddMarkupContent(85, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
                    field.OpenComponent<TelerikDatePicker<DateTime?>>(86);
                    // Shows dates in month/day/year order; the bound value stays a nullable
                    // DateTime, with null when cleared.
                    field.AddAttribute(87, "Format", "MM/dd/yyyy");
                    field.AddAttribute(88, "Id", "startDate");
                    field.AddAttribute(89, "Value", ViewModel.StartDate);
                    field.AddAttribute(90, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.StartDate = value));
                    field.AddAttribute(91, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                    field.CloseComponent();
                    field.OpenComponent<TelerikValidationMessage<DateTime?>>(93);
                    field.AddAttribute(94, "For", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
                    field.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(96);
                group.AddAttribute(97, "Field", "EndDate");
                group.AddAttribute(98, "Template", (RenderFragment)(field =>
                {
                    field.AddMarkupContent(99, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
                    // Same setup as Start Date; any rule relating the two dates comes from the
                    // validator, not from this picker.
                    field.OpenComponent<TelerikDatePicker<DateTime?>>(100);
                    field.AddAttribute(101, "Format", "MM/dd/yyyy");
                    field.AddAttribute(102, "Id", "endDate");
                    field.AddAttribute(103, "Value", ViewModel.EndDate);
                    field.AddAttribute(104, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.EndDate = value));
                    field.AddAttribute(105, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                    field.CloseComponent();
                    field.OpenComponent<TelerikValidationMessage<DateTime?>>(107);
                    field.AddAttribute(108, "For", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
                    field.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(110);
                group.AddAttribute(111, "Field", "IsSummary");
                group.AddAttribute(112, "Template", (RenderFragment)(field =>
                {
                    // Each option maps to a bool, so the choice is stored directly in IsSummary;
                    // this item has no label of its own.
                    field.OpenComponent<TelerikRadioGroup<MiscReportSummaryOption, bool>>(113);
                    field.AddAttribute(114, "Data", ViewModel.SummaryOptions);
                    field.AddAttribute(115, "Layout", RadioGroupLayout.Horizontal);
                    field.AddAttribute(116, "Value", ViewModel.IsSummary);
                    field.AddAttribute(117, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => ViewModel.IsSummary = value));
                    field.AddAttribute(118, "ValueExpression", (Expression<Func<bool>>)(() => ViewModel.IsSummary));
                    field.CloseComponent();
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();
            items.CloseElement();
        }));
        builder.AddAttribute(119, "FormButtons", (RenderFragment)(buttons =>
        {
            buttons.OpenElement(120, "div");
            buttons.AddAttribute(121, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(122);
            // Cancel is synchronous, so it is wrapped as an Action.
            buttons.AddAttribute(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
            buttons.AddAttribute(124, "Class", "primary-link");
            buttons.AddAttribute(125, "ChildContent", (RenderFragment)(content => content.AddContent(126, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(128);
            // Export and Run Report return tasks, so the EventCallback awaits them and re-renders
            // once they finish.
            buttons.AddAttribute(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.ExportReport)));
            buttons.AddAttribute(130, "Rounded", "full");
            buttons.AddAttribute(131, "Class", "primary-transparent");
            // Export and Run Report share the CanRun flag, while Cancel has no Enabled setting and
            // so stays clickable.
            buttons.AddAttribute(132, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(133, "ChildContent", (RenderFragment)(content => content.AddContent(134, "Export")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(136);
            buttons.AddAttribute(137, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
            buttons.AddAttribute(138, "Rounded", "full");
            buttons.AddAttribute(139, "ThemeColor", "primary");
            buttons.AddAttribute(140, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(141, "ChildContent", (RenderFragment)(content => content.AddContent(142, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }));
        // Closes the TelerikForm opened in the non-loading branch, so both branches leave the
        // builder balanced.
        builder.CloseComponent();
    }
}
