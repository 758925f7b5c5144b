/*
 * Renders a modal window for recording actual inventory. It has a form of dependent selectors
 * (department, officer, security, account, farm) above an editable grid of location rows, with
 * footer buttons that save. The component itself keeps only its visibility. Form values, lists,
 * loading state and saving all live in the injected view model, and any PropertyChanged raised by
 * that view model re-renders the window. Show initializes the view model before making the window
 * visible. Both Add buttons run the view model's add, then either close the window with defaults
 * reset, or scroll back to the Account field and clear the rows for another entry. All markup is
 * built by hand, with each nested section split into its own render method.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory.ViewModels;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.InventoryDtos;
using ContextMenuComponent = LorvoVel.BlazorWasm.Shared.Components.ContextMenu.ContextMenu;

namespace LorvoVel.BlazorWasm.Features.Components.ActualInventory
{
    /// <summary>
    /// Takes no parameters: a holder calls the public Show to open it, and it hides itself through
    /// Close or through the window's own Close action.
    /// </summary>
    public class AddActualInventoryModal : ComponentBase
    {
        /// <summary>
        /// Used only by OnAddActualAndAddAnother, to scroll the page back to the Account field.
        /// </summary>
        [Inject]
        private JSHelper JSHelper { get; set; }

        /// <summary>
        /// Serves as the TelerikForm model as well as the data source, so the validation messages
        /// below read and validate its properties directly.
        /// </summary>
        [Inject]
        private AddActualInventoryViewModel ViewModel { get; set; }

        /// <summary>
        /// Must match the Id given to the Account autocomplete ("account"), since this is the
        /// element scrolled to after "Add Actual and Add Another".
        /// </summary>
        private readonly string _scrollToElement = "account";

        #region Properties

        /// <summary>
        /// Fed to the window's Visible attribute; it changes only through VisibleChanged.
        /// </summary>
        private bool IsVisible { get; set; }

        #endregion

        protected override async Task OnInitializedAsync()
        {
            // Re-renders whenever the view model raises PropertyChanged, for example when
            // IsLoading flips after a load. Changes made outside this component's event callbacks
            // would otherwise not reach the screen.
            ViewModel.PropertyChanged += (_, _) => StateHasChanged();
        }

        #region Layout

        /// <summary>
        /// Sequence numbers are constants tied to their position in the source, so the renderer can
        /// match frames between renders; keep each one unique within its builder when adding
        /// frames. The window is modal, fixed at 980px wide and 80px shorter than the viewport, and
        /// cannot be dragged or resized.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TelerikWindow>(0);
            builder.AddAttribute(1, "Width", "980px");
            builder.AddAttribute(2, "Centered", true);
            builder.AddAttribute(3, "Modal", true);
            builder.AddAttribute(4, "Draggable", false);
            builder.AddAttribute(5, "Resizable", false);
            builder.AddAttribute(6, "Height", "calc(100% - 80px)");
            builder.AddAttribute(7, "Visible", IsVisible);
            // The window raises this with false when its Close action is clicked. That path only
            // hides the window and does not run ViewModel.SetDefaults, unlike Cancel, which goes
            // through Close.
            builder.AddAttribute(8, "VisibleChanged", EventCallback.Factory.Create<bool>(this, VisibleChanged));
            builder.AddAttribute(9, "WindowTitle", (RenderFragment)(title => title.AddContent(10, "Add Actual Inventory")));
            // Only the built-in Close action is shown in the title bar.
            builder.AddAttribute(11, "WindowActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<WindowAction>(12);
                actions.AddAttribute(13, "Name", "Close");
                actions.CloseComponent();
            }));
            builder.AddAttribute(14, "WindowContent", (RenderFragment)RenderWindowContent);
            builder.CloseComponent();
        }

        /// <summary>
        /// While the view model is loading, only a centered loader is built and the method returns
        /// early. The form, the grid and its reference capture therefore do not exist until loading
        /// ends.
        /// </summary>
        private void RenderWindowContent(RenderTreeBuilder builder)
        {
            if (ViewModel.IsLoading)
            {
                builder.OpenElement(15, "div");
                builder.AddAttribute(16, "class", "d-flex align-items-center justify-content-center w-100 h-100");
                builder.OpenComponent<TelerikLoader>(18);
                builder.AddAttribute(19, "Visible", ViewModel.IsLoading);
                builder.AddAttribute(20, "Size", "lg");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "modal-form-content");

            // FormItems supplies custom templates for each field. Setting FormButtons to an empty
            // fragment stops the form from rendering its default submit button, so saving happens
            // only through the footer buttons.
            builder.OpenComponent<TelerikForm>(24);
            builder.AddAttribute(25, "Model", ViewModel);
            builder.AddAttribute(26, "FormItems", (RenderFragment)RenderFormItems);
            builder.AddAttribute(117, "FormButtons", (RenderFragment)(buttons => { }));
            builder.CloseComponent();

            // The grid has no paging or filtering, and its rows are fetched by
            // ViewModel.ReadItems. The captured reference is stored on the view model so the view
            // model can reach this grid instance.
            builder.OpenComponent<NorroLin<InventoryInDto>>(119);
            builder.AddAttribute(120, "Height", "calc(100vh - 575px)");
            builder.AddAttribute(121, "Pageable", false);
            builder.AddAttribute(122, "FilterMode", GridFilterMode.None);
            builder.AddAttribute(123, "OnReadItems", (Func<GridReadEventArgs, Task>)ViewModel.ReadItems);
            builder.AddAttribute(124, "Columns", (RenderFragment)RenderInventoryColumns);
            builder.AddComponentReferenceCapture(165, grid => ViewModel.InventoryListGrid = (NorroLin<InventoryInDto>)grid);
            builder.CloseComponent();

            builder.OpenElement(167, "div");
            builder.AddAttribute(168, "class", "k-display-flex justify-content-end mt-3");
            builder.OpenComponent<TelerikButton>(170);
            builder.AddAttribute(171, "Rounded", "full");
            builder.AddAttribute(172, "ThemeColor", "primary");
            // "+ Add Location" is enabled only once a farm has been chosen (SelectedFarm > 0).
            builder.AddAttribute(173, "Enabled", ViewModel.SelectedFarm > 0);
            builder.AddAttribute(174, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ViewModel.OnAddNewInventory));
            builder.AddAttribute(175, "ChildContent", (RenderFragment)(content => content.AddContent(176, "+ Add Location")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(178, "div");
            builder.AddAttribute(179, "class", "modal-form-footer");

            builder.OpenComponent<TelerikButton>(181);
            builder.AddAttribute(182, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddAttribute(183, "Class", "primary-link");
            builder.AddAttribute(184, "ChildContent", (RenderFragment)(content => content.AddContent(185, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(187);
            builder.AddAttribute(188, "Rounded", "full");
            builder.AddAttribute(189, "class", "primary-transparent");
            builder.AddAttribute(190, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddActual));
            // Enabled only when AddEnabled is true and every row has positive Bushels and a chosen
            // location. For example, rows (10.5 bushels, location 4) and (0 bushels, location 7)
            // disable it because of the second row. All returns true for an empty list, so with no
            // rows AddEnabled alone decides.
            builder.AddAttribute(191, "Enabled", ViewModel.AddEnabled && ViewModel.InventoryList.All(inventory => inventory.Bushels > decimal.Zero && inventory.LocationId > 0));
            builder.AddAttribute(192, "ChildContent", (RenderFragment)(content => content.AddContent(193, "Add Actual")));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(195);
            builder.AddAttribute(196, "Rounded", "full");
            builder.AddAttribute(197, "ThemeColor", "primary");
            builder.AddAttribute(198, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddActualAndAddAnother));
            // Uses the same enabling rule as "Add Actual".
            builder.AddAttribute(199, "Enabled", ViewModel.AddEnabled && ViewModel.InventoryList.All(inventory => inventory.Bushels > decimal.Zero && inventory.LocationId > 0));
            builder.AddAttribute(200, "ChildContent", (RenderFragment)(content => content.AddContent(201, "Add Actual and Add Another")));
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// Lays the fields out in a three-column group with 15px between columns.
        /// </summary>
        private void RenderFormItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FormGroup>(27);
            builder.AddAttribute(28, "Columns", 3);
            builder.AddAttribute(29, "ColumnSpacing", "15px");
            builder.AddAttribute(30, "ChildContent", (RenderFragment)RenderFormGroupItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Rows come out as Department, Officer, spacer; then Security spanning two columns,
        /// spacer; then Account, Farm, spacer. The empty k-colspan-1 divs fill each row's last cell
        /// so the next field starts on a new row.
        /// </summary>
        private void RenderFormGroupItems(RenderTreeBuilder builder)
        {
            builder.OpenComponent<FormItem>(31);
            builder.AddAttribute(32, "class", "mt-3");
            builder.AddAttribute(33, "Field", "DepartmentId");
            builder.AddAttribute(34, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(35, "<label class=\"k-label k-form-label\" for=\"department\">Department *</label>");
                template.OpenComponent<TelerikDropDownList<BankDto, int?>>(36);
                template.AddAttribute(37, "Data", ViewModel.Departments);
                template.AddAttribute(38, "TextField", "Name");
                template.AddAttribute(39, "ValueField", "Id");
                // OnChange is handed to DropDownDisableHelper together with the view model and the
                // property names, separately from ValueChanged, which sets DepartmentId.
                template.AddAttribute(40, "OnChange", EventCallback.Factory.Create<object>(this, OnDepartmentDropDownChange));
                // Each item is passed through DropDownDisableHelper.OnDropDownItemRender while the
                // list renders.
                template.AddAttribute(41, "OnItemRender", (Action<DropDownListItemRenderEventArgs<BankDto>>)DropDownDisableHelper.OnDropDownItemRender<BankDto>);
                template.AddAttribute(42, "Id", "department");
                template.AddAttribute(43, "Value", ViewModel.DepartmentId);
                template.AddAttribute(44, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => { ViewModel.DepartmentId = value; }));
                template.AddAttribute(45, "ValueExpression", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                template.CloseComponent();
                template.OpenComponent<TelerikValidationMessage<int?>>(47);
                template.AddAttribute(48, "For", (Expression<Func<int?>>)(() => ViewModel.DepartmentId));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(50);
            builder.AddAttribute(51, "Field", "SelectedOfficer");
            builder.AddAttribute(52, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(53, "<label class=\"k-label k-form-label\" for=\"officer\">Officer</label>");
                template.OpenComponent<TelerikDropDownList<UserOutDto, int>>(54);
                template.AddAttribute(55, "Data", ViewModel.Officers);
                template.AddAttribute(56, "TextField", "Name");
                template.AddAttribute(57, "ValueField", "Id");
                // The value is a non-nullable int, so an unset officer is 0, and Telerik shows
                // DefaultText "All" when the value equals the type's default.
                template.AddAttribute(58, "DefaultText", "All");
                template.AddAttribute(59, "Id", "officer");
                template.AddAttribute(60, "Value", ViewModel.SelectedOfficer);
                template.AddAttribute(61, "ValueChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.SelectedOfficer = value; }));
                template.AddAttribute(62, "ValueExpression", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
                template.CloseComponent();
                template.OpenComponent<TelerikValidationMessage<int>>(64);
                template.AddAttribute(65, "For", (Expression<Func<int>>)(() => ViewModel.SelectedOfficer));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(66, "<div class=\"k-colspan-1\"></div>");

            builder.OpenComponent<FormItem>(67);
            builder.AddAttribute(68, "ColSpan", 2);
            builder.AddAttribute(69, "Field", "SecurityId");
            builder.AddAttribute(70, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(71, "<label class=\"k-label k-form-label\" for=\"security\">Security *</label>");
                template.OpenComponent<Autocomplete>(72);
                template.AddAttribute(73, "RouteEntity", "security");
                template.AddAttribute(74, "Id", "security");
                // Security lookups are scoped by the current DepartmentId, along with a fixed
                // SecurityType value.
                template.AddAttribute(75, "DepartmentId", ViewModel.DepartmentId);
                template.AddAttribute(76, "SecurityType", (int?)3);
                template.AddAttribute(77, "SelectedId", ViewModel.SecurityId);
                template.AddAttribute(78, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.SecurityId = value; }));
                template.CloseComponent();
                template.OpenComponent<TelerikValidationMessage<int>>(80);
                template.AddAttribute(81, "For", (Expression<Func<int>>)(() => ViewModel.SecurityId));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(82, "<div class=\"k-colspan-1\"></div>");

            builder.OpenComponent<FormItem>(83);
            builder.AddAttribute(84, "Field", "SelectedAccount");
            builder.AddAttribute(85, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(86, "<label class=\"k-label k-form-label\" for=\"account\">Account *</label>");
                template.OpenComponent<Autocomplete>(87);
                template.AddAttribute(88, "RouteEntity", "account/with-yields");
                template.AddAttribute(89, "Id", "account");
                // Account lookups are scoped by the chosen security and officer. The officer is
                // cast from int, so "All" is sent as 0 rather than null.
                template.AddAttribute(90, "SecurityId", (int?)ViewModel.SecurityId);
                template.AddAttribute(91, "OfficerId", (int?)ViewModel.SelectedOfficer);
                // Stays disabled until a security is chosen.
                template.AddAttribute(92, "Enabled", ViewModel.SecurityId > 0);
                template.AddAttribute(93, "Projected", (bool?)true);
                template.AddAttribute(94, "SelectedId", ViewModel.SelectedAccount);
                template.AddAttribute(95, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.SelectedAccount = value; }));
                // Stores this autocomplete instance on the view model as AutoCompleteRef.
                template.AddComponentReferenceCapture(96, autocomplete => ViewModel.AutoCompleteRef = (Autocomplete)autocomplete);
                template.CloseComponent();
                template.OpenComponent<TelerikValidationMessage<int>>(98);
                template.AddAttribute(99, "For", (Expression<Func<int>>)(() => ViewModel.SelectedAccount));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<FormItem>(101);
            builder.AddAttribute(102, "Field", "SelectedFarm");
            builder.AddAttribute(103, "Template", (RenderFragment)(template =>
            {
                template.AddMarkupContent(104, "<label class=\"k-label k-form-label\" for=\"farm\">Farm *</label>");
                template.OpenComponent<Autocomplete>(105);
                template.AddAttribute(106, "RouteEntity", "farm/withYields");
                template.AddAttribute(107, "Id", "farm");
                template.AddAttribute(108, "AccountId", (int?)ViewModel.SelectedAccount);
                template.AddAttribute(109, "SecurityId", (int?)ViewModel.SecurityId);
                // Needs both a security and an account before a farm can be picked, and its lookup
                // is scoped by both.
                template.AddAttribute(110, "Enabled", ViewModel.SecurityId > 0 && ViewModel.SelectedAccount > 0);
                template.AddAttribute(111, "SelectedId", ViewModel.SelectedFarm);
                template.AddAttribute(112, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => { ViewModel.SelectedFarm = value; }));
                template.CloseComponent();
                template.OpenComponent<TelerikValidationMessage<int>>(114);
                template.AddAttribute(115, "For", (Expression<Func<int>>)(() => ViewModel.SelectedFarm));
                template.CloseComponent();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(116, "<div class=\"k-colspan-1\"></div>");
        }

        /// <summary>
        /// Each cell template casts the row context to InventoryInDto and writes edits straight
        /// onto that row object. Because the callbacks are created with this component as the
        /// receiver, each edit re-renders the modal, which recomputes the Add buttons' enabled
        /// state and the footer total.
        /// </summary>
        private void RenderInventoryColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumn>(125);
            builder.AddAttribute(126, "HeaderTemplate", (RenderFragment)(header => header.AddMarkupContent(127, "Inventory Location")));
            builder.AddAttribute(128, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as InventoryInDto;
                cell.OpenComponent<Autocomplete>(129);
                cell.AddAttribute(130, "RouteEntity", "namedParty/locationVendors");
                cell.AddAttribute(131, "Id", "location");
                cell.AddAttribute(132, "SelectedId", item.LocationId);
                cell.AddAttribute(133, "SelectedIdChanged", EventCallback.Factory.Create<int>(this, value => { item.LocationId = value; }));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(135);
            builder.AddAttribute(136, "Field", "Bushels");
            builder.AddAttribute(137, "Title", "Owner's Bushels");
            builder.AddAttribute(138, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as InventoryInDto;
                cell.OpenComponent<TelerikNumericTextBox<decimal>>(139);
                // Shows four decimals with thousands separators, so 1234.5 displays as 1,234.5000;
                // Min keeps values at zero or above.
                cell.AddAttribute(140, "Format", "#,##0.0000");
                cell.AddAttribute(141, "Min", decimal.Zero);
                cell.AddAttribute(142, "Decimals", 4);
                cell.AddAttribute(143, "Value", item.Bushels);
                cell.AddAttribute(144, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => { item.Bushels = value; }));
                cell.AddAttribute(145, "ValueExpression", (Expression<Func<decimal>>)(() => item.Bushels));
                cell.CloseComponent();
            }));
            builder.AddAttribute(146, "FooterTemplate", (RenderFragment<FooterTemplateContext>)(footer => cell =>
            {
                cell.AddMarkupContent(147, "Total Bushels: ");
                // Sums the view model's InventoryList rather than the grid's rendered rows. For
                // example, rows of 10.25 and 3.5 display "Total Bushels: 13.7500".
                cell.AddContent(148, string.Format("{0:#,##0.0000}", ViewModel.InventoryList.Sum(item => item.Bushels)));
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(150);
            builder.AddAttribute(151, "Field", "Note");
            builder.AddAttribute(152, "Title", "Notes");
            builder.AddAttribute(153, "Template", (RenderFragment<object>)(context => cell =>
            {
                var item = context as InventoryInDto;
                cell.OpenComponent<TelerikTextArea>(154);
                cell.AddAttribute(155, "Value", item.Note);
                cell.AddAttribute(156, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { item.Note = value; }));
                cell.AddAttribute(157, "ValueExpression", (Expression<Func<string>>)(() => item.Note));
                cell.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<GridColumn>(159);
            builder.AddAttribute(160, "Width", "46px");
            // The context menu receives the whole row object and the view model's shared
            // ContextMenuActions.
            builder.AddAttribute(161, "Template", (RenderFragment<object>)(context => cell =>
            {
                cell.OpenComponent<ContextMenuComponent>(162);
                cell.AddAttribute(163, "Item", context);
                cell.AddAttribute(164, "Actions", ViewModel.ContextMenuActions);
                cell.CloseComponent();
            }));
            builder.CloseComponent();
        }

        #endregion

        #region Events

        /// <summary>
        /// Saves, then closes with defaults reset. Since this is async void behind an
        /// EventCallback, the automatic render happens at the first await, so the explicit
        /// StateHasChanged is what renders the closed state after the save completes.
        /// </summary>
        public async void OnAddActual()
        {
            await ViewModel.OnAddInventory();
            Close();
            StateHasChanged();
        }

        /// <summary>
        /// Saves, scrolls back to the Account field, then asks the view model to clear the
        /// inventory rows. Close is not called, so the window stays open for the next entry.
        /// </summary>
        public async void OnAddActualAndAddAnother()
        {
            await ViewModel.OnAddInventory();
            await JSHelper.ScrollToElement(_scrollToElement);
            await ViewModel.ClearInventory();
            StateHasChanged();
        }

        /// <summary>
        /// Resets the view model before hiding. Cancel and "Add Actual" both rely on this; the
        /// window's title-bar Close does not pass through here.
        /// </summary>
        public void Close()
        {
            ViewModel.SetDefaults();
            VisibleChanged(false);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the view model before flipping visibility, so the first visible render has
        /// its data. Show is not triggered by any event in this component, so the explicit
        /// StateHasChanged is what makes the window appear.
        /// </summary>
        public async void Show()
        {
            await ViewModel.InitializeAsync();
            
            VisibleChanged(true);
            StateHasChanged();
        }

        #endregion

        #region Events

        /// <summary>
        /// Only sets the flag and does not render. Callers rely on the EventCallback's automatic
        /// render or call StateHasChanged themselves.
        /// </summary>
        private void VisibleChanged(bool visible)
        {
            IsVisible = visible;
        }
        
        private void OnDepartmentDropDownChange(object valueId)
        {
            // Property names are passed with nameof, so renaming DepartmentId or Departments keeps
            // these strings in step.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(ViewModel.DepartmentId), nameof(ViewModel.Departments));
        }

        #endregion
    }
}
