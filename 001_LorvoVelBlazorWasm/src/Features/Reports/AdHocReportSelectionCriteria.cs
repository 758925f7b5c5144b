/*
 * Renders an ad hoc report criteria form as a hand-written render tree rather than Razor markup,
 * and binds every field to an injected view model. Startup awaits the view model's initialization
 * and then re-renders on each PropertyChanged it raises. While IsLoading is true only a centered
 * loader is drawn. Otherwise a TelerikForm validated by FluentValidation shows department,
 * officer, account, farm, date range, report type and external recipient inputs, plus Cancel,
 * Export and Run Report buttons. Each input writes back through a ValueChanged-style callback, and
 * the account and farm autocompletes receive the current officer, department and account ids as
 * parameters.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

// Needs to use Policy or Role (not both)
[Authorize(Policy = "CydeNexUser")]
public class AdHocReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// The view model comes from dependency injection and holds all form state, so BuildRenderTree
    /// reads it directly and keeps no copy of its own.
    /// </summary>
    [Inject]
    private AdHocReportSelectionCriteriaViewModel ViewModel { get; set; }   
    
    /// <summary>
    /// If InitializeAsync does not finish synchronously, Blazor renders once at that await, which
    /// is when the IsLoading loader branch can appear.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();

        // Re-renders on every view model property change, including changes the view model raises
        // on its own outside this component's event callbacks, which would otherwise not refresh
        // the UI; the subscription is made only after initialization has been awaited.
        ViewModel.PropertyChanged += (_, _) =>
        {
            StateHasChanged();
        };

        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returns early so the form is not built at all while loading; the form's sequence numbers
        // start at 5 so they stay distinct from this branch within the same builder.
        if (ViewModel.IsLoading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            builder.OpenComponent<TelerikLoader>(2);
            // Always true at this point, because this branch runs only while IsLoading is set.
            builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
            builder.AddAttribute(4, "Size", "lg");
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // Sequence numbers here must stay constant per call site, because Blazor's diffing matches
        // frames by them across renders.
        builder.OpenComponent<TelerikForm>(5);
        builder.AddAttribute(6, "ButtonsLayout", (object)FormButtonsLayout.Stretch);
        builder.AddAttribute(7, "Model", (object)ViewModel);
        builder.AddAttribute(8, "EditContext", (object)ViewModel.EditContext);
        // Places the Blazored FluentValidationValidator in the form's validation slot, so
        // validating the EditContext runs FluentValidation rules for the view model.
        builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
        // Method groups converted to RenderFragment, so each slot is rendered by its own method
        // with its own builder and its own sequence numbering starting at 0.
        builder.AddAttribute(10, "FormItems", (RenderFragment)RenderFormItems);
        builder.AddAttribute(11, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();
    }

    private void RenderFormItems(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-content");
        builder.OpenElement(2, "label");
        builder.AddAttribute(3, "class", "k-label k-form-label");
        // The form heading shows the view model's Name.
        builder.AddContent(4, ViewModel.Name);
        builder.CloseElement();
        builder.OpenComponent<FormGroup>(5);
        // In a two-column group, items with ColSpan 2 fill a whole row, and the start and end date
        // items, which set no ColSpan, sit side by side.
        builder.AddAttribute(6, "Columns", 2);
        builder.AddAttribute(7, "ColumnSpacing", "15px");
        builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderFormGroupItems);
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderFormGroupItems(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormItem>(0);
        // Field must match the view model property name for the form item to line up with the
        // bound value and its validation.
        builder.AddAttribute(1, "Field", "DepartmentId");
        builder.AddAttribute(2, "ColSpan", 2);
        builder.AddAttribute(3, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
            // The department list is typed as BankDto with an int? value, so null means no
            // department is chosen.
            template.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
            template.AddAttribute(2, "Data", ViewModel.Departments);
            template.AddAttribute(3, "TextField", "Name");
            template.AddAttribute(4, "ValueField", "Id");
            // Change handling and item rendering both go through DropDownDisableHelper; the item
            // render hook lets the helper adjust how each entry is drawn.
            template.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            template.AddAttribute(6, "OnItemRender",
                new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
            template.AddAttribute(7, "Id", "department");
            template.AddAttribute(8, "Value", ViewModel.DepartmentId);
            // Writes the selection back to the view model, and the ValueExpression on the next
            // line gives Blazor the field identity that the validation message's For expression
            // must match.
            template.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            template.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<int?>>(11);
            template.AddAttribute(12, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(4);
        builder.AddAttribute(5, "Field", "OfficerId");
        builder.AddAttribute(6, "ColSpan", 2);
        builder.AddAttribute(7, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
            template.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
            template.AddAttribute(2, "Data", ViewModel.Officers);
            template.AddAttribute(3, "TextField", "Name");
            template.AddAttribute(4, "ValueField", "Id");
            // A null OfficerId is displayed as "(All)".
            template.AddAttribute(5, "DefaultText", "(All)");
            template.AddAttribute(6, "Id", "accountOfficer");
            template.AddAttribute(7, "Value", ViewModel.OfficerId);
            template.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
            template.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
            // Auto height lets the popup size itself to the officer list rather than use a fixed
            // height.
            template.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddAttribute(1, "Height", "auto");
                settings.CloseComponent();
            }));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<int?>>(11);
            template.AddAttribute(12, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(8);
        builder.AddAttribute(9, "Field", "AccountId");
        builder.AddAttribute(10, "ColSpan", 2);
        builder.AddAttribute(11, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
            template.OpenComponent<Autocomplete>(1);
            template.AddAttribute(2, "RouteEntity", "account");
            template.AddAttribute(3, "Id", "account");
            // OfficerId and DepartmentId are re-sent on every render, so the account autocomplete
            // always receives the current officer and department.
            template.AddAttribute(4, "OfficerId", (object)ViewModel.OfficerId);
            template.AddAttribute(5, "IgnoreStatus", (object)(bool?)true);
            template.AddAttribute(6, "Placeholder", "(All)");
            // The account id is a non-nullable int here, unlike the farm's SelectedIdNullable
            // below.
            template.AddAttribute(7, "SelectedId", ViewModel.AccountId);
            template.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
            template.AddAttribute(9, "DepartmentId", (object)ViewModel.DepartmentId);
            // The autocomplete can push a department back into the view model, so choosing an
            // account can change the department dropdown above.
            template.AddAttribute(10, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(12);
        builder.AddAttribute(13, "Field", "FarmId");
        builder.AddAttribute(14, "ColSpan", 2);
        // Enabled follows the view model's FarmsEnabled, which is re-read on each render triggered
        // by PropertyChanged.
        builder.AddAttribute(15, "Enabled", ViewModel.FarmsEnabled);
        builder.AddAttribute(16, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>");
            template.OpenComponent<Autocomplete>(1);
            template.AddAttribute(2, "RouteEntity", "farm");
            template.AddAttribute(3, "Id", "farm");
            template.AddAttribute(4, "Placeholder", "(All)");
            // The chosen account is passed as int? so the farm autocomplete gets the current
            // account on each render.
            template.AddAttribute(5, "AccountId", (object)(int?)ViewModel.AccountId);
            template.AddAttribute(6, "SelectedIdNullable", (object)ViewModel.FarmId);
            // Farm selection is nullable, so clearing it stores null rather than a default id.
            template.AddAttribute(7, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.FarmId = value));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<int?>>(8);
            template.AddAttribute(9, "For", (Expression<Func<int?>>)(() => ViewModel.FarmId));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        // No ColSpan, so this and the end date take one column each in the two-column group.
        builder.OpenComponent<FormItem>(17);
        builder.AddAttribute(18, "Field", "StartDate");
        builder.AddAttribute(19, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"startDate\">Start Date</label>");
            template.OpenComponent<TelerikDatePicker<DateTime?>>(1);
            // Dates are shown and typed as month/day/year.
            template.AddAttribute(2, "Format", "MM/dd/yyyy");
            template.AddAttribute(3, "Id", "startDate");
            template.AddAttribute(4, "Value", ViewModel.StartDate);
            template.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.StartDate = value));
            template.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<DateTime?>>(7);
            template.AddAttribute(8, "For", (Expression<Func<DateTime?>>)(() => ViewModel.StartDate));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(20);
        builder.AddAttribute(21, "Field", "EndDate");
        builder.AddAttribute(22, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>");
            template.OpenComponent<TelerikDatePicker<DateTime?>>(1);
            template.AddAttribute(2, "Format", "MM/dd/yyyy");
            template.AddAttribute(3, "Id", "endDate");
            template.AddAttribute(4, "Value", ViewModel.EndDate);
            template.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, value => ViewModel.EndDate = value));
            template.AddAttribute(6, "ValueExpression", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<DateTime?>>(7);
            template.AddAttribute(8, "For", (Expression<Func<DateTime?>>)(() => ViewModel.EndDate));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(23);
        builder.AddAttribute(24, "Field", "SelectedReportTypes");
        builder.AddAttribute(25, "ColSpan", 2);
        builder.AddAttribute(26, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"reportTypes\">Report Type</label>");
            template.OpenComponent<TelerikMultiSelect<LookupDto, int>>(1);
            template.AddAttribute(2, "Data", ViewModel.ReportTypes);
            template.AddAttribute(3, "ValueField", "Id");
            template.AddAttribute(4, "TextField", "Name");
            template.AddAttribute(5, "Placeholder", "Select Report Types");
            // Commits of the report type selection trigger validation of the whole form, not just
            // this field.
            template.AddAttribute(6, "OnChange", EventCallback.Factory.Create<object>(this, OnSelectedReportTypesChange));
            template.AddAttribute(7, "Id", "reportTypes");
            template.AddAttribute(8, "Width", "100%");
            template.AddAttribute(9, "Value", ViewModel.SelectedReportTypes);
            // The multiselect hands back a List<int> of selected Ids, which replaces the view
            // model's list.
            template.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => ViewModel.SelectedReportTypes = value));
            template.AddAttribute(11, "ValueExpression", (Expression<Func<List<int>>>)(() => ViewModel.SelectedReportTypes));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<List<int>>>(12);
            template.AddAttribute(13, "For", (Expression<Func<List<int>>>)(() => ViewModel.SelectedReportTypes));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(27);
        builder.AddAttribute(28, "Field", "SelectedRecipients");
        builder.AddAttribute(29, "ColSpan", 2);
        // Enabled follows the view model's ExternalRecipientsIsEnabled.
        builder.AddAttribute(30, "Enabled", ViewModel.ExternalRecipientsIsEnabled);
        builder.AddAttribute(31, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"externalRecipients\">External Recipients</label>");
            template.OpenComponent<TelerikMultiSelect<AutocompleteItemDto, int>>(1);
            template.AddAttribute(2, "Data", ViewModel.ExternalRecipients);
            template.AddAttribute(3, "ValueField", "Id");
            // Recipients are listed by DisplayValue and stored by Id.
            template.AddAttribute(4, "TextField", "DisplayValue");
            template.AddAttribute(5, "Placeholder", "Select External Recipient");
            template.AddAttribute(6, "Id", "externalRecipients");
            template.AddAttribute(7, "Width", "100%");
            template.AddAttribute(8, "Value", ViewModel.SelectedRecipients);
            template.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<List<int>>(this, value => ViewModel.SelectedRecipients = value));
            template.AddAttribute(10, "ValueExpression", (Expression<Func<List<int>>>)(() => ViewModel.SelectedRecipients));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<List<int>>>(11);
            template.AddAttribute(12, "For", (Expression<Func<List<int>>>)(() => ViewModel.SelectedRecipients));
            template.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Cancel is always enabled, while Export and Run Report are both enabled only while CanRun is
    /// true.
    /// </summary>
    private void RenderFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(2);
        // Creating the callback with this as receiver makes the component re-render after the
        // handler finishes.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
        builder.AddAttribute(4, "Class", "primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(6);
        // Export and Run Report call separate view model methods but share the same CanRun
        // condition.
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
        builder.AddAttribute(8, "Rounded", "full");
        builder.AddAttribute(9, "Class", "primary-transparent");
        builder.AddAttribute(10, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Export")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(12);
        builder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
        builder.AddAttribute(14, "Rounded", "full");
        builder.AddAttribute(15, "ThemeColor", "primary");
        builder.AddAttribute(16, "Enabled", ViewModel.CanRun);
        builder.AddAttribute(17, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Property names are passed via nameof, so renaming DepartmentId or Departments updates these
    /// strings along with them.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId),
            nameof(ViewModel.Departments));
    }

    private void OnSelectedReportTypesChange()
    {
        // Validating the full EditContext refreshes every validation message, so rules that depend
        // on the chosen report types can show or clear their messages on other fields.
        ViewModel.EditContext.Validate();
    }
}
