/*
 * Shows a modal window for editing an existing crop income budget, with the whole layout built in
 * BuildRenderTree. A caller opens it with OpenAsync, with or without department, officer, account,
 * farm and year filters; the injected view model loads while a loader fills the window. The form
 * fields bind straight to view model properties, and the in-cell editable grid below them gets its
 * rows from ViewModel.ReadItems and sends cell edits to ViewModel.OnItemEdit. Every
 * PropertyChanged from the view model re-renders the window. Reference capture gives the view
 * model the confirmation dialog and the grid so it can drive them, and Close resets the view model
 * before hiding.
 */
using Blazored.FluentValidation;
using LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Budgeting
{
    public class ModifyBudgetCropIncomeWindow : ComponentBase
    {
        /// <summary>
        /// Raw HTML shown after the text of each editable grid cell to mark it as editable. It is
        /// added with AddMarkupContent so the tag is rendered as markup and not escaped.
        /// </summary>
        private const string PencilIconMarkup =
            "<i class=\"fa fa-pencil\" aria-hidden=\"true\" style=\"float: right; margin-right: 15px;\"></i>";

        /// <summary>
        /// Every field binding, button and grid callback in this component reads or writes this one
        /// instance, so the window and the view model share all form and grid state.
        /// </summary>
        [Inject]
        public ModifyCropIncomeBudgetsViewModel ViewModel { get; set; }

        /// <summary>
        /// Changed only through OnVisibleChanged, which also re-renders, and passed to the
        /// TelerikWindow Visible parameter.
        /// </summary>
        public bool IsVisible { get; private set; } = false;

        /// <summary>
        /// While true, BuildWindowContent renders only a loader and returns, so the form and grid
        /// are not built against data that is still loading.
        /// </summary>
        public bool IsLoading { get; private set; }

        protected override async Task OnInitializedAsync()
        {
            // Any PropertyChanged raised by the view model re-renders the window, including
            // changes made from async loads and grid callbacks.
            ViewModel.PropertyChanged += (_, _) => this.StateHasChanged();
        }
        public async Task OpenAsync()
        {
            // The window is shown before the load begins so the loader is visible while LoadAsync
            // runs. IsLoading is then cleared and a final render shows the loaded form.
            OnVisibleChanged(true);
            IsLoading = true;
            await ViewModel.LoadAsync();
            IsLoading = false;
            StateHasChanged();
        }

        public async Task OpenAsync(int? departmentId, int? officerId, int? accountId, int? farmId, int? budgetYear)
        {
            // Same order of steps as the parameterless overload, but the prefilled filters are
            // passed on to the view model, and any of them may be null.
            OnVisibleChanged(true);
            IsLoading = true;
            await ViewModel.LoadAsync(departmentId, officerId, accountId, farmId, budgetYear);
            IsLoading = false;
            StateHasChanged();
        }

        public void Close()
        {
            // Reached from the title-bar Close action and from the Cancel button. The view model
            // is reset before hiding, so the next open starts from cleared state.
            IsLoading = false;
            ViewModel.Reset();
            OnVisibleChanged(false);
        }

        private void OnVisibleChanged(bool isVisible)
        {
            // Also the window's VisibleChanged callback, which keeps IsVisible in step when the
            // window hides itself. That path does not call ViewModel.Reset, unlike Close.
            IsVisible = isVisible;
            StateHasChanged();
        }

        private void OnDepartmentDropDownChange(object valueId)
        {
            // The helper receives the view model and the names of the DepartmentId and Departments
            // properties. Using nameof keeps those strings in step if the properties are renamed.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId,
                nameof(ModifyCropIncomeBudgetsViewModel.DepartmentId),
                nameof(ModifyCropIncomeBudgetsViewModel.Departments));
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The window takes sequences 0 to 11 and the confirmation dialog takes 12 and 13 as a
            // sibling after it. Fixed literal sequence numbers let the renderer match frames
            // between renders.
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Width", "1000px");
            builder.AddAttribute(2, "Centered", true);
            builder.AddAttribute(3, "Modal", true);
            builder.AddAttribute(4, "Draggable", false);
            builder.AddAttribute(5, "Resizable", false);
            builder.AddAttribute(6, "Height", "525px");
            builder.AddAttribute(7, "Visible", IsVisible);
            builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, OnVisibleChanged));
            builder.AddAttribute(9, "WindowTitle", (RenderFragment)(title => title.AddContent(0, "Modify Existing Budget - Crop Income")));
            builder.AddAttribute(10, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(0);
                actions.AddAttribute(1, "Name", "Close");
                actions.AddAttribute(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
                actions.CloseComponent();
            }));
            // The content is a method group cast to RenderFragment, so it runs each time the
            // window renders its content and reads IsLoading at that moment.
            builder.AddAttribute(11, "WindowContent", (RenderFragment)BuildWindowContent);
            builder.CloseComponent();

            // The dialog sits outside the window, so it is rendered whether or not the window is
            // visible.
            builder.OpenComponent<ConfirmationDialog>(12);
            // The reference is assigned once the dialog has rendered, so
            // ViewModel.ConfirmationDialog stays null until the first render completes.
            builder.AddComponentReferenceCapture(13, dialog => ViewModel.ConfirmationDialog = (ConfirmationDialog)dialog);
            builder.CloseComponent();
        }

        private void BuildWindowContent(RenderTreeBuilder content)
        {
            // The loader branch uses sequences 0 to 4 and returns early. The main content starts
            // at 10, so the two branches never share a sequence number.
            if (IsLoading)
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                content.OpenComponent<TelerikLoader>(2);
                content.AddAttribute(3, "Visible", IsLoading);
                content.AddAttribute(4, "Size", "lg");
                content.CloseComponent();
                content.CloseElement();
                return;
            }

            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "modal-form-content");
            content.OpenComponent<TelerikForm>(12);
            // Cast to the nullable enum so the attribute value has the type the parameter is
            // declared with.
            content.AddAttribute(13, "ButtonsLayout", (FormButtonsLayout?)FormButtonsLayout.Stretch);
            content.AddAttribute(14, "Model", ViewModel);
            content.AddAttribute(15, "FormItems", (RenderFragment)BuildFormItems);
            // An empty FormButtons fragment takes the place of the form's default buttons. Cancel
            // and Update are rendered in the footer below instead, outside the form.
            content.AddAttribute(16, "FormButtons", (RenderFragment)(buttons => { }));
            content.CloseComponent();
            // The grid goes in the same modal-form-content div, right after the form. Its
            // sequences start at 40 so they do not overlap the 10 to 16 used here.
            BuildBudgetGrid(content);
            content.CloseElement();

            content.OpenElement(20, "div");
            content.AddAttribute(21, "class", "modal-form-footer");
            content.OpenComponent<TelerikButton>(22);
            content.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            content.AddAttribute(24, "Class", "primary-link");
            content.AddAttribute(25, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Cancel")));
            content.CloseComponent();
            content.OpenComponent<TelerikButton>(26);
            // Update calls the view model directly. Its Enabled value is read from UpdateEnable at
            // render time, so it changes only when the window re-renders, for example on
            // PropertyChanged.
            content.AddAttribute(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.UpdateAsync));
            content.AddAttribute(28, "Enabled", ViewModel.UpdateEnable);
            content.AddAttribute(29, "Rounded", "full");
            content.AddAttribute(30, "ThemeColor", "primary");
            content.AddAttribute(31, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Update")));
            content.CloseComponent();
            content.CloseElement();
        }

        private void BuildFormItems(RenderTreeBuilder form)
        {
            // Two rows of fields: department, officer and budget year in three columns, then
            // account and farm in two. Each Field string names the view model property the item
            // edits.
            form.OpenComponent<FormGroup>(0);
            form.AddAttribute(1, "Columns", 3);
            form.AddAttribute(2, "ColumnSpacing", "15px");
            form.AddAttribute(3, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(0);
                group.AddAttribute(1, "Field", "DepartmentId");
                group.AddAttribute(2, "Template", (RenderFragment)BuildDepartmentItem);
                group.CloseComponent();

                group.OpenComponent<FormItem>(3);
                group.AddAttribute(4, "Field", "OfficerId");
                group.AddAttribute(5, "Template", (RenderFragment)BuildOfficerItem);
                group.CloseComponent();

                group.OpenComponent<FormItem>(6);
                group.AddAttribute(7, "Field", "BudgetYear");
                group.AddAttribute(8, "Template", (RenderFragment)BuildBudgetYearItem);
                group.CloseComponent();
            }));
            form.CloseComponent();

            form.OpenComponent<FormGroup>(10);
            form.AddAttribute(11, "Columns", 2);
            form.AddAttribute(12, "ColumnSpacing", "15px");
            form.AddAttribute(13, "ChildContent", (RenderFragment)(group =>
            {
                group.OpenComponent<FormItem>(0);
                group.AddAttribute(1, "Field", "AccountId");
                group.AddAttribute(2, "Template", (RenderFragment)BuildAccountItem);
                group.CloseComponent();

                group.OpenComponent<FormItem>(3);
                group.AddAttribute(4, "Field", "SelectedFarm");
                group.AddAttribute(5, "Template", (RenderFragment)BuildFarmItem);
                group.CloseComponent();
            }));
            form.CloseComponent();
        }

        private void BuildDepartmentItem(RenderTreeBuilder item)
        {
            item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"department\">Department *</label>");
            item.OpenComponent<TelerikDropDownList<BankDto, int?>>(1);
            item.AddAttribute(2, "Data", ViewModel.Departments);
            item.AddAttribute(3, "TextField", "Name");
            item.AddAttribute(4, "ValueField", "Id");
            item.AddAttribute(5, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
            // DropDownDisableHelper handles both this item-render hook and the OnChange above, so
            // department items and changes are handled in one place.
            item.AddAttribute(6, "OnItemRender", new Action<DropDownListItemRenderEventArgs<BankDto>>(DropDownDisableHelper.OnDropDownItemRender<BankDto>));
            item.AddAttribute(7, "Id", "department");
            item.AddAttribute(8, "Value", ViewModel.DepartmentId);
            // ValueChanged writes to the view model, and ValueExpression points at the same
            // property so the validation message below can find its errors.
            item.AddAttribute(9, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            item.AddAttribute(10, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
            item.CloseComponent();
            AddValidationMessage(item, 11, () => ViewModel.DepartmentId);
        }

        private void BuildOfficerItem(RenderTreeBuilder item)
        {
            item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"accountOfficer\">Officer</label>");
            item.OpenComponent<TelerikDropDownList<UserOutDto, int?>>(1);
            item.AddAttribute(2, "Data", ViewModel.Officers);
            item.AddAttribute(3, "TextField", "Name");
            item.AddAttribute(4, "ValueField", "Id");
            // With DefaultText "(All)", a null OfficerId is shown as all officers rather than as
            // an empty box.
            item.AddAttribute(5, "DefaultText", "(All)");
            item.AddAttribute(6, "Id", "accountOfficer");
            item.AddAttribute(7, "Value", ViewModel.OfficerId);
            item.AddAttribute(8, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.OfficerId = value));
            item.AddAttribute(9, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.OfficerId));
            item.AddAttribute(10, "DropDownListSettings", (RenderFragment)(settings =>
            {
                settings.OpenComponent<DropDownListPopupSettings>(0);
                settings.AddAttribute(1, "Height", "auto");
                settings.CloseComponent();
            }));
            item.CloseComponent();
            AddValidationMessage(item, 11, () => ViewModel.OfficerId);
        }

        private void BuildBudgetYearItem(RenderTreeBuilder item)
        {
            item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"budgetYear\">Budget Year *</label>");
            item.OpenComponent<TelerikNumericTextBox<int?>>(1);
            // Min and Max are cast to int? so they match the TelerikNumericTextBox<int?> type
            // argument that Value also uses.
            item.AddAttribute(2, "Min", (int?)ViewModel.MinYear);
            item.AddAttribute(3, "Max", (int?)ViewModel.MaxYear);
            item.AddAttribute(4, "Placeholder", " ");
            item.AddAttribute(5, "Id", "budgetYear");
            item.AddAttribute(6, "Value", ViewModel.BudgetYear);
            item.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.BudgetYear = value));
            item.AddAttribute(8, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.BudgetYear));
            item.CloseComponent();
            AddValidationMessage(item, 9, () => ViewModel.BudgetYear);
        }

        private void BuildAccountItem(RenderTreeBuilder item)
        {
            item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>");
            // The account autocomplete is filtered by the chosen officer and department. Picking
            // an account can also write DepartmentId back through DepartmentIdChanged, and no
            // validation message is rendered for this field.
            item.OpenComponent<Autocomplete>(1);
            item.AddAttribute(2, "RouteEntity", "account");
            item.AddAttribute(3, "Id", "account");
            item.AddAttribute(4, "OfficerId", ViewModel.OfficerId);
            item.AddAttribute(5, "IgnoreStatus", (bool?)false);
            item.AddAttribute(6, "Placeholder", "Choose an Account...");
            item.AddAttribute(7, "SelectedId", ViewModel.AccountId);
            // Unlike the other fields, this callback is typed int, not int?.
            item.AddAttribute(8, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => ViewModel.AccountId = value));
            item.AddAttribute(9, "DepartmentId", ViewModel.DepartmentId);
            item.AddAttribute(10, "DepartmentIdChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.DepartmentId = value));
            item.CloseComponent();
        }

        private void BuildFarmItem(RenderTreeBuilder item)
        {
            item.AddMarkupContent(0, "<label class=\"k-label k-form-label\" for=\"farm\">Farm *</label>");
            item.OpenComponent<Autocomplete>(1);
            item.AddAttribute(2, "RouteEntity", "farm");
            item.AddAttribute(3, "Id", "farm");
            // The farm list is scoped to the account chosen above, and OnlyOpenFarms limits it to
            // open farms.
            item.AddAttribute(4, "AccountId", (int?)ViewModel.AccountId);
            item.AddAttribute(5, "Placeholder", "-");
            item.AddAttribute(6, "OnlyOpenFarms", (bool?)true);
            item.AddAttribute(7, "SelectedIdNullable", ViewModel.SelectedFarm);
            item.AddAttribute(8, "SelectedIdNullableChanged", EventCallback.Factory.Create<int?>(this, value => ViewModel.SelectedFarm = value));
            item.CloseComponent();
            AddValidationMessage(item, 9, () => ViewModel.SelectedFarm);
        }

        /// <summary>
        /// Uses two consecutive sequence numbers, sequence and sequence + 1. Callers pass the
        /// number after their last one, for example 11 and 12 after the department drop-down's 10.
        /// </summary>
        private static void AddValidationMessage(RenderTreeBuilder builder, int sequence, Expression<Func<int?>> field)
        {
            builder.OpenComponent<TelerikValidationMessage<int?>>(sequence);
            builder.AddAttribute(sequence + 1, "For", field);
            builder.CloseComponent();
        }

        private void BuildBudgetGrid(RenderTreeBuilder content)
        {
            // The grid has no paging and no filtering, and cells are edited in place. Rows come
            // from ViewModel.ReadItems when the grid asks for data, and OnUpdate hands each
            // finished edit to ViewModel.OnItemEdit.
            content.OpenComponent<NorroLin<CropIncomeInfoOutDto>>(40);
            content.AddAttribute(41, "Height", "100%");
            content.AddAttribute(42, "Pageable", false);
            content.AddAttribute(43, "FilterMode", GridFilterMode.None);
            content.AddAttribute(44, "EditMode", GridEditMode.Incell);
            content.AddAttribute(45, "OnUpdate", new Action<GridCommandEventArgs>(ViewModel.OnItemEdit));
            content.AddAttribute(46, "OnReadItems", new Func<GridReadEventArgs, Task>(ViewModel.ReadItems));
            content.AddAttribute(47, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<GridColumn>(0);
                columns.AddAttribute(1, "Title", "Grain Security");
                columns.AddAttribute(2, "Field", "SecurityName");
                columns.AddAttribute(3, "Width", "170px");
                columns.AddAttribute(4, "Filterable", false);
                columns.AddAttribute(5, "Editable", false);
                columns.AddAttribute(6, "Sortable", false);
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(10);
                columns.AddAttribute(11, "Title", "Owner's Harvest (E=Est.)");
                columns.AddAttribute(12, "Field", "OwnerShare");
                columns.AddAttribute(13, "Width", "170px");
                columns.AddAttribute(14, "Filterable", false);
                columns.AddAttribute(15, "Editable", true);
                columns.AddAttribute(16, "Sortable", false);
                // The context is the row item as object, cast back to CropIncomeInfoOutDto. The
                // format "#,##0.000" shows 1234.5 as "1,234.500".
                columns.AddAttribute(17, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var income = context as CropIncomeInfoOutDto;
                    BuildEditableCell(cell, income.OwnerShare.ToString("#,##0.000"));
                }));
                // The editor allows no negatives and three decimals, matching the display format.
                // ValueChanged writes straight into the row object.
                columns.AddAttribute(18, "EditorTemplate", (RenderFragment<object>)(context => editor =>
                {
                    var income = context as CropIncomeInfoOutDto;
                    editor.OpenComponent<TelerikNumericTextBox<decimal>>(0);
                    editor.AddAttribute(1, "Min", 0m);
                    editor.AddAttribute(2, "Decimals", 3);
                    editor.AddAttribute(3, "Format", "#,##0.000");
                    editor.AddAttribute(4, "Value", income.OwnerShare);
                    editor.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => income.OwnerShare = value));
                    editor.AddAttribute(6, "ValueExpression", (Expression<Func<decimal>>)(() => income.OwnerShare));
                    editor.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<GridColumn>(20);
                columns.AddAttribute(21, "Title", "Default Price");
                // Because a Template is set below, the cell text comes from its "C4" format rather
                // than this {0:C}. For example, 5.25 shows as "$5.2500" under a US culture.
                columns.AddAttribute(22, "DisplayFormat", "{0:C}");
                columns.AddAttribute(23, "Field", "OwnerPrice");
                columns.AddAttribute(24, "Width", "170px");
                columns.AddAttribute(25, "Filterable", false);
                columns.AddAttribute(26, "Editable", true);
                columns.AddAttribute(27, "Sortable", false);
                columns.AddAttribute(28, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var income = context as CropIncomeInfoOutDto;
                    BuildEditableCell(cell, income.OwnerPrice.ToString("C4"));
                }));
                columns.AddAttribute(29, "EditorTemplate", (RenderFragment<object>)(context => editor =>
                {
                    var income = context as CropIncomeInfoOutDto;
                    editor.OpenComponent<TelerikNumericTextBox<decimal>>(0);
                    editor.AddAttribute(1, "Min", 0m);
                    editor.AddAttribute(2, "Decimals", 4);
                    editor.AddAttribute(3, "Format", "C4");
                    editor.AddAttribute(4, "Value", income.OwnerPrice);
                    editor.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => income.OwnerPrice = value));
                    editor.AddAttribute(6, "ValueExpression", (Expression<Func<decimal>>)(() => income.OwnerPrice));
                    editor.CloseComponent();
                }));
                columns.CloseComponent();
            }));
            // Gives the view model the grid so it can act on it. The reference stays null until
            // the grid first renders.
            content.AddComponentReferenceCapture(48, grid => ViewModel.BudgetItems = (NorroLin<CropIncomeInfoOutDto>)grid);
            content.CloseComponent();
        }

        private static void BuildEditableCell(RenderTreeBuilder cell, string text)
        {
            // A full-width inline-block div holds the value text, followed by the pencil icon
            // floated to the right.
            cell.OpenElement(0, "div");
            cell.AddAttribute(1, "style", "display: inline-block; width: 100%;");
            cell.OpenElement(2, "span");
            cell.AddContent(3, text);
            cell.CloseElement();
            cell.AddMarkupContent(4, PencilIconMarkup);
            cell.CloseElement();
        }
    }
}
