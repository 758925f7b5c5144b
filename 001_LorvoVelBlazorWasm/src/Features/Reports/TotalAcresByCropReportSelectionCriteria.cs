/*
 * Renders the selection form for the total-acres-by-crop report, and all of its state comes from
 * an injected view model. While the view model reports loading, only a centered spinner is drawn.
 * Otherwise a Telerik form is bound to the view model's EditContext and validated with
 * FluentValidation. It shows department, officer, account, farm and crop-year pickers, followed by
 * Cancel, Export and Run Report buttons. Each picker writes its choice back into the view model
 * through two-way bindings, and the account and farm pickers take their filters from the officer,
 * department and account values the view model currently holds.
 */
#pragma warning disable CS8618 // Non-nullable field must contain a value when exiting constructor. Consider declaring as nullable.

using System;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Blazored.FluentValidation;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public class TotalAcresByCropReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Holds every form value, lookup list and command; the component keeps no state of its own, so
    /// each render reads the current values straight from here.
    /// </summary>
    [Inject] private TotalAcresByCropReportSelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// Markup is built by hand with sequence numbers, and each number must stay unique and fixed
    /// within its builder so Blazor's diffing can match elements between renders; when adding
    /// markup, use unused numbers rather than renumbering existing ones.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        // Early return: while the view model reports loading, the form and its lookup lists are
        // not built at all, only the spinner.
        if (ViewModel.IsLoading)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
            __builder.OpenComponent<TelerikLoader>(2);
            // Always true inside this branch, since the branch is only entered when IsLoading is
            // set.
            __builder.AddAttribute(3, "Visible", ViewModel.IsLoading);
            __builder.AddAttribute(4, "Size", "lg");
            __builder.CloseComponent();
            __builder.CloseElement();
            return;
        }

        __builder.OpenComponent<TelerikForm>(5);
        __builder.AddAttribute(6, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        __builder.AddAttribute(7, "Model", ViewModel);
        __builder.AddAttribute(8, "EditContext", ViewModel.EditContext);

        // The FluentValidation validator hooks the model's validators into the form's EditContext,
        // and the TelerikValidationMessage components under the pickers show its results.
        __builder.AddAttribute(9, "FormValidation", (RenderFragment)((builder) =>
        {
            builder.OpenComponent<FluentValidationValidator>(10);
            builder.CloseComponent();
        }));

        __builder.AddAttribute(11, "FormItems", (RenderFragment)((builder) =>
        {
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "modal-form-content");
            builder.OpenElement(14, "label");
            builder.AddAttribute(15, "class", "k-label k-form-label");
            // The form heading text comes from the view model rather than being fixed here.
            builder.AddContent(16, ViewModel.Name);
            builder.CloseElement();
            builder.AddMarkupContent(17, "\n            ");
            builder.OpenComponent<FormGroup>(18);
            // The group has two columns, but every item below sets ColSpan to 2, so the fields
            // stack one per row.
            builder.AddAttribute(19, "Columns", 2);
            builder.AddAttribute(20, "ColumnSpacing", "15px");
            builder.AddAttribute(21, "ChildContent", (RenderFragment)((builder2) =>
            {
                builder2.OpenComponent<FormItem>(22);
                // Field strings name view-model properties and must match them exactly for the
                // form item to bind to the right field.
                builder2.AddAttribute(23, "Field", "DepartmentId");
                builder2.AddAttribute(24, "ColSpan", 2);
                builder2.AddAttribute(25, "Template", (RenderFragment)((builder3) =>
                {
                    builder3.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>\n                        ");

                    // The value type is int?, so the "(All)" default text stands for a null
                    // DepartmentId.
                    builder3.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                    builder3.AddAttribute(28, "Data", ViewModel.Departments);
                    builder3.AddAttribute(29, "DefaultText", "(All)");
                    builder3.AddAttribute(30, "TextField", "Name");
                    builder3.AddAttribute(31, "ValueField", "Id");
                    // On a committed change, OnDepartmentDropDownChange hands the new value to the
                    // shared helper. This runs in addition to the ValueChanged binding below.
                    builder3.AddAttribute(32, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                    // Each rendered list item goes through the shared helper, so how items are
                    // drawn is decided there and not in this component.
                    builder3.AddAttribute(33, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    builder3.AddAttribute(34, "Id", "department");
                    builder3.AddAttribute(35, "Value", ViewModel.DepartmentId);
                    // ValueChanged writes the choice into ViewModel.DepartmentId. ValueExpression
                    // tells the form and the validation message which model field this control
                    // edits.
                    builder3.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.DepartmentId = __value, ViewModel.DepartmentId)));
                    builder3.AddAttribute(37, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int?>>)(() =>
                        ViewModel.DepartmentId)));
                    builder3.CloseComponent();

                    builder3.AddMarkupContent(38, "\n                        ");

                    builder3.OpenComponent<TelerikValidationMessage<int?>>(39);
                    builder3.AddAttribute(40, "For", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int?>>)(() =>
                        ViewModel.DepartmentId)));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(41, "\n                ");
                builder2.OpenComponent<FormItem>(42);
                builder2.AddAttribute(43, "Field", "OfficerId");
                builder2.AddAttribute(44, "ColSpan", 2);
                builder2.AddAttribute(45, "Template", (RenderFragment)((builder3) =>
                {
                    builder3.AddMarkupContent(46, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>\n                        ");

                    // Same pattern as the department list, but without OnChange or OnItemRender
                    // handlers, so officer choices only update ViewModel.OfficerId.
                    builder3.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(47);
                    builder3.AddAttribute(48, "Data", ViewModel.Officers);
                    builder3.AddAttribute(49, "TextField", "Name");
                    builder3.AddAttribute(50, "ValueField", "Id");
                    builder3.AddAttribute(51, "DefaultText", "(All)");
                    builder3.AddAttribute(52, "Id", "accountOfficer");
                    builder3.AddAttribute(53, "Value", ViewModel.OfficerId);
                    builder3.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<int?>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.OfficerId = __value, ViewModel.OfficerId)));
                    builder3.AddAttribute(55, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int?>>)(() =>
                        ViewModel.OfficerId)));
                    // An auto height lets the popup size itself to the number of officers.
                    builder3.AddAttribute(56, "DropDownListSettings", new RenderFragment((__builder5) => {
                            __builder5.OpenComponent<DropDownListPopupSettings>(57);
                            __builder5.AddAttribute(58, "Height", "auto");
                            __builder5.CloseComponent();
                            }
                        ));
                    builder3.CloseComponent();

                    builder3.AddMarkupContent(59, "\n                        ");

                    builder3.OpenComponent<TelerikValidationMessage<int?>>(60);
                    builder3.AddAttribute(61, "For", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int?>>)(() =>
                        ViewModel.OfficerId)));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(62, "\n                ");
                builder2.OpenComponent<FormItem>(63);
                builder2.AddAttribute(64, "Field", "AccountId");
                builder2.AddAttribute(65, "ColSpan", 2);
                builder2.AddAttribute(66, "Template", (RenderFragment)((builder3) =>
                {
                    builder3.AddMarkupContent(67, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>\n                        ");
                    // The account autocomplete is filtered by the current OfficerId and
                    // DepartmentId. It can also write DepartmentId back through
                    // DepartmentIdChanged, so choosing an account may change the department
                    // dropdown on the next render.
                    builder3.OpenComponent<Autocomplete>(68);
                    builder3.AddAttribute(69, "RouteEntity", "account");
                    builder3.AddAttribute(70, "Id", "account");
                    builder3.AddAttribute(71, "OfficerId", ViewModel.OfficerId);
                    builder3.AddAttribute(72, "IgnoreStatus", (bool?)true);
                    builder3.AddAttribute(73, "Placeholder", "(All)");
                    builder3.AddAttribute(74, "SelectedId", ViewModel.AccountId);
                    // AccountId is bound here as a plain int, unlike the nullable department,
                    // officer and farm ids.
                    builder3.AddAttribute(75, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.AccountId = __value, ViewModel.AccountId)));
                    builder3.AddAttribute(76, "DepartmentId", ViewModel.DepartmentId);
                    builder3.AddAttribute(77, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.DepartmentId = __value, ViewModel.DepartmentId)));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(78, "\n                ");
                builder2.OpenComponent<FormItem>(79);
                builder2.AddAttribute(80, "Field", "FarmId");
                builder2.AddAttribute(81, "ColSpan", 2);
                // The farm item is enabled or disabled according to the view model's FarmsEnabled
                // flag.
                builder2.AddAttribute(82, "Enabled", ViewModel.FarmsEnabled);
                builder2.AddAttribute(83, "Template", (RenderFragment)((builder3) =>
                {
                    builder3.AddMarkupContent(84, "<label class=\"k-label k-form-label\" for=\"farm\">Farm</label>\n                        ");
                    builder3.OpenComponent<Autocomplete>(85);
                    builder3.AddAttribute(86, "RouteEntity", "farm");
                    builder3.AddAttribute(87, "Id", "farm");
                    builder3.AddAttribute(88, "Placeholder", "(All)");
                    // The int AccountId is cast to int?, so the farm picker always receives a
                    // non-null account filter, even when no account has been chosen yet.
                    builder3.AddAttribute(89, "AccountId", (int?)ViewModel.AccountId);
                    builder3.AddAttribute(90, "SelectedIdNullable", ViewModel.FarmId);
                    // The farm selection uses the nullable binding pair, so an empty choice is
                    // stored as a null FarmId.
                    builder3.AddAttribute(91, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.FarmId = __value, ViewModel.FarmId)));
                    builder3.CloseComponent();
                    builder3.AddMarkupContent(92, "\n                        ");

                    builder3.OpenComponent<TelerikValidationMessage<int?>>(93);
                    builder3.AddAttribute(94, "For", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int?>>)(() =>
                        ViewModel.FarmId)));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
                builder2.AddMarkupContent(95, "\n                ");
                builder2.OpenComponent<FormItem>(96);
                builder2.AddAttribute(97, "Field", "CropYear");
                builder2.AddAttribute(98, "ColSpan", 2);
                builder2.AddAttribute(99, "Template", (RenderFragment)((builder3) =>
                {
                    builder3.AddMarkupContent(100, "<label class=\"k-label k-form-label\" for=\"cropYear\">Crop Year</label>\n                        ");

                    // Crop year is bound as a plain int and has no DefaultText, so unlike the
                    // other pickers it offers no "(All)" empty choice. No validation message
                    // follows it either.
                    builder3.OpenComponent<TelerikDropDownList<LookupDto, int>>(101);
                    builder3.AddAttribute(102, "Data", ViewModel.CropYears);
                    builder3.AddAttribute(103, "TextField", "Name");
                    builder3.AddAttribute(104, "ValueField", "Id");
                    builder3.AddAttribute(105, "Id", "cropYear");
                    builder3.AddAttribute(106, "Width", "120px");
                    builder3.AddAttribute(107, "Value", ViewModel.CropYear);
                    builder3.AddAttribute(108, "ValueChanged", EventCallback.Factory.Create<int>(this, EventCallback.Factory.CreateInferred(this, __value => ViewModel.CropYear = __value, ViewModel.CropYear)));
                    builder3.AddAttribute(109, "ValueExpression", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck((System.Linq.Expressions.Expression<System.Func<int>>)(() =>
                        ViewModel.CropYear)));
                    // As with the officer list, the popup height is auto so it fits the crop-year
                    // list.
                    builder3.AddAttribute(110, "DropDownListSettings", new RenderFragment((__builder5) => {
                            __builder5.OpenComponent<DropDownListPopupSettings>(111);
                            __builder5.AddAttribute(112, "Height", "auto");
                            __builder5.CloseComponent();
                            }
                        ));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }));

        __builder.AddAttribute(113, "FormButtons", (RenderFragment)((builder) =>
        {
            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "modal-form-footer");
            builder.OpenComponent<TelerikButton>(116);
            // Cancel calls straight into the view model; the component adds no handling of its
            // own.
            builder.AddAttribute(117, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.Cancel));
            builder.AddAttribute(118, "Class", "primary-link");
            builder.AddAttribute(119, "ChildContent", (RenderFragment)((builder2) => {  builder2.AddContent(120, "Cancel"); }

            ));
            builder.CloseComponent();
            builder.AddMarkupContent(121, "\n            ");
            builder.OpenComponent<TelerikButton>(122);
            // Export runs the view model's export command.
            builder.AddAttribute(123, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.ExportReport));
            builder.AddAttribute(124, "Rounded", "full");
            builder.AddAttribute(125, "Class", "primary-transparent");
            // Export is only enabled while CanRun is true, and the flag is read again on each
            // render. Run Report below sets no Enabled attribute.
            builder.AddAttribute(126, "Enabled", ViewModel.CanRun);
            builder.AddAttribute(127, "ChildContent", (RenderFragment)((builder2) => {  builder2.AddContent(128, "Export"); }

            ));
            builder.CloseComponent();
            builder.AddMarkupContent(129, "\n            ");
            builder.OpenComponent<TelerikButton>(130);
            builder.AddAttribute(131, "OnClick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ViewModel.RunReport));
            builder.AddAttribute(132, "Rounded", "full");
            builder.AddAttribute(133, "ThemeColor", "primary");
            builder.AddAttribute(134, "ChildContent", (RenderFragment)((builder2) => {  builder2.AddContent(135, "Run Report"); }

            ));
            builder.CloseComponent();
            builder.CloseElement();
        }));

        __builder.CloseComponent();
    }

    /// <summary>
    /// InitializeAsync is awaited before the subscription is made, so property changes raised while
    /// the view model loads do not call StateHasChanged. The render that follows once this method
    /// completes picks them up instead.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        
        // From here on, any property change in the view model re-renders the form. Without this,
        // changes made outside this component's event handlers, such as values set after
        // asynchronous work, would not appear on screen.
        ViewModel.PropertyChanged += (_, _) => 
        { 
            StateHasChanged();
        };
        
        await base.OnInitializedAsync();
    }
    
    /// <summary>
    /// Receives the dropdown's new value as an untyped object and hands it to the helper along with
    /// the view model. The helper also gets the property name and the list name as strings, so
    /// renaming DepartmentId or Departments in the view model means these strings must change too.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        DropDownDisableHelper.OnDropDownChange<TotalAcresByCropReportSelectionCriteriaViewModel>(ViewModel, valueId, "DepartmentId", "Departments");
    }
}
