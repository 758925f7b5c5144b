/*
 * Renders the cash statement selection form in code rather than Razor markup, binding every field
 * to an injected view model that holds the state. After the view model initializes, the component
 * shows a loader while it reports loading, then a Telerik form. The form has an account drop-down,
 * start and end date pickers, and Cancel and Run Report buttons. Input changes are written
 * straight into the view model, and button clicks call its methods.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.Shared.Dtos.AccountDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.CashStatement;

public class CashStatementSelectionCriteria : ComponentBase
{
    [Inject] private CustomerPortalCashStatementSelectionCriteriaViewModel ViewModel { get; set; } = null!;
    
    protected override async Task OnInitializedAsync()
    {
        // Passing StateHasChanged lets the view model ask this component to re-render when its own
        // state changes, such as when loading finishes.
        await ViewModel.InitializeAsync(StateHasChanged);
        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The loader branch returns early, so the form is not built until loading ends. Its
        // sequence numbers (0–4) differ from the form's (5–11), so the renderer's diff treats the
        // two branches as distinct frames.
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
        builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(7, "Model", (object)ViewModel);
        // The form uses the view model's EditContext, so validation state lives with the view
        // model rather than with this component.
        builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
        // FluentValidationValidator connects the FluentValidation rules for the model to the
        // form's EditContext, so field messages and form validity come from those rules.
        builder.AddAttribute(9, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(0);
            validation.CloseComponent();
        }));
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
        builder.AddContent(4, ViewModel.Name);
        builder.CloseElement();
        builder.OpenComponent<FormGroup>(5);
        builder.AddAttribute(6, "Columns", 2);
        builder.AddAttribute(7, "ColumnSpacing", "15px");
        // Nested RenderFragments get their own builder, so their sequence numbers start again at 0
        // without clashing with the outer ones.
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
        {
            group.OpenComponent<FormItem>(0);
            // The Field strings must match view model property names for the form item to link to
            // the right field.
            group.AddAttribute(1, "Field", "AccountId");
            group.AddAttribute(2, "ColSpan", 2);
            group.AddAttribute(3, "Template", (RenderFragment)RenderAccountTemplate);
            group.CloseComponent();

            group.OpenComponent<FormItem>(4);
            group.AddAttribute(5, "Field", "StartDate");
            group.AddAttribute(6, "ColSpan", 2);
            // Both date items follow DatesIsEnabled, so the view model controls when dates can be
            // edited.
            group.AddAttribute(7, "Enabled", ViewModel.DatesIsEnabled);
            // Each date item passes its current value, a setter and an expression for the same
            // property, so one template serves both the start and end dates.
            group.AddAttribute(8, "Template", (RenderFragment)(template => RenderDateTemplate(template,
                "<label class=\"k-label k-form-label\" for=\"startDate\">Beginning Date</label>",
                "startDate",
                ViewModel.StartDate,
                value => ViewModel.StartDate = value,
                () => ViewModel.StartDate)));
            group.CloseComponent();

            group.OpenComponent<FormItem>(9);
            group.AddAttribute(10, "Field", "EndDate");
            group.AddAttribute(11, "ColSpan", 2);
            group.AddAttribute(12, "Enabled", ViewModel.DatesIsEnabled);
            group.AddAttribute(13, "Template", (RenderFragment)(template => RenderDateTemplate(template,
                "<label class=\"k-label k-form-label\" for=\"endDate\">End Date</label>",
                "endDate",
                ViewModel.EndDate,
                value => ViewModel.EndDate = value,
                () => ViewModel.EndDate)));
            group.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void RenderAccountTemplate(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>");
        builder.OpenComponent<TelerikDropDownList<AccountOutDto, int>>(1);
        builder.AddAttribute(2, "Data", ViewModel.Accounts);
        builder.AddAttribute(3, "DefaultText", "(Select)");
        builder.AddAttribute(4, "TextField", "AccountName");
        builder.AddAttribute(5, "ValueField", "Id");
        // Value, ValueChanged and ValueExpression together make a two-way binding. The expression
        // identifies the field so validation messages attach to AccountId.
        builder.AddAttribute(6, "Value", ViewModel.AccountId);
        builder.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
        builder.AddAttribute(8, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.AccountId));
        builder.AddAttribute(9, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(0);
            settings.AddAttribute(1, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<int>>(10);
        // The same AccountId expression as the drop-down makes this message show that field's
        // validation errors.
        builder.AddAttribute(11, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds a label and date picker with its validation message. The picker shows MM/dd/yyyy, and
    /// a null value leaves it empty.
    /// </summary>
    private void RenderDateTemplate(RenderTreeBuilder builder, string labelMarkup, string id, DateTime? value,
        Action<DateTime?> setValue, Expression<Func<DateTime?>> valueExpression)
    {
        builder.AddMarkupContent(0, labelMarkup);
        builder.OpenComponent<TelerikDatePicker<DateTime?>>(1);
        builder.AddAttribute(2, "Format", "MM/dd/yyyy");
        builder.AddAttribute(3, "Id", id);
        builder.AddAttribute(4, "Value", value);
        // Creating the callback with this as receiver makes the component re-render after setValue
        // writes the new date to the view model.
        builder.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<DateTime?>(this, setValue));
        // The expression is reused for the validation message, so the picker and the message point
        // to the same field.
        builder.AddAttribute(6, "ValueExpression", valueExpression);
        builder.CloseComponent();
        builder.OpenComponent<TelerikValidationMessage<DateTime?>>(7);
        builder.AddAttribute(8, "For", valueExpression);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the footer buttons. Cancel wraps the view model's synchronous method in an Action,
    /// while Run Report wraps an async Func&lt;Task&gt; that the callback awaits.
    /// </summary>
    private void RenderFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(2);
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
        builder.AddAttribute(4, "Class", "primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Cancel")));
        builder.CloseComponent();

        builder.OpenComponent<TelerikButton>(6);
        builder.AddAttribute(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
        builder.AddAttribute(8, "Rounded", "full");
        builder.AddAttribute(9, "ThemeColor", "primary");
        // Run Report is disabled until the view model reports that an account is selected.
        builder.AddAttribute(10, "Enabled", ViewModel.AccountIsSelected);
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(content => content.AddContent(0, "Run Report")));
        builder.CloseComponent();

        builder.CloseElement();
    }
}
