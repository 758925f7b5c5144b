/*
 * Shows a dialog for posting money market interest, built by hand as a render tree. It first
 * checks whether the current user holds one group permission. While that check runs it shows a
 * placeholder, and if the check fails it shows a refusal message. Otherwise it renders a Telerik
 * form bound to the view model's EditContext and validated with FluentValidation, an interest
 * grid, a details window and a modal for reversal totals. Every input writes straight back into
 * the view model. The view model drives re-renders and closing through delegates that
 * OnInitializedAsync hands it, and the view model's Mode decides which footer buttons appear.
 */
using System.Linq.Expressions;
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.PostTransaction.Components;
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Features.Transactions.Components;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.MoneyMarketDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction;

/// <summary>
/// Holds no form data of its own: values, totals, modes and actions all live on the injected view
/// model. The component only lays them out and routes events back to it.
/// </summary>
public class MoneyMarketInterestTransaction : ComponentBase
{
    /// <summary>
    /// Compared against the Id of each entry in the current user group's permission list. A single
    /// match is enough to grant access to the form.
    /// </summary>
    private const int MoneyMarketPostPermissionId = 308;

    /// <summary>
    /// Must be supplied before the check passes, because BuildRenderTree dereferences it without a
    /// null check once access is granted.
    /// </summary>
    [Parameter] public MoneyMarketInterestTransactionViewModel ViewModel { get; set; } = null!;

    [Inject] public UsersService UsersService { get; set; } = null!;

    /// <summary>
    /// Used in two places: the Cancel button calls it, and it is also copied onto the view model so
    /// the view model can close the dialog itself.
    /// </summary>
    [Parameter, EditorRequired] public Action OnClose { get; set; } = null!;

    /// <summary>
    /// Access is tri-state. Null means the check is still pending, false means access is refused,
    /// and true means the full dialog is rendered. The two early returns keep the form, the grid
    /// and their view-model bindings from being built until access is confirmed.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Stays null until the await in OnInitializedAsync finishes. Blazor renders once during
        // that await and again after initialization completes, so the placeholder appears briefly.
        if (!HavePostMoneyMarketPermission.HasValue)
        {
            builder.AddMarkupContent(0, "<div>Checking permissions...</div>");
            return;
        }

        if (!HavePostMoneyMarketPermission.Value)
        {
            builder.AddMarkupContent(1, "<div>You don't have permission to post Money Market transactions.</div>");
            return;
        }

        // Sequence numbers are hard-coded and unique across all the render methods in this class,
        // since Blazor diffs on them. When adding markup, use an unused number rather than
        // renumbering existing calls.
        builder.OpenComponent<TelerikForm>(2);
        builder.AddAttribute(3, "Model", (object)ViewModel);
        builder.AddAttribute(4, "ButtonsLayout", (object)(FormButtonsLayout?)FormButtonsLayout.Stretch);
        // The cascaded EditContext is what FluentValidationValidator and each
        // TelerikValidationMessage below read their errors from, so they all share the view
        // model's context.
        builder.AddAttribute(5, "EditContext", (object)ViewModel.EditContext);
        builder.AddAttribute(6, "FormValidation", (RenderFragment)(validation =>
        {
            validation.OpenComponent<FluentValidationValidator>(7);
            validation.CloseComponent();
        }));
        builder.AddAttribute(8, "FormItems", (RenderFragment)RenderFormItems);
        // Form items use sequence numbers 9 through 159 and the footer starts at 160, so the
        // ranges stay apart.
        builder.AddAttribute(160, "FormButtons", (RenderFragment)RenderFormButtons);
        builder.CloseComponent();

        // Rendered whenever access is granted, outside the form, and bound to the view model's
        // nested details model. Grid rows reach it through the ShowDetails action passed to the
        // grid columns.
        builder.OpenComponent<MoneyMarketInterestDetailsWindow>(187);
        builder.AddAttribute(188, "ViewModel", (object)ViewModel.MoneyMarketInterestDetails);
        builder.CloseComponent();

        // This modal is not two-way bound. Visible is read from the view model flag, and any close
        // request, including the Close action, goes through
        // OnReverseTransactionModalVisibleChanged. The modal only hides once that handler updates
        // IsReverseTransactionModalVisible.
        builder.OpenComponent<TelerikWindow>(189);
        builder.AddAttribute(190, "Width", "600px");
        builder.AddAttribute(191, "Centered", true);
        builder.AddAttribute(192, "Modal", true);
        builder.AddAttribute(193, "Draggable", false);
        builder.AddAttribute(194, "Resizable", false);
        builder.AddAttribute(195, "Height", "calc(100% - 200px)");
        builder.AddAttribute(196, "MaxHeight", "650px");
        builder.AddAttribute(197, "Visible", ViewModel.IsReverseTransactionModalVisible);
        builder.AddAttribute(198, "VisibleChanged", EventCallback.Factory.Create<bool>(this, ViewModel.OnReverseTransactionModalVisibleChanged));
        builder.AddAttribute(199, "WindowTitle", (RenderFragment)(title =>
            title.AddMarkupContent(200, "<span>Transaction Reversal Totals</span>")));
        builder.AddAttribute(201, "WindowActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<WindowAction>(202);
            actions.AddAttribute(203, "Name", "Close");
            actions.CloseComponent();
        }));
        builder.AddAttribute(204, "WindowContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ReverseTransaction>(205);
            content.AddAttribute(206, "ViewModel", (object)ViewModel.ReverseTransactionModel);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Lays out the operation-type picker and then two form groups: the header fields with their
    /// calculation button, and the interest grid.
    /// </summary>
    private void RenderFormItems(RenderTreeBuilder builder)
    {
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "modal-form-content");
        builder.AddMarkupContent(11, "<label class=\"k-label k-form-label\" for=\"type\">Type</label>");

        builder.OpenComponent<TelerikDropDownList<LookupDto, int>>(12);
        builder.AddAttribute(13, "Data", (object)ViewModel.PostTransactionAddViewModel.OperationTypes);
        builder.AddAttribute(14, "TextField", "Name");
        builder.AddAttribute(15, "ValueField", "Id");
        // The property name is passed as a plain string, so renaming OperationTypeId on the view
        // model will not update this argument. Keep it in step by hand.
        builder.AddAttribute(16, "Enabled", ViewModel.IsEditableProperty("OperationTypeId"));
        builder.AddAttribute(17, "Id", "type");
        builder.AddAttribute(18, "Value", (object)ViewModel.PostTransactionAddViewModel.OperationTypeId);
        // Writes straight into the nested add view model. Creating the callback with this as
        // receiver makes the component re-render after each change.
        builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.PostTransactionAddViewModel.OperationTypeId = value; }));
        // ValueExpression lets Blazor build the field identifier that validation uses, so errors
        // for OperationTypeId attach to this input.
        builder.AddAttribute(20, "ValueExpression", (object)(Expression<Func<int>>)(() => ViewModel.PostTransactionAddViewModel.OperationTypeId));
        builder.AddAttribute(21, "DropDownListSettings", (RenderFragment)(settings =>
        {
            settings.OpenComponent<DropDownListPopupSettings>(22);
            settings.AddAttribute(23, "Height", "auto");
            settings.CloseComponent();
        }));
        builder.CloseComponent();

        // Four columns. Security spans all four, and the two date pickers take two columns each,
        // so they share a row.
        builder.OpenComponent<FormGroup>(25);
        builder.AddAttribute(26, "Columns", (object)4);
        builder.AddAttribute(27, "ColumnSpacing", "15px");
        builder.AddAttribute(28, "ChildContent", (RenderFragment)RenderInterestFields);
        builder.CloseComponent();

        builder.OpenComponent<FormGroup>(135);
        builder.AddAttribute(136, "Columns", (object)2);
        builder.AddAttribute(137, "ColumnSpacing", "15px");
        builder.AddAttribute(138, "LabelText", "Interests");
        builder.AddAttribute(139, "ChildContent", (RenderFragment)RenderInterestGrid);
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Each FormItem uses a Template, so the label, the input and its validation message are
    /// emitted manually and the Field attribute only names the model member.
    /// </summary>
    private void RenderInterestFields(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FormItem>(29);
        builder.AddAttribute(30, "Field", "SecurityId");
        builder.AddAttribute(31, "Enabled", ViewModel.IsEditableProperty("SecurityId"));
        builder.AddAttribute(32, "ColSpan", (object)4);
        builder.AddAttribute(33, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(34, "<label class=\"k-label k-form-label\" for=\"security\">Security *</label>");
            // The value type is nullable, so "no security chosen" is held as null. Required-ness
            // is left to the validator, whose error shows through the message component below.
            template.OpenComponent<TelerikDropDownList<SecurityOutDto, int?>>(35);
            template.AddAttribute(36, "Data", (object)ViewModel.Securities);
            template.AddAttribute(37, "TextField", "DisplayName");
            template.AddAttribute(38, "ValueField", "Id");
            template.AddAttribute(39, "Id", "security");
            template.AddAttribute(40, "Value", (object?)ViewModel.SecurityId);
            template.AddAttribute(41, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.SecurityId = value; }));
            template.AddAttribute(42, "ValueExpression", (object)(Expression<Func<int?>>)(() => ViewModel.SecurityId));
            template.AddAttribute(43, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(44);
                settings.AddAttribute(45, "Height", "auto");
                settings.CloseComponent();
            }));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<int?>>(47);
            template.AddAttribute(48, "For", (object)(Expression<Func<int?>>)(() => ViewModel.SecurityId));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(50);
        builder.AddAttribute(51, "Field", "DateFrom");
        builder.AddAttribute(52, "Enabled", ViewModel.IsEditableProperty("DateFrom"));
        builder.AddAttribute(53, "ColSpan", (object)2);
        builder.AddAttribute(54, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(55, "<label class=\"k-label k-form-label\" for=\"dateFrom\">Date From</label>");
            // DateTime is non-nullable here, so both dates always hold a value, and an unset one
            // falls back to DateTime's default.
            template.OpenComponent<TelerikDatePicker<DateTime>>(56);
            template.AddAttribute(57, "Id", "dateFrom");
            template.AddAttribute(58, "Format", "MM/dd/yyyy");
            template.AddAttribute(59, "Value", (object)ViewModel.DateFrom);
            template.AddAttribute(60, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { ViewModel.DateFrom = value; }));
            template.AddAttribute(61, "ValueExpression", (object)(Expression<Func<DateTime>>)(() => ViewModel.DateFrom));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<DateTime>>(63);
            template.AddAttribute(64, "For", (object)(Expression<Func<DateTime>>)(() => ViewModel.DateFrom));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(66);
        builder.AddAttribute(67, "Field", "DateTo");
        builder.AddAttribute(68, "Enabled", ViewModel.IsEditableProperty("DateTo"));
        builder.AddAttribute(69, "ColSpan", (object)2);
        builder.AddAttribute(70, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(71, "<label class=\"k-label k-form-label\" for=\"dateTo\">Date To</label>");
            template.OpenComponent<TelerikDatePicker<DateTime>>(72);
            template.AddAttribute(73, "Id", "dateTo");
            template.AddAttribute(74, "Format", "MM/dd/yyyy");
            template.AddAttribute(75, "Value", (object)ViewModel.DateTo);
            template.AddAttribute(76, "ValueChanged", EventCallback.Factory.Create<DateTime>(this, value => { ViewModel.DateTo = value; }));
            template.AddAttribute(77, "ValueExpression", (object)(Expression<Func<DateTime>>)(() => ViewModel.DateTo));
            template.CloseComponent();
            template.OpenComponent<TelerikValidationMessage<DateTime>>(79);
            template.AddAttribute(80, "For", (object)(Expression<Func<DateTime>>)(() => ViewModel.DateTo));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(82);
        builder.AddAttribute(83, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(84, "<label class=\"k-label k-form-label\" for=\"estimated-interest\">Estimated Interest</label>");
            // Always disabled, so this box only displays EstimatedInterest. The ValueChanged
            // binding is kept for form consistency and is not triggered by the user.
            template.OpenComponent<TelerikNumericTextBox<decimal>>(85);
            template.AddAttribute(86, "Format", "C2");
            template.AddAttribute(87, "Arrows", false);
            template.AddAttribute(88, "Decimals", (object)2);
            template.AddAttribute(89, "Id", "estimated-interest");
            template.AddAttribute(90, "Enabled", false);
            template.AddAttribute(91, "Value", (object)ViewModel.EstimatedInterest);
            template.AddAttribute(92, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { ViewModel.EstimatedInterest = value; }));
            template.AddAttribute(93, "ValueExpression", (object)(Expression<Func<decimal>>)(() => ViewModel.EstimatedInterest));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(95);
        builder.AddAttribute(96, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(97, "<label class=\"k-label k-form-label\" for=\"actual-interest\">Actual Interest</label>");
            // Actual interest is nullable, so a blank box stays null rather than becoming zero.
            // Min 0 stops the widget from accepting negative amounts, and the step and decimals
            // limit entry to cents.
            template.OpenComponent<TelerikNumericTextBox<decimal?>>(98);
            template.AddAttribute(99, "Format", "C2");
            template.AddAttribute(100, "Min", (object?)(decimal?)0m);
            template.AddAttribute(101, "Step", (object?)(decimal?)0.01m);
            template.AddAttribute(102, "Arrows", false);
            template.AddAttribute(103, "Decimals", (object)2);
            // Gated by the same editability rule as the Calculate Interest button and the grid's
            // editable columns, so all three lock or unlock together.
            template.AddAttribute(104, "Enabled", ViewModel.IsEditableProperty("ActualInterest"));
            template.AddAttribute(105, "Id", "actual-interest");
            template.AddAttribute(106, "Value", (object?)ViewModel.ActualInterest);
            template.AddAttribute(107, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { ViewModel.ActualInterest = value; }));
            template.AddAttribute(108, "ValueExpression", (object)(Expression<Func<decimal?>>)(() => ViewModel.ActualInterest));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(110);
        builder.AddAttribute(111, "Template", (RenderFragment)(template =>
        {
            template.AddMarkupContent(112, "<label class=\"k-label k-form-label\" for=\"difference\">Difference</label>");
            // Read-only display of ViewModel.Difference. Because it is disabled, the user cannot
            // change it, and its value only changes when the view model sets it.
            template.OpenComponent<TelerikNumericTextBox<decimal?>>(113);
            template.AddAttribute(114, "Format", "C2");
            template.AddAttribute(115, "Arrows", false);
            template.AddAttribute(116, "Decimals", (object)2);
            template.AddAttribute(117, "Id", "difference");
            template.AddAttribute(118, "Enabled", false);
            template.AddAttribute(119, "Value", (object?)ViewModel.Difference);
            template.AddAttribute(120, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, value => { ViewModel.Difference = value; }));
            template.AddAttribute(121, "ValueExpression", (object)(Expression<Func<decimal?>>)(() => ViewModel.Difference));
            template.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<FormItem>(123);
        builder.AddAttribute(124, "Template", (RenderFragment)(template =>
        {
            template.OpenElement(125, "div");
            template.AddAttribute(126, "class", "modal-button-container");
            template.OpenComponent<TelerikButton>(127);
            // Runs the view model's CalculateInterest. Since it is built with this as receiver,
            // the component re-renders once the handler finishes.
            template.AddAttribute(128, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.CalculateInterest));
            template.AddAttribute(129, "Enabled", ViewModel.IsEditableProperty("ActualInterest"));
            template.AddAttribute(130, "Rounded", "full");
            template.AddAttribute(131, "Class", "primary-transparent");
            template.AddAttribute(132, "ChildContent", (RenderFragment)(content => content.AddContent(133, "Calculate Interest")));
            template.CloseComponent();
            template.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Fills the two-column group with a full-width grid and a validation message for the interest
    /// collection.
    /// </summary>
    private void RenderInterestGrid(RenderTreeBuilder builder)
    {
        builder.OpenElement(140, "div");
        builder.AddAttribute(141, "class", "k-form-field k-colspan-2");

        // Rows come from ViewModel.ReadItemsAsync instead of a bound Data list. Paging and
        // filtering are off, so one read supplies every row, and several rows can be selected at
        // once.
        builder.OpenComponent<NorroLin<MoneyMarketInterestGridItemViewModel>>(142);
        builder.AddAttribute(143, "HasEmptyStateTemplate", false);
        builder.AddAttribute(144, "OnReadItems", new Func<GridReadEventArgs, Task>(ViewModel.ReadItemsAsync));
        builder.AddAttribute(145, "Pageable", false);
        builder.AddAttribute(146, "FilterMode", (object)GridFilterMode.None);
        builder.AddAttribute(147, "GridSelectionMode", (object)GridSelectionMode.Multiple);
        builder.AddAttribute(148, "Columns", (RenderFragment)(columns =>
        {
            columns.OpenComponent<MoneyMarketInterestGridColumns>(149);
            // The estimated total reuses EstimatedInterest, the same value shown in the header
            // field, while the other totals come from their own view-model properties.
            columns.AddAttribute(150, "TotalEstimatedInterest", (object)ViewModel.EstimatedInterest);
            columns.AddAttribute(151, "TotalActualInterest", (object?)ViewModel.TotalActualInterest);
            columns.AddAttribute(152, "TotalDifference", (object?)ViewModel.TotalDifference);
            columns.AddAttribute(153, "TotalCheckAmount", (object?)ViewModel.TotalCheckAmount);
            columns.AddAttribute(154, "ShowDetails", new Action<MoneyMarketInterestGridItemViewModel>(ViewModel.ShowDetails));
            columns.AddAttribute(155, "IsEditable", ViewModel.IsEditableProperty("ActualInterest"));
            columns.CloseComponent();
        }));
        // Stores the rendered grid instance on the view model so view-model code can reach it. It
        // is assigned only once this branch renders, so it stays unset while the check is pending
        // or when access is refused.
        builder.AddComponentReferenceCapture(156, value => ViewModel.Grid = (NorroLin<MoneyMarketInterestGridItemViewModel>)value);
        builder.CloseComponent();

        // Shows errors that the validator attaches to AccountInterests as a whole, such as a rule
        // about the set of rows, directly under the grid.
        builder.OpenComponent<TelerikValidationMessage<ICollection<AccountInterestDto>>>(158);
        builder.AddAttribute(159, "For", (object)(Expression<Func<ICollection<AccountInterestDto>>>)(() => ViewModel.AccountInterests));
        builder.CloseComponent();

        builder.CloseElement();
    }

    /// <summary>
    /// Cancel is always shown. In Add mode the two post buttons follow it. In View mode a Reverse
    /// button is added only when ReverseTransactionIsEnabled is true. Any other mode shows Cancel
    /// alone.
    /// </summary>
    private void RenderFormButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(161, "div");
        builder.AddAttribute(162, "class", "modal-form-footer");

        builder.OpenComponent<TelerikButton>(163);
        // The plain Action is wrapped in an EventCallback so the click follows Blazor's normal
        // event path and triggers a re-render of this component.
        builder.AddAttribute(164, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnClose));
        builder.AddAttribute(165, "Class", "primary-link");
        builder.AddAttribute(166, "ChildContent", (RenderFragment)(content => content.AddContent(167, "Cancel")));
        builder.CloseComponent();

        if (ViewModel.ReverseTransactionIsEnabled && ViewModel.Mode == ModalMode.View)
        {
            builder.OpenComponent<TelerikButton>(168);
            // ReverseTransaction belongs to the view model. The totals modal rendered at the end
            // of BuildRenderTree shows once the view model raises
            // IsReverseTransactionModalVisible.
            builder.AddAttribute(169, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ReverseTransaction));
            builder.AddAttribute(170, "Rounded", "full");
            builder.AddAttribute(171, "ThemeColor", "primary");
            builder.AddAttribute(172, "ChildContent", (RenderFragment)(content => content.AddContent(173, "Reverse")));
            builder.CloseComponent();
        }

        if (ViewModel.Mode == ModalMode.Add)
        {
            builder.OpenComponent<TelerikButton>(174);
            // Both post buttons call view-model methods. What closing or resetting happens
            // afterwards is decided there, using the OnClose delegate that OnInitializedAsync
            // assigns.
            builder.AddAttribute(175, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAndCloseAsync));
            builder.AddAttribute(176, "Rounded", "full");
            builder.AddAttribute(177, "Class", "primary-transparent");
            builder.AddAttribute(178, "ChildContent", (RenderFragment)(content => content.AddContent(179, "Post and Close")));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(181);
            builder.AddAttribute(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.PostAndAnotherAsync));
            builder.AddAttribute(183, "Rounded", "full");
            builder.AddAttribute(184, "ThemeColor", "primary");
            builder.AddAttribute(185, "ChildContent", (RenderFragment)(content => content.AddContent(186, "Post and Add Another")));
            builder.CloseComponent();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The permission check is awaited first, so the view model only receives its StateHasChanged
    /// and OnClose delegates after the check returns, whatever the result.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var permission = await CheckPermissions();


        HavePostMoneyMarketPermission = permission;

        // InvokeAsync moves the re-render request onto the renderer's synchronization context,
        // which is needed when the view model calls it from a task that is not on that context.
        ViewModel.StateHasChanged = () => InvokeAsync(StateHasChanged); // its security loads in a background task
        ViewModel.OnClose = OnClose;
        base.OnInitialized();
    }
    
    /// <summary>
    /// Null while the check is pending, then true or false. BuildRenderTree branches on exactly
    /// these three states.
    /// </summary>
    public bool? HavePostMoneyMarketPermission { get; set; }

    /// <summary>
    /// Returns true only when the current user's group lists a permission whose Id matches the
    /// constant. A null user or a null permission list yields false through the null-conditional
    /// chain, and so does a list with no match.
    /// </summary>
    private async Task<bool> CheckPermissions()
    {
        var user = await UsersService.GetCurrentUser();
        var userPermissions = user?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == MoneyMarketPostPermissionId);
        var haveUserPermission = userPermissions != null;
        return haveUserPermission;
    }
}
