/*
 * Renders the grain inventory selection form as a hand-built Blazor render tree bound to an
 * injected view model. On initialization the view model is loaded and given this component's
 * StateHasChanged so it can ask for re-renders itself. While the view model reports loading, only
 * a centered spinner is drawn. Otherwise a Telerik form shows an account dropdown, a crop-year
 * dropdown and Cancel and Run Report buttons, with FluentValidation checking the model through the
 * view model's EditContext.
 */
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using FluentValidation;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.GrainInventory;

public class GrainInventorySelectionCriteria : ComponentBase
{
    [Inject]
    private CustomerPortalGrainInventorySelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// The view model gets StateHasChanged as a callback, so changes it makes later, such as
    /// finishing its load, can trigger a new render.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync(StateHasChanged);
        await base.OnInitializedAsync();
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        switch (ViewModel.IsLoading)
        {
            // This branch uses sequence numbers 0 to 4 and the form branch uses 10 to 17, so the
            // renderer's diff treats spinner and form as distinct frames when IsLoading flips.
            case true:
            {
                __builder.OpenElement(0, "div");
                __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                __builder.OpenComponent<TelerikLoader>(2);
                __builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
                __builder.AddAttribute(4, "Size", "lg");
                __builder.CloseComponent();
                __builder.CloseElement();
                break;
            }
            default:
            {
                __builder.OpenComponent<TelerikForm>(10);
                __builder.AddAttribute(11, "ButtonsLayout", FormButtonsLayout.Stretch);
                // Field state and validation messages come from the view model's EditContext,
                // which the validator and message components below share.
                __builder.AddAttribute(12, "Model", (object)ViewModel);
                __builder.AddAttribute(13, "EditContext", ViewModel.EditContext);
                __builder.AddAttribute(14, "FormValidation", (RenderFragment)(validation =>
                {
                    // Puts a FluentValidationValidator inside the form so FluentValidation
                    // validators for the model run against the form's EditContext.
                    validation.OpenComponent<FluentValidationValidator>(15);
                    validation.CloseComponent();
                }));
                __builder.AddAttribute(16, "FormItems", (RenderFragment)BuildFormItems);
                __builder.AddAttribute(17, "FormButtons", (RenderFragment)BuildFormButtons);
                __builder.CloseComponent();
                break;
            }
        }
    }

    /// <summary>
    /// Builds the form body: the view model's Name as a heading, then a two-column group where each
    /// item spans both columns, so account and crop year stack one per row.
    /// </summary>
    private void BuildFormItems(RenderTreeBuilder builder)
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
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(group =>
        {
            group.OpenComponent<FormItem>(9);
            // Field names match view-model properties, and each Template replaces Telerik's
            // default editor with the markup built below.
            group.AddAttribute(10, "Field", "AccountId");
            group.AddAttribute(11, "ColSpan", 2);
            group.AddAttribute(12, "Template", (RenderFragment)BuildAccountTemplate);
            group.CloseComponent();
            group.OpenComponent<FormItem>(13);
            group.AddAttribute(14, "Field", "CropYear");
            group.AddAttribute(15, "ColSpan", 2);
            group.AddAttribute(16, "Template", (RenderFragment)BuildCropYearTemplate);
            group.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    private void BuildAccountTemplate(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "k-label k-form-label");
        builder.AddAttribute(2, "for", "account");
        builder.AddContent(3, "Account *");
        builder.CloseElement();
        // Binds the non-nullable int AccountId by account Id, with '(Select)' as the placeholder
        // text.
        builder.OpenComponent<TelerikDropDownList<AccountOutDto, int>>(4);
        builder.AddAttribute(5, "Data", ViewModel.Accounts);
        builder.AddAttribute(6, "DefaultText", "(Select)");
        builder.AddAttribute(7, "TextField", nameof(AccountOutDto.AccountName));
        builder.AddAttribute(8, "ValueField", nameof(AccountOutDto.Id));
        builder.AddAttribute(9, "Value", ViewModel.AccountId);
        // ValueChanged writes the choice into the view model, and ValueExpression identifies
        // AccountId to the EditContext so its validation message can be matched.
        builder.AddAttribute(10, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) => ViewModel.AccountId = value));
        builder.AddAttribute(11, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.AccountId));
        builder.AddAttribute(12, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(13);
            settings.AddAttribute(14, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();
        // Uses the same expression as the dropdown, so any error recorded for AccountId shows
        // under it.
        builder.OpenComponent<TelerikValidationMessage<int>>(15);
        builder.AddAttribute(16, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
        builder.CloseComponent();
    }

    private void BuildCropYearTemplate(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "k-label k-form-label");
        builder.AddAttribute(2, "for", "cropYear");
        builder.AddContent(3, "Crop Year");
        builder.CloseElement();
        // CropYear is an int?, so it can hold null alongside the '(All)' placeholder; unlike the
        // account, no validation message is rendered for it.
        builder.OpenComponent<TelerikDropDownList<LookupDto, int?>>(4);
        builder.AddAttribute(5, "Data", ViewModel.CropYears);
        builder.AddAttribute(6, "TextField", "Name");
        builder.AddAttribute(7, "ValueField", "Id");
        builder.AddAttribute(8, "DefaultText", "(All)");
        builder.AddAttribute(9, "Id", "cropYear");
        builder.AddAttribute(10, "Width", "120px");
        builder.AddAttribute(11, "Value", ViewModel.CropYear);
        builder.AddAttribute(12, "ValueChanged", EventCallback.Factory.Create<int?>(this, (int? value) => ViewModel.CropYear = value));
        builder.AddAttribute(13, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.CropYear));
        builder.CloseComponent();
    }

    private void BuildFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "modal-form-footer");
        builder.OpenComponent<TelerikButton>(2);
        // Cancel is wrapped as a synchronous Action, while RunReport is a Func<Task> that the
        // EventCallback awaits before re-rendering.
        builder.AddAttribute(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
        builder.AddAttribute(4, "Class", "primary-link");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(6, "Cancel")));
        builder.CloseComponent();
        builder.OpenComponent<TelerikButton>(7);
        builder.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
        builder.AddAttribute(9, "Rounded", "full");
        builder.AddAttribute(10, "ThemeColor", "primary");
        // Run Report stays disabled until the view model reports a selected account, independent
        // of form validation.
        builder.AddAttribute(11, "Enabled", ViewModel.AccountIsSelected);
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content => content.AddContent(13, "Run Report")));
        builder.CloseComponent();
        builder.CloseElement();
    }
}
