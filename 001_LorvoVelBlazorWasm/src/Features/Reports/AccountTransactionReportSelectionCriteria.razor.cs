/*
 * Builds the selection form for the account transaction report by hand with RenderTreeBuilder
 * instead of markup, and binds every input to an injected view model. While the view model reports
 * IsLoading, only a centred loader is drawn. Otherwise a TelerikForm is drawn with
 * FluentValidation, six field templates and a footer of buttons. Each input writes back through
 * ValueChanged-style callbacks, and a PropertyChanged subscription made after initialization
 * re-renders the component whenever the view model changes. The fields depend on each other:
 * officer and department values go into the account lookup, the account goes into the farm lookup,
 * and CanRun gates both report actions.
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

[Authorize(Policy = "CydeNexUser")]
public class AccountTransactionReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Holds all form state, the lookup lists and the Cancel, Export and Run actions. This
    /// component only reads and writes its properties, so every binding below points here.
    /// </summary>
    [Inject] AccountTransactionReportSelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// Sequence numbers must stay fixed for each source position so the renderer's diff can match
    /// frames between renders. A new call needs its own constant that does not reuse any value
    /// already in this component.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning early means the form, its EditContext and its validator are not in the tree at
        // all while loading. The form is built fresh once IsLoading turns false.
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

        // The form gets both the view model as Model and the view model's own EditContext.
        // Validation messages and the FluentValidation validator therefore work against the same
        // EditContext that the view model holds.
        builder.OpenComponent<TelerikForm>(5);
        builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(7, "Model", (object)ViewModel);
        builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(10);
            validation.CloseComponent();
        }));
        // The form items use sequence 11, while the buttons fragment takes 125. The numbers 12 to
        // 124 are used inside the item templates.
        builder.AddAttribute(11, "FormItems", (RenderFragment)RenderFormItems);
        builder.AddAttribute(125, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();
    }

    private void RenderFormItems(RenderTreeBuilder builder)
    {
        // The label shows ViewModel.Name above a two-column group. Fields with ColSpan 2 take a
        // full row, so only the two date pickers share a row.
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "modal-form-content");
        builder.OpenElement(14, "label");
        builder.AddAttribute(15, "class", "k-label k-form-label");
        builder.AddContent(16, ViewModel.Name);
        builder.CloseElement();
        builder.OpenComponent<FormGroup>(18);
        builder.AddAttribute(19, "Columns", 2);
        builder.AddAttribute(20, "ColumnSpacing", "15px");
        builder.AddAttribute(21, "ChildContent", (RenderFragment)RenderFormGroupItems);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderFormGroupItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormItem>(22);
        builder.AddAttribute(23, "Field", "DepartmentId");
        builder.AddAttribute(24, "ColSpan", 2);
        builder.AddAttribute(25, "Template", (RenderFragment)RenderDepartmentField);
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(41);
        builder.AddAttribute(42, "Field", "OfficerId");
        builder.AddAttribute(43, "ColSpan", 2);
        builder.AddAttribute(44, "Template", (RenderFragment)RenderOfficerField);
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(62);
        builder.AddAttribute(63, "Field", "AccountId");
        builder.AddAttribute(64, "ColSpan", 2);
        builder.AddAttribute(65, "Template", (RenderFragment)RenderAccountField);
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(81);
        builder.AddAttribute(82, "Field", "FarmId");
        builder.AddAttribute(83, "ColSpan", 2);
        // The farm item is enabled only when ViewModel.AccountSelected is true, because the farm
        // lookup is narrowed by the chosen account.
        builder.AddAttribute(84, "Enabled", ViewModel.AccountSelected);
        builder.AddAttribute(85, "Template", (RenderFragment)RenderFarmField);
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(98);
        builder.AddAttribute(99, "Field", "StartDate");
        builder.AddAttribute(100, "Template", (RenderFragment)RenderStartDateField);
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(112);
        builder.AddAttribute(113, "Field", "EndDate");
        builder.AddAttribute(114, "Template", (RenderFragment)RenderEndDateField);
        builder.CloseComponent();
    }

    /// <summary>
    /// The dropdown list is typed to BankDto but is filled from ViewModel.Departments and shows the
    /// Name and Id members. ValueChanged stores the new value. OnChange also passes the value, with
    /// the property path and the lookup name, to DropDownDisableHelper.
    /// </summary>
    private void RenderDepartmentField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
        builder.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
        builder.AddAttribute(28, "Data", ViewModel.Departments);
        builder.AddAttribute(29, "TextField", "Name");
        builder.AddAttribute(30, "ValueField", "Id");
        builder.AddAttribute(31, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        builder.AddAttribute(32, "OnItemRender",
            (Action<DropDownListItemRenderEventArgs<BankDto>>)DropDownDisableHelper.OnDropDownItemRender<BankDto>);
        builder.AddAttribute(33, "Id", "department");
        builder.AddAttribute(34, "Value", ViewModel.DepartmentId);
        builder.AddAttribute(35, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        // ValueExpression (and For on the validation message) gives the EditContext a field
        // identifier for DepartmentId. Without it, validation messages for this field cannot be
        // linked to the input.
        builder.AddAttribute(36, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<int?>>(38);
        builder.AddAttribute(39, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        builder.CloseComponent();
    }

    private void RenderOfficerField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(45, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(46);
        builder.AddAttribute(47, "Data", ViewModel.Officers);
        builder.AddAttribute(48, "TextField", "Name");
        builder.AddAttribute(49, "ValueField", "Id");
        // No officer is required. When OfficerId is null, the list shows "(All)" as its default
        // text.
        builder.AddAttribute(50, "DefaultText", "(All)");
        builder.AddAttribute(51, "Id", "accountOfficer");
        builder.AddAttribute(52, "Value", ViewModel.OfficerId);
        builder.AddAttribute(53, "ValueChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
        builder.AddAttribute(54, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        builder.AddAttribute(55, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(56);
            // A popup height of "auto" lets the list grow to fit the officer entries instead of
            // using a fixed height.
            settings.AddAttribute(57, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<int?>>(59);
        builder.AddAttribute(60, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
        builder.CloseComponent();
    }

    private void RenderAccountField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(66, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
        builder.OpenComponent<Autocomplete>(67);
        builder.AddAttribute(68, "RouteEntity", "account");
        builder.AddAttribute(69, "Id", "account");
        // The current OfficerId and DepartmentId are passed into the account Autocomplete as
        // parameters. IgnoreStatus is set to true, boxed as a nullable bool.
        builder.AddAttribute(70, "OfficerId", (object)ViewModel.OfficerId);
        builder.AddAttribute(71, "IgnoreStatus", (object)(bool?)true);
        builder.AddAttribute(72, "Placeholder", "(All)");
        // AccountId is a non-nullable int, unlike the other ids. That is why this binding uses
        // SelectedId with EventCallback<int> and its validation message is typed to int.
        builder.AddAttribute(73, "SelectedId", ViewModel.AccountId);
        builder.AddAttribute(74, "SelectedIdChanged",
            EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
        builder.AddAttribute(75, "DepartmentId", (object)ViewModel.DepartmentId);
        // The Autocomplete can write back a department through DepartmentIdChanged. Picking an
        // account can therefore change the department dropdown shown above.
        builder.AddAttribute(76, "DepartmentIdChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<int>>(78);
        builder.AddAttribute(79, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
        builder.CloseComponent();
    }

    private void RenderFarmField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(86, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>");
        builder.OpenComponent<Autocomplete>(87);
        builder.AddAttribute(88, "RouteEntity", "farm");
        builder.AddAttribute(89, "Id", "farm");
        builder.AddAttribute(90, "Placeholder", "(All)");
        // The account id is cast to int? to match the farm Autocomplete's parameter. FarmId stays
        // nullable, so a cleared farm becomes null and the placeholder "(All)" shows again.
        builder.AddAttribute(91, "AccountId", (object)(int?)ViewModel.AccountId);
        builder.AddAttribute(92, "SelectedIdNullable", (object)ViewModel.FarmId);
        builder.AddAttribute(93, "SelectedIdNullableChanged",
            EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<int?>>(95);
        builder.AddAttribute(96, "For", (Expression<Func<int?>>)(() => ViewModel.FarmId));
        builder.CloseComponent();
    }

    private void RenderStartDateField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(101, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
        // Both date pickers are typed to DateTime?, so either date may be empty. They display in
        // month/day/four-digit-year order, and any rule comparing start with end lives in the
        // validator.
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(102);
        builder.AddAttribute(103, "Format", "MM/dd/yyyy");
        builder.AddAttribute(104, "Id", "startDate");
        builder.AddAttribute(105, "Value", ViewModel.StartDate);
        builder.AddAttribute(106, "ValueChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.StartDate = value));
        builder.AddAttribute(107, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<DateTime?>>(109);
        builder.AddAttribute(110, "For", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
        builder.CloseComponent();
    }

    private void RenderEndDateField(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(115, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(116);
        builder.AddAttribute(117, "Format", "MM/dd/yyyy");
        builder.AddAttribute(118, "Id", "endDate");
        builder.AddAttribute(119, "Value", ViewModel.EndDate);
        builder.AddAttribute(120, "ValueChanged",
            EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.EndDate = value));
        builder.AddAttribute(121, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<DateTime?>>(123);
        builder.AddAttribute(124, "For", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
        builder.CloseComponent();
    }

    private void RenderFormButtons(RenderTreeBuilder builder)
    {
        // Callbacks made with this as the receiver make the component re-render after the view
        // model's handler finishes. The PropertyChanged subscription can also re-render it.
        builder.OpenElement(126, "div");
        builder.AddAttribute(127, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(128);
        // Cancel is always enabled. Export and Run Report are enabled only while ViewModel.CanRun
        // is true.
        builder.AddAttribute(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
        builder.AddAttribute(130, "Class", "primary-link");
        builder.AddAttribute(131, "ChildContent", (RenderFragment)(content => content.AddContent(132, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(134);
        builder.AddAttribute(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
        builder.AddAttribute(136, "Rounded", "full");
        builder.AddAttribute(137, "Class", "primary-transparent");
        builder.AddAttribute(138, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(139, "ChildContent", (RenderFragment)(content => content.AddContent(140, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(142);
        builder.AddAttribute(143, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(144, "Rounded", "full");
        builder.AddAttribute(145, "ThemeColor", "primary");
        builder.AddAttribute(146, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(147, "ChildContent", (RenderFragment)(content => content.AddContent(148, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // InitializeAsync is awaited before the PropertyChanged handler is attached. Changes made
        // during initialization therefore do not go through the handler, and the framework
        // re-renders on its own once OnInitializedAsync finishes. If IsLoading is already true
        // when the first await yields, the framework's intermediate render shows the loader.
        await ViewModel.InitializeAsync();
        // From here on, every property change on the view model, including a change to IsLoading
        // or CanRun, asks for a new render of this component.
        ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Runs on the dropdown's OnChange, in addition to the ValueChanged assignment. It passes the
    /// view model and the chosen value, along with the names "DepartmentId" and "Departments", to
    /// DropDownDisableHelper.OnDropDownChange. Renaming either property in the view model requires
    /// changing these strings too.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId) => 
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, valuePropertyPath: "DepartmentId", lookupName: "Departments");
}
