/*
 * Renders a department's daily cash balance sheet by building the render tree in code, with every
 * figure and input bound to the injected view model's Balancing data. On initialization it first
 * hooks the view model's re-render callback, then checks the current user for a permission with Id
 * 2302, and only then loads the sheet for the route's department. Save, print, re-open and submit
 * are all delegated to the view model, and submission passes through a dialog whose reference is
 * captured during rendering. Each helper opens its own region, so its sequence numbers can start
 * at zero without clashing with the caller's.
 */
#region

using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Shared;

#endregion

namespace LorvoVel.BlazorWasm.Features.DepartmentBalancing
{
    /// <summary>
    /// Two routes lead to the same page: without a segment, SelectedDepartment stays null; the :int
    /// constraint means a non-numeric segment does not match this page at all.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/DepartmentBalancing")]
    [Route("/DepartmentBalancing/{selectedDepartment:int}")]
    public class DepartmentBalancing : ComponentBase, IDisposable
    {
        /// <summary>
        /// Sets the input ranges: income and expense inputs accept 0 to MaxAmount, while the asset
        /// misc units and cost accept -MaxAmount to MaxAmount.
        /// </summary>
        private const decimal MaxAmount = 1000000000m;

        /// <summary>
        /// Holds all state the page shows and edits; every render reads it afresh and every input
        /// writes straight back into it.
        /// </summary>
        [Inject] private DepartmentBalancingViewModel ViewModel { get; set; }
        [Inject] public UsersService UsersService { get; set; }

        /// <summary>
        /// The order matters: the callback is wired before InitializeAsync so that view model
        /// updates made while loading can re-render the page. IsLoading stays true across the
        /// awaits, so the renders that happen meanwhile show neither the sheet nor the
        /// access-denied text.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            ViewModel.StateHasChanged = StateHasChanged;

            IsLoading = true;

            // While this await is pending, Blazor renders once with IsUserHavePermissions false
            // and IsLoading true, which produces empty output.
            IsUserHavePermissions = await CheckPermissions();

            if (IsUserHavePermissions)
            {
                await base.OnInitializedAsync();
                // The route value is read only here, once per component instance, and a null value
                // is passed on unchanged.
                await ViewModel.InitializeAsync(SelectedDepartment);
            }

            IsLoading = false;
        }

        /// <summary>
        /// Disposes the view model together with the component; the null check skips disposal if no
        /// instance was ever set.
        /// </summary>
        public void Dispose()
        {
            if (ViewModel != null)
                ViewModel.Dispose();
        }

        public bool IsUserHavePermissions { get; set; }
        public bool IsLoading { get; set; }

        /// <summary>
        /// Returns true only when the current user's group has a permission with Id 2302; a null
        /// user or a null permission list yields false.
        /// </summary>
        public async Task<bool> CheckPermissions()
        {
            var currentUser = await UsersService.GetCurrentUser();
            var permission = currentUser?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == 2302);
            return permission is not null;
        }

        [Parameter] public int? SelectedDepartment { get; set; }

        /// <summary>
        /// Assigned by the reference capture in BuildRenderTree, so it stays null until the first
        /// render that runs with permission.
        /// </summary>
        private SubmitAndVerifyDialog SubmitAndVerifyDialog { get; set; }

        /// <summary>
        /// Gives the dialog the view model's SubmitCashBalance, so submission starts from the
        /// dialog rather than being called directly from the button.
        /// </summary>
        public void ShowSubmitDialog()
        {
            SubmitAndVerifyDialog.Show(ViewModel.SubmitCashBalance);
        }

        /// <summary>
        /// Forwards the selected value to DropDownDisableHelper together with the names of the view
        /// model's ChosenDepartmentId and Departments properties.
        /// </summary>
        private void OnDepartmentDropDownChange(object valueId)
            => DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.ChosenDepartmentId), nameof(ViewModel.Departments));

        /// <summary>
        /// With permission, once loading has finished and the balancing is there, emits the sheet
        /// from top to bottom: header, cash management, income, expenses, misc adjustments,
        /// balances, fee details, per-security details, then the actions. Without permission, it emits the access-denied text only after loading has
        /// finished.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (IsUserHavePermissions && !IsLoading && ViewModel.Balancing != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "px-xl-3");
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "container-fluid");

                // The region gives RenderHeader its own sequence space, so its numbers starting at
                // 0 do not collide with the numbers used here.
                builder.OpenRegion(4);
                RenderHeader(builder);
                builder.CloseRegion();

                builder.AddMarkupContent(5, "<hr>");

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "row align-items-center pb-3");
                builder.AddMarkupContent(8, "<div class=\"col-2\"><h4>Today’s Activity</h4></div>");
                builder.AddMarkupContent(9, "<div class=\"col-3 text-center\"><h4>Previous Cash Balance</h4></div>");
                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "col-2 offset-2 text-right");
                builder.OpenElement(12, "h3");
                // With a null Balancing, the ?. makes the argument null and nothing is rendered;
                // otherwise "C" formats the value as currency in the current culture.
                builder.AddContent(13, ViewModel.Balancing?.PreviousCashBalance.ToString("C"));
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Only the first row of a group passes a section name; later rows pass null, and
                // RenderRowLabels then indents the label so it lines up under the first row's
                // label.
                RenderDetailsAmountRow(builder, 14, "Cash Management", "Purchases", ViewModel.Balancing?.CashManagementPurchases.ToString("C"));
                RenderDetailsAmountRow(builder, 15, null, "Sales", ViewModel.Balancing?.CashManagementSales.ToString("C"));
                // Every row helper wraps its output in a region opened at the sequence passed in,
                // so each call here takes a single outer sequence number.
                RenderSectionTotal(builder, 16, ViewModel.Balancing.CashManagementTotal.ToString("C"));

                builder.AddMarkupContent(17, "<hr>");

                // Each input row gets the current value to display, a setter that writes edits
                // back into Balancing, and an expression that tells the Telerik input which
                // property it is bound to.
                RenderInputRow(builder, 18, "Income", "Deposits", ViewModel.Balancing.IncomeDeposits,
                    value => ViewModel.Balancing.IncomeDeposits = value, () => ViewModel.Balancing.IncomeDeposits);
                RenderInputRow(builder, 19, null, "Escrow", ViewModel.Balancing.IncomeEscrow,
                    value => ViewModel.Balancing.IncomeEscrow = value, () => ViewModel.Balancing.IncomeEscrow);
                RenderInputRow(builder, 20, null, "Interest", ViewModel.Balancing.IncomeInterest,
                    value => ViewModel.Balancing.IncomeInterest = value, () => ViewModel.Balancing.IncomeInterest);
                RenderInputRow(builder, 21, null, "Non-check Items", ViewModel.Balancing.IncomeNonCheckItems,
                    value => ViewModel.Balancing.IncomeNonCheckItems = value, () => ViewModel.Balancing.IncomeNonCheckItems);
                // Section totals are read from Balancing as they are; this component does not add
                // them up itself.
                RenderSectionTotal(builder, 22, ViewModel.Balancing?.IncomeTotal.ToString("C"));

                builder.AddMarkupContent(23, "<hr>");

                RenderInputRow(builder, 24, "Expenses", "Disbursements", ViewModel.Balancing.ExpensesDisbursements,
                    value => ViewModel.Balancing.ExpensesDisbursements = value, () => ViewModel.Balancing.ExpensesDisbursements);
                RenderInputRow(builder, 25, null, "Escrow", ViewModel.Balancing.ExpensesEscrow,
                    value => ViewModel.Balancing.ExpensesEscrow = value, () => ViewModel.Balancing.ExpensesEscrow);
                RenderInputRow(builder, 26, null, "Non-expense Items", ViewModel.Balancing.ExpensesNonExpenseItems,
                    value => ViewModel.Balancing.ExpensesNonExpenseItems = value, () => ViewModel.Balancing.ExpensesNonExpenseItems);
                RenderSectionTotal(builder, 27, ViewModel.Balancing?.ExpensesTotal.ToString("C"));

                builder.AddMarkupContent(28, "<hr>");

                RenderDetailsAmountRow(builder, 29, "Misc. Adjustments", "Auto Fees", ViewModel.Balancing?.MiscAutoFees.ToString("C"));
                RenderDetailsAmountRow(builder, 30, null, "Manual Fees", ViewModel.Balancing?.MiscManualFees.ToString("C"));
                RenderSectionTotal(builder, 31, ViewModel.Balancing?.MiscTotal.ToString("C"));

                builder.AddMarkupContent(32, "<hr>");

                // The last argument decides whether the amount is wrapped in a span carrying an
                // "Open details" tooltip; the ending balance is shown without one.
                RenderBalanceRow(builder, 33, "row align-items-center py-3", "Ending Cash Balance", ViewModel.Balancing?.EndingCashBalance.ToString("C"), false);
                RenderBalanceRow(builder, 34, "row align-items-center pb-2", "Cash Balance from FARM", ViewModel.Balancing?.CashBalanceFromFarm.ToString("C"), true);
                RenderBalanceRow(builder, 35, "row align-items-center pb-2", "Difference", ViewModel.Balancing?.Difference.ToString("C"), true);

                builder.AddMarkupContent(36, "<hr>");

                // The static header uses col-3 and col-2 widths, matching the label and value
                // cells that RenderFeeRow emits below it.
                builder.AddMarkupContent(37, "<div class=\"row align-items-end pb-3\"><div class=\"col-3\"><h4>Fee Details</h4></div>"
                    + "<div class=\"col-2 text-right\"><h5 class=\"pr-xl-4\">Auto Fee Calculation</h5></div>"
                    + "<div class=\"col-2 text-right\"><h5 class=\"pr-xl-4\">Manual Fee Calculation</h5></div></div>");
                RenderFeeRow(builder, 38, "Previous Balance", ViewModel.Balancing?.FeeDetailsPreviousBalanceAuto.ToString("C"),
                    ViewModel.Balancing?.FeeDetailsPreviousBalanceManual.ToString("C"), false);
                RenderFeeRow(builder, 39, "Current Balance", ViewModel.Balancing?.FeeDetailsCurrentBalanceAuto.ToString("C"),
                    ViewModel.Balancing?.FeeDetailsCurrentBalanceManual.ToString("C"), false);
                // Passing true makes the label and both fee values bold for the totals row.
                RenderFeeRow(builder, 40, "Total Fees Today", ViewModel.Balancing?.FeeDetailsTotalFeesAuto.ToString("C"),
                    ViewModel.Balancing?.FeeDetailsTotalFeesManual.ToString("C"), true);

                builder.AddMarkupContent(41, "<hr>");

                builder.OpenRegion(42);
                RenderDetails(builder);
                builder.CloseRegion();

                // The actions are left out once the sheet is submitted; the header's Re-Open
                // button is enabled only in that submitted state, so at most one path is usable at
                // a time.
                if (!ViewModel.Balancing.IsSubmitted)
                {
                    builder.OpenRegion(43);
                    RenderActions(builder);
                    builder.CloseRegion();
                }

                // Closes the container and padding divs; the checks component and the dialog are
                // added after them, outside the page layout.
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<Checks.Checks>(44);
                // The checks component gets its own child view model from the page's view model.
                builder.AddAttribute(45, "ViewModel", ViewModel.CheckViewModel);
                builder.CloseComponent();

                builder.OpenComponent<SubmitAndVerifyDialog>(46);
                // The dialog's visibility and selection state come from the view model and are
                // passed in again on every render.
                builder.AddAttribute(47, "IsVisible", ViewModel.IsSubmitAndVerifyDialogVisible);
                builder.AddAttribute(48, "IsSelected", ViewModel.IsConfirmed);
                // The reference is captured again on each render, so ShowSubmitDialog always calls
                // the dialog instance that is currently rendered.
                builder.AddComponentReferenceCapture(49, dialog => SubmitAndVerifyDialog = (SubmitAndVerifyDialog)dialog);
                builder.CloseComponent();
                // The return stops the permitted path from falling through to the access-denied
                // markup below.
                return;
            }

            // Skipping this while IsLoading is true keeps the denial message from flashing during
            // the permission check.
            if (!IsLoading && !IsUserHavePermissions)
                builder.AddMarkupContent(50, "<div class=\"content ml-3 mt-3\"><span>Access denied. You don't have a permission.</span></div>");
        }

        /// <summary>
        /// Builds the title, adding " - " and the department name when a department is chosen, the
        /// processing date as MM/dd/yyyy, a Re-Open button and the department drop-down.
        /// </summary>
        private void RenderHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row justify-content-between py-4");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-9");
            builder.OpenElement(4, "h3");
            builder.AddContent(5, "Department Cash Balance Sheet ");
            // When no department is chosen this adds an empty string, so the title shows only its
            // fixed text.
            builder.AddContent(6, ViewModel.ChosenDepartment != null ? "- " + ViewModel.ChosenDepartment.Name : "");
            builder.CloseElement();
            builder.OpenElement(7, "h4");
            builder.AddContent(8, "System Date: ");
            builder.AddContent(9, ViewModel.Balancing?.ProcessingDate.ToString("MM/dd/yyyy"));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "col-3");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex align-items-end");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "mr-3");
            // Enabled only when Balancing exists and IsSubmitted is true; a null Balancing gives
            // false, so the button is disabled.
            RenderButton(builder, 16, "Re-Open", ViewModel.Balancing?.IsSubmitted ?? false,
                EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.ReOpen));
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex flex-column");
            builder.AddMarkupContent(19, "<div>Department</div>");

            // Value and ValueChanged are set by hand instead of through @bind, so the Telerik
            // drop-down also needs this expression to know which property it is bound to.
            Expression<Func<int>> valueExpression = () => ViewModel.ChosenDepartmentId;
            // The popup height is set to auto through a child settings component, which is
            // rendered as a fragment.
            RenderFragment dropDownSettings = settingsBuilder =>
            {
                settingsBuilder.OpenComponent<DropDownListPopupSettings>(0);
                settingsBuilder.AddAttribute(1, "Height", "auto");
                settingsBuilder.CloseComponent();
            };

            // The list items are BankDto objects, shown by Name and selected by Id. ValueChanged
            // writes ChosenDepartmentId, OnChange forwards the value to the disable helper, and
            // OnItemRender lets the same helper act on each item as it is drawn.
            builder.OpenComponent<TelerikDropDownList<BankDto, int>>(20);
            builder.AddAttribute(21, "Data", ViewModel.Departments);
            builder.AddAttribute(22, "TextField", "Name");
            builder.AddAttribute(23, "ValueField", "Id");
            builder.AddAttribute(24, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            builder.AddAttribute(25, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender));
            builder.AddAttribute(26, "Id", "department");
            builder.AddAttribute(27, "Value", ViewModel.ChosenDepartmentId);
            builder.AddAttribute(28, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.ChosenDepartmentId = value));
            builder.AddAttribute(29, "ValueExpression", valueExpression);
            builder.AddAttribute(30, "DropDownListSettings", dropDownSettings);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Lays out one column per cash management detail plus a Totals column, then the asset
        /// balancing block, whose columns are padded to line up with that grid.
        /// </summary>
        private void RenderDetails(RenderTreeBuilder builder)
        {
            var details = ViewModel.Balancing.CashManagementDetails;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");
            builder.OpenElement(2, "div");
            // Up to three securities keep the block at col-9; with four or more it takes the full
            // width. For example, 2 details give col-9 and 4 give col.
            builder.AddAttribute(3, "class", details.Count() > 3 ? "col" : "col-9");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row align-items-center pb-3");
            builder.AddMarkupContent(6, "<div class=\"col-3\"><h4 class=\"mb-0\">Cash Management Details</h4></div>");
            // The sequence numbers stay the same on every pass of the loop; Blazor expects this
            // for repeated content, and the differ still tells the items apart by their position.
            foreach (var detail in details)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "col font-weight-bold text-right");
                builder.AddContent(9, detail.SecurityName);
                builder.CloseElement();
            }
            builder.AddMarkupContent(10, "<div class=\"col font-weight-bold text-right\"><h4 class=\"mb-0\">Totals</h4></div>");
            builder.CloseElement();

            // Each call passes a selector for one detail field; RenderDetailRow shows that field
            // for every security and their sum in the Totals column.
            RenderDetailRow(builder, 11, "row pb-2", "Yesterday's Balance", d => d.YesterdayTotal);
            builder.AddMarkupContent(12, "<div class=\"row pb-2\"><div class=\"col-3 font-weight-bold\">Today’s Transactions</div></div>");
            RenderDetailRow(builder, 13, "row pb-2", "Debit / Sale", d => d.Debit);
            RenderDetailRow(builder, 14, "row pb-4", "Credit / Purchase", d => d.Credit);
            RenderDetailRow(builder, 15, "row pb-2", "Days Total", d => d.Total);
            RenderDetailRow(builder, 16, "row pb-2", "Current Balance", d => d.Current);

            builder.AddMarkupContent(17, "<hr>");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "row align-items-end pb-3");
            builder.AddMarkupContent(20, "<div class=\"col-3\"><h4 class=\"mb-0\">Asset Balancing</h4></div>");
            builder.AddMarkupContent(21, "<div class=\"col font-weight-bold text-right\">Units</div>");
            builder.AddMarkupContent(22, "<div class=\"col font-weight-bold text-right\">Cost</div>");
            // Pads the header so that Units, Cost and the empty cells fill as many columns as the
            // security columns plus Totals above.
            RenderEmptyColumns(builder, 23);
            builder.CloseElement();

            var assetBalance = ViewModel.Balancing.AssetBalance;
            RenderAssetRow(builder, 24, "Yesterday's Balance", assetBalance.YesterdayUnits, assetBalance.YesterdayCost, false);
            // Each security adds a row of its units and cost with the same sequence number, and
            // that row is never bold.
            foreach (var security in assetBalance.Securities)
                RenderAssetRow(builder, 25, security.SecurityName, security.Units, security.Cost, false);

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "row pb-2 align-items-center");
            builder.AddMarkupContent(28, "<div class=\"col-3\">Today’s Misc. Activity</div>");
            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col text-right");
            // Misc units are nullable, accept values down to -MaxAmount and take three decimals.
            // No format is passed, so the input shows the raw number with the "0.000" placeholder.
            RenderNumericTextBox<decimal?>(builder, 31, -MaxAmount, MaxAmount, 3, "0.000", null,
                ViewModel.Balancing.AssetBalance.TodayMiscUnits,
                value => ViewModel.Balancing.AssetBalance.TodayMiscUnits = value,
                () => ViewModel.Balancing.AssetBalance.TodayMiscUnits);
            builder.CloseElement();
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col text-right");
            // Here T is inferred as decimal; the cost is shown with the C2 currency format and may
            // be negative.
            RenderNumericTextBox(builder, 34, -MaxAmount, MaxAmount, 2, "0.00", "C2",
                ViewModel.Balancing.AssetBalance.TodayMiscCost,
                value => ViewModel.Balancing.AssetBalance.TodayMiscCost = value,
                () => ViewModel.Balancing.AssetBalance.TodayMiscCost);
            builder.CloseElement();
            RenderEmptyColumns(builder, 35);
            builder.CloseElement();

            // The current totals are read from AssetBalance as they are and shown in bold.
            RenderAssetRow(builder, 36, "Current Total", assetBalance.CurrentUnits, assetBalance.CurrentCost, true);

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Print Checks is enabled only when IsSumValid is true, and Save is always enabled. Verify
        /// &amp; Submit depends on CanVerifyAndSubmit and opens the dialog rather than submitting
        /// straight away.
        /// </summary>
        private void RenderActions(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-content-end pb-3 pt-3");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "pl-3");
            RenderButton(builder, 4, "Print Checks", ViewModel.IsSumValid,
                EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.PrintChecks));
            builder.CloseElement();

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "pl-3");
            RenderButton(builder, 7, "Save", true,
                EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.SaveAsync));
            builder.CloseElement();

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "pl-3");
            RenderButton(builder, 10, "Verify & Submit", ViewModel.CanVerifyAndSubmit,
                EventCallback.Factory.Create<MouseEventArgs>(this, ShowSubmitDialog));
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Wraps a rounded primary TelerikButton in a region, so callers use one sequence number.
        /// The text is passed as a ChildContent fragment, and enabled maps to the button's Enabled
        /// parameter.
        /// </summary>
        private static void RenderButton(RenderTreeBuilder builder, int sequence, string text, bool enabled, EventCallback<MouseEventArgs> onClick)
        {
            RenderFragment content = contentBuilder => contentBuilder.AddContent(0, text);

            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikButton>(0);
            builder.AddAttribute(1, "Enabled", enabled);
            builder.AddAttribute(2, "OnClick", onClick);
            builder.AddAttribute(3, "Rounded", "full");
            builder.AddAttribute(4, "ThemeColor", "primary");
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// With a section, emits a bold col-3 heading followed by a col-2 label. Without one, it
        /// emits only the label with offset-3, so it sits in the same column. Leaving out sequences
        /// 0–2 in that case is fine because the numbers are constants.
        /// </summary>
        private static void RenderRowLabels(RenderTreeBuilder builder, string section, string label)
        {
            if (section != null)
            {
                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "col-3 font-weight-bold");
                builder.AddContent(2, section);
                builder.CloseElement();
            }

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", section != null ? "col-2" : "offset-3 col-2");
            builder.AddContent(5, label);
            builder.CloseElement();
        }

        /// <summary>
        /// Shows a read-only amount under an "Open details" tooltip; no click handler is attached
        /// here.
        /// </summary>
        private static void RenderDetailsAmountRow(RenderTreeBuilder builder, int sequence, string section, string label, string amount)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row pb-2");
            builder.OpenRegion(2);
            RenderRowLabels(builder, section, label);
            builder.CloseRegion();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-2 text-right");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "px-xl-4");
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "title", "Open details");
            builder.AddContent(9, amount);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Uses the same label layout as the amount rows, but places an editable currency box with
        /// two decimals and the range 0 to MaxAmount in the value column.
        /// </summary>
        private void RenderInputRow(RenderTreeBuilder builder, int sequence, string section, string label, decimal value,
            Action<decimal> setValue, Expression<Func<decimal>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row pb-2 align-items-center");
            builder.OpenRegion(2);
            RenderRowLabels(builder, section, label);
            builder.CloseRegion();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-2 text-right");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "px-xl-4");
            RenderNumericTextBox(builder, 7, 0m, MaxAmount, 2, "0.00", "C2", value, setValue, valueExpression);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Every input is enabled or disabled together through ViewModel.CanEdit. A DebounceDelay
        /// of 0 sends each change to ValueChanged at once. Because the callback is created with
        /// this as its receiver, the page re-renders after each edit.
        /// </summary>
        private void RenderNumericTextBox<T>(RenderTreeBuilder builder, int sequence, T min, T max, int decimals, string placeholder,
            string format, T value, Action<T> setValue, Expression<Func<T>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TelerikNumericTextBox<T>>(0);
            builder.AddAttribute(1, "Arrows", false);
            builder.AddAttribute(2, "Min", min);
            builder.AddAttribute(3, "Max", max);
            builder.AddAttribute(4, "Decimals", decimals);
            builder.AddAttribute(5, "Placeholder", placeholder);
            // The Format attribute keeps its fixed sequence number whether or not it is added, so
            // the differ stays consistent between renders.
            if (format != null)
                builder.AddAttribute(6, "Format", format);
            builder.AddAttribute(7, "Class", "text-right");
            builder.AddAttribute(8, "DebounceDelay", 0);
            builder.AddAttribute(9, "Enabled", ViewModel.CanEdit);
            builder.AddAttribute(10, "Value", value);
            builder.AddAttribute(11, "ValueChanged", EventCallback.Factory.Create(this, setValue));
            builder.AddAttribute(12, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Puts the total in a col-2 cell offset by seven columns, as a bold-sized h5 heading.
        /// </summary>
        private static void RenderSectionTotal(RenderTreeBuilder builder, int sequence, string total)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-2 offset-7 text-right");
            builder.OpenElement(2, "div");
            builder.OpenElement(3, "h5");
            builder.AddContent(4, total);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Centres the title in a col-3 cell offset by two and shows the amount as an h3 in a
        /// right-aligned col-2 cell. When hasDetails is true, the amount also gets an "Open
        /// details" tooltip.
        /// </summary>
        private static void RenderBalanceRow(RenderTreeBuilder builder, int sequence, string rowClass, string title, string amount, bool hasDetails)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-3 offset-2 text-center");
            builder.OpenElement(4, "h4");
            builder.AddContent(5, title);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-2 offset-2 text-right");
            builder.OpenElement(8, "h3");
            // The two branches use different sequence numbers, so switching hasDetails for the
            // same row changes the output cleanly.
            if (hasDetails)
            {
                builder.OpenElement(9, "span");
                builder.AddAttribute(10, "title", "Open details");
                builder.AddContent(11, amount);
                builder.CloseElement();
            }
            else
            {
                builder.AddContent(12, amount);
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// For a total row, valueClass is computed once and shared by both fee cells, so the auto
        /// and manual values are always bolded together.
        /// </summary>
        private static void RenderFeeRow(RenderTreeBuilder builder, int sequence, string label, string autoFee, string manualFee, bool isTotal)
        {
            var valueClass = isTotal ? "col-2 text-right font-weight-bold" : "col-2 text-right";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row align-items-center pb-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", isTotal ? "col-3 font-weight-bold" : "col-3");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", valueClass);
            builder.OpenElement(7, "span");
            builder.AddAttribute(8, "class", "pr-xl-4");
            builder.AddContent(9, autoFee);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", valueClass);
            builder.OpenElement(12, "span");
            builder.AddAttribute(13, "class", "pr-xl-4");
            builder.AddContent(14, manualFee);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Prints the selected field as currency for each detail, then their sum in a bold Totals
        /// cell. For example, YesterdayTotal values of 100 and 250 show as $100.00, $250.00 and
        /// $350.00 under a US culture.
        /// </summary>
        private void RenderDetailRow(RenderTreeBuilder builder, int sequence, string rowClass, string label,
            Func<CashManagementDetailDto, decimal> selector)
        {
            var details = ViewModel.Balancing.CashManagementDetails;

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", rowClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "col-3");
            builder.AddContent(4, label);
            builder.CloseElement();
            foreach (var detail in details)
            {
                builder.OpenElement(5, "div");
                builder.AddAttribute(6, "class", "col text-right");
                builder.AddContent(7, selector(detail).ToString("C"));
                builder.CloseElement();
            }
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col text-right font-weight-bold");
            // Sum goes through the details a second time with the same selector, so the total
            // always matches the cells printed above.
            builder.AddContent(10, details.Sum(selector).ToString("C"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Units are formatted with three decimals, or left blank when null; cost is formatted as
        /// currency. For example, 12.5 units show as "12.500". A true isTotal bolds the label and
        /// both values.
        /// </summary>
        private void RenderAssetRow(RenderTreeBuilder builder, int sequence, string label, decimal? units, decimal cost, bool isTotal)
        {
            var valueClass = isTotal ? "col text-right font-weight-bold" : "col text-right";

            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row pb-2");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", isTotal ? "col-3 font-weight-bold" : "col-3");
            builder.AddContent(4, label);
            builder.CloseElement();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", valueClass);
            builder.AddContent(7, units?.ToString("F3") ?? "");
            builder.CloseElement();
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", valueClass);
            builder.AddContent(10, cost.ToString("C"));
            builder.CloseElement();
            RenderEmptyColumns(builder, 11);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Adds one empty cell fewer than the number of details. With 3 securities the detail rows
        /// have 4 flexible columns (3 plus Totals), and the asset rows match them with Units, Cost
        /// and 2 empty cells. With 0 or 1 details the loop adds nothing.
        /// </summary>
        private void RenderEmptyColumns(RenderTreeBuilder builder, int sequence)
        {
            for (var i = 0; i < ViewModel.Balancing.CashManagementDetails.Count() - 1; i++)
                builder.AddMarkupContent(sequence, "<div class=\"col font-weight-bold text-right\"></div>");
        }
    }
}
