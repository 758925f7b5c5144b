/*
 * Renders a filter form for a farm information report, with a department drop-down, an officer
 * drop-down and an account autocomplete, plus Cancel, Export and Run Report buttons. The component
 * keeps no state of its own. It reads the loading flag, lists and selected ids from the injected
 * view model and writes each selection back through ValueChanged callbacks. It also hands all
 * three button actions to the view model. OnInitializedAsync awaits the view model's load before
 * subscribing to its PropertyChanged event, so every later view-model change re-renders the form.
 */
#nullable enable
using System.ComponentModel;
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
public class FarmInformationReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// Every value this component renders comes from this view model, and all edits and button
    /// actions go back to it.
    /// </summary>
    [Inject] private FarmInformationReportSelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// The sequence numbers are fixed literals that Blazor uses to diff renders, so they must stay
    /// unique inside each builder or fragment when markup is added. The gaps in the numbering are
    /// harmless.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Inside this branch IsLoading is true, so the loader's Visible is always true. The early
        // return keeps the form from being built until the view model has finished loading.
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
        // The form validates against the view model's own EditContext rather than one built from
        // Model, so the validator below attaches to that context.
        builder.AddAttribute(8, "EditContext", ViewModel.EditContext);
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
            // The heading text comes from the view model's Name, so the same form can show
            // whatever title the view model supplies.
            items.AddContent(16, ViewModel.Name);
            items.CloseElement();
            items.OpenComponent<FormGroup>(18);
            items.AddAttribute(19, "Columns", 2);
            items.AddAttribute(20, "ColumnSpacing", "15px");
            items.AddAttribute(21, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(22);
                group.AddAttribute(23, "Field", "DepartmentId");
                group.AddAttribute(24, "ColSpan", 2);
                group.AddAttribute(25, "Template", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(26, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
                    // The generic item type must match the element type of ViewModel.Departments.
                    // TextField and ValueField name properties of that type.
                    template.OpenComponent<TelerikDropDownList<BankDto, int?>>(27);
                    template.AddAttribute(28, "Data", ViewModel.Departments);
                    template.AddAttribute(29, "TextField", "Name");
                    template.AddAttribute(30, "ValueField", "Id");
                    template.AddAttribute(31, "DefaultText", "(All)");
                    // OnChange is a separate callback from ValueChanged. It goes through the
                    // shared helper below, while ValueChanged only stores the id.
                    template.AddAttribute(32, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                    // Each list item is passed through the shared helper's item-render hook before
                    // it is drawn.
                    template.AddAttribute(33, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
                    template.AddAttribute(34, "Id", "department");
                    template.AddAttribute(35, "Value", ViewModel.DepartmentId);
                    template.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    // Value, ValueChanged and ValueExpression together form two-way binding. The
                    // expression tells the form and the validation message which field this is, so
                    // errors for DepartmentId show under this control.
                    template.AddAttribute(37, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    template.CloseComponent();
                    template.OpenComponent<TelerikValidationMessage<int?>>(39);
                    template.AddAttribute(40, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                    template.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(42);
                group.AddAttribute(43, "Field", "OfficerId");
                group.AddAttribute(44, "ColSpan", 2);
                group.AddAttribute(45, "Template", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(46, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
                    template.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(47);
                    template.AddAttribute(48, "Data", ViewModel.Officers);
                    template.AddAttribute(49, "TextField", "Name");
                    template.AddAttribute(50, "ValueField", "Id");
                    template.AddAttribute(51, "DefaultText", "(All)");
                    template.AddAttribute(52, "Id", "accountOfficer");
                    template.AddAttribute(53, "Value", ViewModel.OfficerId);
                    template.AddAttribute(54, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
                    template.AddAttribute(55, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                    // An "auto" popup height lets the officer list size to its contents instead of
                    // a fixed height.
                    template.AddAttribute(56, "DropDownListSettings", (RenderFragment)(settings =>
                    {
                        settings.OpenComponent<DropDownListPopupSettings>(57);
                        settings.AddAttribute(58, "Height", "auto");
                        settings.CloseComponent();
                    }));
                    template.CloseComponent();
                    template.OpenComponent<TelerikValidationMessage<int?>>(60);
                    template.AddAttribute(61, "For", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
                    template.CloseComponent();
                }));
                group.CloseComponent();

                group.OpenComponent<FormItem>(63);
                group.AddAttribute(64, "Field", "AccountId");
                group.AddAttribute(65, "ColSpan", 2);
                group.AddAttribute(66, "Template", (RenderFragment)(template =>
                {
                    template.AddMarkupContent(67, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
                    // The autocomplete is given the currently selected OfficerId and DepartmentId
                    // on every render, so changing either drop-down changes the values it
                    // receives. Its DepartmentIdChanged callback can also write a department back
                    // into the view model, which updates the department drop-down on the next
                    // render.
                    template.OpenComponent<Autocomplete>(68);
                    template.AddAttribute(69, "RouteEntity", "account");
                    template.AddAttribute(70, "Id", "account");
                    template.AddAttribute(71, "OfficerId", ViewModel.OfficerId);
                    template.AddAttribute(72, "IgnoreStatus", (bool?)true);
                    template.AddAttribute(73, "Placeholder", "(All)");
                    template.AddAttribute(74, "SelectedId", ViewModel.AccountId);
                    // AccountId is a non-nullable int, unlike the two nullable drop-down ids, so
                    // this callback and the validation message below are typed int.
                    template.AddAttribute(75, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
                    template.AddAttribute(76, "DepartmentId", ViewModel.DepartmentId);
                    template.AddAttribute(77, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
                    template.CloseComponent();
                    // The generic argument must match the bound property's type. Here that is int,
                    // where the drop-downs use int?.
                    template.OpenComponent<TelerikValidationMessage<int>>(79);
                    template.AddAttribute(80, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
                    template.CloseComponent();
                }));
                group.CloseComponent();
            }));
            items.CloseComponent();
            items.CloseElement();
        }));
        builder.AddAttribute(81, "FormButtons", (RenderFragment)(buttons =>
        {
            buttons.OpenElement(82, "div");
            buttons.AddAttribute(83, "class", "modal-form-footer");

            buttons.OpenComponent<TelerikButton>(84);
            // Cancel needs no validation and stays enabled regardless of CanRun.
            buttons.AddAttribute(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.Cancel));
            buttons.AddAttribute(86, "Class", "primary-link");
            buttons.AddAttribute(87, "ChildContent", (RenderFragment)(content => content.AddContent(88, "Cancel")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(90);
            buttons.AddAttribute(91, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ExportReport));
            buttons.AddAttribute(92, "Rounded", "full");
            buttons.AddAttribute(93, "Class", "primary-transparent");
            // CanRun is read at render time. Export and Run Report only change state when a
            // re-render happens, which the PropertyChanged subscription provides.
            buttons.AddAttribute(94, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(95, "ChildContent", (RenderFragment)(content => content.AddContent(96, "Export")));
            buttons.CloseComponent();

            buttons.OpenComponent<TelerikButton>(98);
            buttons.AddAttribute(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.RunReport));
            buttons.AddAttribute(100, "Rounded", "full");
            buttons.AddAttribute(101, "ThemeColor", "primary");
            buttons.AddAttribute(102, "Enabled", ViewModel.CanRun);
            buttons.AddAttribute(103, "ChildContent", (RenderFragment)(content => content.AddContent(104, "Run Report")));
            buttons.CloseComponent();

            buttons.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Blazor can render while InitializeAsync is still awaited, which is when the loader shows.
    /// The subscription comes after the load, so changes raised during loading do not call
    /// StateHasChanged through it. The render after this method completes picks up their result
    /// instead.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ViewModel.InitializeAsync();
        // Any property change on the view model, whatever its name, triggers a full re-render of
        // this component.
        ViewModel.PropertyChanged += (object _, PropertyChangedEventArgs _) => StateHasChanged();
        await base.OnInitializedAsync();
    }

    /// <summary>
    /// Called when the department drop-down commits a value. The raw selected value is passed
    /// through as an object.
    /// </summary>
    private void OnDepartmentDropDownChange(object valueId)
    {
        // The property names are passed as strings, so they must match the view model's
        // DepartmentId and Departments members exactly. Renaming those members will not be caught
        // by the compiler at this call.
        DropDownDisableHelper.OnDropDownChange<FarmInformationReportSelectionCriteriaViewModel>(ViewModel, valueId, "DepartmentId", "Departments");
    }
}
