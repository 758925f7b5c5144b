/*
 * Renders the asset trial report selection form by building the Blazor render tree in code, with
 * every field and button bound to the injected view model. BuildRenderTree creates the Telerik
 * form shell, and helper methods supply the field templates and the footer buttons as
 * RenderFragments. The view model provides the data lists, the EditContext, the enabled flags and
 * the Cancel, Export and Run actions. After the view model is initialized, each of its
 * PropertyChanged events re-renders the component, which is how flag and value changes reach the
 * screen. Department changes go to DropDownDisableHelper with the view model and the names of its
 * properties.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Reports;

[Authorize(Policy = "CydeNexUser")]
public class AssetTrialReportSelectionCriteria : ComponentBase
{
    /// <summary>
    /// The one holder of form state: it is passed as the form Model, it supplies the EditContext,
    /// and every field writes its new value back into it.
    /// </summary>
    [Inject]
    private AssetTrialReportSelectionCriteriaViewModel ViewModel { get; set; }

    /// <summary>
    /// Sequence numbers stay fixed for each source position so Blazor's diff can match frames
    /// between renders. The numbers stay unique across the helper methods: 6 is FormItems and 85 is
    /// FormButtons, so the item templates use 7 to 84 and the buttons use 86 to 107.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TelerikForm>(0);
        builder.AddAttribute(1, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
        builder.AddAttribute(2, "Model", ViewModel);
        // Passing the view model's own EditContext alongside Model means the validator below and
        // the view model share one context instance.
        builder.AddAttribute(3, "EditContext", ViewModel.EditContext);
        builder.AddAttribute(4, "FormValidation", (RenderFragment)(validation =>
        {
            // Runs FluentValidation rules against the EditContext model, and the
            // TelerikValidationMessage components in the templates show the results.
            validation.OpenComponent<FluentValidationValidator>(5);
            validation.CloseComponent();
        }));
        builder.AddAttribute(6, "FormItems", (RenderFragment)RenderFormItems);
        builder.AddAttribute(85, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();
    }

    private void RenderFormItems(RenderTreeBuilder items)
    {
        items.OpenElement(7, "div");
        items.AddAttribute(8, "class", "modal-form-content");
        items.OpenElement(9, "label");
        items.AddAttribute(10, "class", "k-label k-form-label");
        items.AddContent(11, ViewModel.Name);
        items.CloseElement();
        items.OpenComponent<FormGroup>(13);
        items.AddAttribute(14, "Columns", 2);
        items.AddAttribute(15, "ColumnSpacing", "15px");
        // In a two-column group, ColSpan 2 gives each item a full row, so the four fields stack
        // vertically. Field names a view model property for each item.
        items.AddAttribute(16, "ChildContent", (RenderFragment)(group =>
        {
            group.OpenComponent<FormItem>(17);
            group.AddAttribute(18, "Field", "DepartmentId");
            group.AddAttribute(19, "ColSpan", 2);
            group.AddAttribute(20, "Template", (RenderFragment)RenderDepartmentItem);
            group.CloseComponent();

            group.OpenComponent<FormItem>(37);
            group.AddAttribute(38, "Field", "AccountId");
            group.AddAttribute(39, "ColSpan", 2);
            group.AddAttribute(40, "Template", (RenderFragment)RenderAccountItem);
            group.CloseComponent();

            group.OpenComponent<FormItem>(55);
            group.AddAttribute(56, "Field", "SecurityId");
            group.AddAttribute(57, "ColSpan", 2);
            // The flag is read at render time, so it changes on screen only after a
            // PropertyChanged event triggers StateHasChanged.
            group.AddAttribute(58, "Enabled", ViewModel.SecurityEnabled);
            group.AddAttribute(59, "Template", (RenderFragment)RenderSecurityItem);
            group.CloseComponent();

            group.OpenComponent<FormItem>(70);
            group.AddAttribute(71, "Field", "SecurityTypeId");
            group.AddAttribute(72, "ColSpan", 2);
            group.AddAttribute(73, "Enabled", ViewModel.SecurityTypeEnabled);
            group.AddAttribute(74, "Template", (RenderFragment)RenderSecurityTypeItem);
            group.CloseComponent();
        }));
        items.CloseComponent();
        items.CloseElement();
    }

    private void RenderDepartmentItem(RenderTreeBuilder template)
    {
        template.AddMarkupContent(21, "<label class=\"k-label k-form-label\" for=\"department\">Department</label>");
        // The value type is int? so that null means no department is chosen, and DefaultText shows
        // in that state.
        template.OpenComponent<TelerikDropDownList<BankDto, int?>>(22);
        template.AddAttribute(23, "Data", ViewModel.Departments);
        template.AddAttribute(24, "TextField", "Name");
        template.AddAttribute(25, "ValueField", "Id");
        template.AddAttribute(26, "DefaultText", ViewModel.DefaultDepartmentDropdownText);
        // OnChange passes the raw selected value to the helper. ValueChanged below is what writes
        // DepartmentId.
        template.AddAttribute(27, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
        // Telerik calls this hook once for each list item as it renders, using the generic helper
        // closed over BankDto.
        template.AddAttribute(28, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
        template.AddAttribute(29, "Id", "department");
        template.AddAttribute(30, "Value", ViewModel.DepartmentId);
        template.AddAttribute(31, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.DepartmentId = value; }));
        // The expression identifies DepartmentId as the edited field, which lets validation and
        // the message below refer to the same field.
        template.AddAttribute(32, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        template.CloseComponent();
        template.OpenComponent<TelerikValidationMessage<int?>>(34);
        template.AddAttribute(35, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
        template.CloseComponent();
    }

    private void RenderAccountItem(RenderTreeBuilder template)
    {
        template.AddMarkupContent(41, "<label class=\"k-label k-form-label\" for=\"account\">Account</label>");
        template.OpenComponent<Autocomplete>(42);
        template.AddAttribute(43, "RouteEntity", "account");
        template.AddAttribute(44, "Id", "account");
        template.AddAttribute(45, "IgnoreStatus", (bool?)true);
        template.AddAttribute(46, "Placeholder", "(All)");
        // Account uses the non-nullable int SelectedId, unlike the nullable binding used for
        // security, so its validation message is typed int.
        template.AddAttribute(47, "SelectedId", ViewModel.AccountId);
        template.AddAttribute(48, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.AccountId = value; }));
        // DepartmentId is bound both ways, so a change raised by this autocomplete also updates
        // the department dropdown's value.
        template.AddAttribute(49, "DepartmentId", ViewModel.DepartmentId);
        template.AddAttribute(50, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.DepartmentId = value; }));
        template.CloseComponent();
        template.OpenComponent<TelerikValidationMessage<int>>(52);
        template.AddAttribute(53, "For", (Expression<Func<int>>)(() => ViewModel.AccountId));
        template.CloseComponent();
    }

    private void RenderSecurityItem(RenderTreeBuilder template)
    {
        template.AddMarkupContent(60, "<label class=\"k-label k-form-label\" for=\"security\">Security</label>");
        template.OpenComponent<Autocomplete>(61);
        template.AddAttribute(62, "RouteEntity", "security");
        template.AddAttribute(63, "Id", "security");
        template.AddAttribute(64, "DepartmentId", ViewModel.DepartmentId);
        // Security results are filtered by IsActiveFilter and the chosen department. The account
        // autocomplete sets IgnoreStatus instead.
        template.AddAttribute(65, "IsActive", ViewModel.IsActiveFilter);
        template.AddAttribute(66, "Placeholder", "(All)");
        template.AddAttribute(67, "SelectedIdNullable", ViewModel.SecurityId);
        template.AddAttribute(68, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.SecurityId = value; }));
        template.CloseComponent();
    }

    private void RenderSecurityTypeItem(RenderTreeBuilder template)
    {
        template.AddMarkupContent(75, "<label class=\"k-label k-form-label\" for=\"securityType\">Security Type</label>");
        // This dropdown has no ValueChanged partner on OnChange and no validation message. A null
        // SecurityTypeId shows the "(All)" text.
        template.OpenComponent<TelerikDropDownList<LookupDto, int?>>(76);
        template.AddAttribute(77, "Data", ViewModel.SecurityTypes);
        template.AddAttribute(78, "TextField", "Name");
        template.AddAttribute(79, "ValueField", "Id");
        template.AddAttribute(80, "DefaultText", "(All)");
        template.AddAttribute(81, "Id", "securityType");
        template.AddAttribute(82, "Value", ViewModel.SecurityTypeId);
        template.AddAttribute(83, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.SecurityTypeId = value; }));
        template.AddAttribute(84, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.SecurityTypeId));
        template.CloseComponent();
    }

    private void RenderFormButtons(RenderTreeBuilder buttons)
    {
        buttons.OpenElement(86, "div");
        buttons.AddAttribute(87, "class", "modal-form-footer");

        buttons.OpenComponent<TelerikButton>(88);
        // Cancel is synchronous and is wrapped in an Action. Export and Run return Task, so the
        // EventCallback awaits them before it re-renders.
        buttons.AddAttribute(89, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(ViewModel.Cancel)));
        buttons.AddAttribute(90, "Class", "primary-link");
        buttons.AddAttribute(91, "ChildContent", (RenderFragment)(content => content.AddContent(92, "Cancel")));
        buttons.CloseComponent();

        buttons.OpenComponent<TelerikButton>(94);
        buttons.AddAttribute(95, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.ExportReport)));
        buttons.AddAttribute(96, "Rounded", "full");
        buttons.AddAttribute(97, "Class", "primary-transparent");
        // Only Export is gated by CanRun. Run Report has no Enabled attribute, so it stays
        // clickable.
        buttons.AddAttribute(98, "Enabled", ViewModel.CanRun);
        buttons.AddAttribute(99, "ChildContent", (RenderFragment)(content => content.AddContent(100, "Export")));
        buttons.CloseComponent();

        buttons.OpenComponent<TelerikButton>(102);
        buttons.AddAttribute(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(ViewModel.RunReport)));
        buttons.AddAttribute(104, "Rounded", "full");
        buttons.AddAttribute(105, "ThemeColor", "primary");
        buttons.AddAttribute(106, "ChildContent", (RenderFragment)(content => content.AddContent(107, "Run Report")));
        buttons.CloseComponent();

        buttons.CloseElement();
    }
    
    protected override async Task OnInitializedAsync()
    {
        // The subscription is attached only after initialization, so PropertyChanged events raised
        // during InitializeAsync are not forwarded. The render that follows OnInitializedAsync
        // shows the loaded state.
        await ViewModel.InitializeAsync();
        
        // Any view model property change re-renders the whole form, which keeps CanRun, the
        // enabled flags and the bound values current.
        ViewModel.PropertyChanged += new PropertyChangedEventHandler((_, _) =>
        {
            StateHasChanged();
        });

        await base.OnInitializedAsync();
    }

    private void OnDepartmentDropDownChange(object valueId)
    {
        // The property names are passed with nameof, so renaming DepartmentId or Departments keeps
        // the strings the helper receives in step.
        DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
    }

}
