/*
 * Renders the transactions page as a hand-built Blazor component: three filter drop-downs bound to
 * the injected view model, a NorroLin grid whose rows are read through the view model's ReadItems,
 * export and post buttons, and the dialogs and windows that row actions open. During
 * initialization the component passes itself to the view model, which can then call back through
 * the public UpdateView, GridRebind and ClearAllFilters members. The mediator's
 * OnTransactionsChanged event rebinds the grid; it is subscribed after initialization and removed
 * in Dispose. The grid, dialog and post window are reached through references captured while
 * rendering, so handlers that use them depend on at least one render having run.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.PostTransaction;
using LorvoVel.BlazorWasm.Features.Transactions.Components;
using LorvoVel.BlazorWasm.Features.Transactions.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Telerik.Blazor.Common.Export.Excel;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Transactions;

/// <summary>
/// Access is limited to users who meet the named authorization policy, and the Route attribute maps
/// this component to the /transactions path.
/// </summary>
[Authorize(Policy = "CydeNexUser")]
[Route("/transactions")]
public class Transactions : ComponentBase, IParentListView, IDisposable
{
    /// <summary>
    /// Set only by the reference capture in BuildRenderTree. ViewTransaction, EditTransaction and
    /// OnPostTransactionClicked all open this same window in different modes.
    /// </summary>
    private PostTransactionWindow _postTransactionWindow;
    private ReverseTransaction _reverseTransactionModalView;
    [Inject] private ILoaderAccessor LoaderAccessor { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    /// <summary>
    /// Captured from the ConfirmationDialog rendered at the bottom of the tree. DeleteTransaction
    /// relies on it to ask the user before anything is removed.
    /// </summary>
    private ConfirmationDialog DeleteConfirmationDialog { get; set; }
    [Inject] private TransactionsViewModel _viewModel { get; set; }
    [Inject] private TransactionsMediator _mediator { get; set; }
    /// <summary>
    /// Assigned by the component reference capture on the grid. It stays null until the first
    /// render has finished, and every Rebind or ClearAllFilters call goes through it.
    /// </summary>
    public NorroLin<TransactionItemViewModel> Grid;
    /// <summary>
    /// Set by Dispose, so OnInitializedAsync can tell whether the component was torn down while it
    /// was awaiting the view model.
    /// </summary>
    private bool _disposed;

    protected override void OnAfterRender(bool firstRender)
    {
    }

    protected override async Task OnInitializedAsync()
    {
        // The view model receives this component as its parent list view, which lets it trigger
        // re-renders and grid rebinds later.
        await _viewModel.InitializeAsync(this);
        // Dispose may already have run while the await above was pending. Subscribing after that
        // would leave the handler attached to the mediator, because the single unsubscribe in
        // Dispose has already happened.
        if (_disposed) return;
        _mediator.OnTransactionsChanged += UpdateTransactions;
    }

    /// <summary>
    /// Mediator callback: when transactions change elsewhere, the grid is rebound, which makes it
    /// read its items again through the view model.
    /// </summary>
    private void UpdateTransactions()
    {
        Grid.Rebind();
    }

    /// <summary>
    /// Row callbacks pass the item as object. An item that is not a TransactionItemViewModel is
    /// silently ignored and no window opens.
    /// </summary>
    private void ViewTransaction(object item)
    {
        if (item is TransactionItemViewModel transaction)
            _postTransactionWindow.Show(transaction.Dto, ModalMode.View);
    }

    /// <summary>
    /// Uses the same window as ViewTransaction, but Edit mode lets the user change the
    /// transaction's Dto instead of only viewing it.
    /// </summary>
    private void EditTransaction(object item)
    {
        if (item is TransactionItemViewModel transaction)
            _postTransactionWindow.Show(transaction.Dto, ModalMode.Edit);
    }    
    
    /// <summary>
    /// Nothing is deleted here. The deletion happens inside the callback, which runs only if the
    /// user confirms the dialog.
    /// </summary>
    private void DeleteTransaction(object item)
    {
        if (item is not TransactionItemViewModel transaction) return;
        
        DeleteConfirmationDialog.Show(
            "Remove Transaction?",
            "Are you sure you want to Remove " + transaction.Dto.Description + "? This action cannot be undone.",
            async () =>
            {
                // When deletion returns true, the grid is rebound so the removed row disappears.
                // When it returns false, an exception is thrown inside the callback, and handling
                // it is left to the dialog.
                if (await transaction.DeleteTransaction())
                {
                    GridRebind();
                    return;
                }

                throw new Exception("Transaction was not successfully deleted.");
            }, "Delete", "Cancel");
    }

    /// <summary>
    /// Expression-bodied property, so a fresh list is built every time it is read, including on
    /// each render that passes it to the grid. Each Field comes from a member lambda, which means
    /// renaming a property is checked by the compiler instead of breaking a string. If
    /// GetMemberName returns null, the field falls back to an empty string.
    /// </summary>
    public IList<ExcelExportableColumn> ExportColumns => new List<ExcelExportableColumn>
    {
        new()
        {
            // Columns appear in the export in list order, and each Title is the header text shown
            // for that column.
            Title = "Department",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Account.Department.Name) ?? "",

        },
        new()
        {
            Title = "Officer",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Account.AccountOfficer) ?? "",
        },
        new()
        {
            Title = "Account Short Name",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Account.ShortName) ?? "",
        },
        new()
        {
            Title = "Account Number",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Account.InternalId) ?? "",
        },
        new()
        {
            Title = "Farm Short Name",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Farm.ShortName) ?? "",
        },
        new()
        {
            Title = "Farm Number",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Farm.InternalId) ?? "",
        },        
        new()
        {
            Title = "Sequence Number",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Sequence) ?? "",
        },
        new()
        {
            Title = "Post Date",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.PostDate) ?? ""
        },
        new()
        {
            Title = "Effective Date",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.EffectiveDateString) ?? ""
        },                
        new()
        {
            Title = "Posting Type",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.OperationType.Name) ?? ""
        },
        new()
        {
            Title = "Credit or Debit",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.TransactionType.Name) ?? "",
        },        
        new()
        {
            Title = "GL Account #",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.GLAccount.Number) ?? ""
        },
        new()
        {
            Title = "GL Account",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.GLAccount.Name) ?? ""
        },
        new()
        {
            Title = "Amount",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.Amount) ?? "",
            NumberFormat = "0.00"
        },
        new()
        {
            Title = "Vendor",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Vendor) ?? ""
        },
        new()
        {
            Title = "Check #",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.CheckNumber) ?? ""
        },
        new()
        {
            Title = "Status",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.TransactionStatus.Name) ?? "",
        },
        new()
        {
            Title = "Reversed",
            Field = ClassMembers.GetMemberName<TransactionItemViewModel>(x => x.Dto.ReversalFlag.Name) ?? "",
        }        
    };

    /// <summary>
    /// Tree built by hand with fixed sequence numbers. Blazor's diff matches frames by these
    /// numbers, so each call must keep its own constant number in ascending order. Gaps in the
    /// numbering are harmless, but reusing or reordering numbers would confuse the diff between
    /// renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "taxable-acreage-list");
        builder.AddMarkupContent(3, "<h1>Transactions</h1>\n    ");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "global-filters");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "global-filters-item");
        builder.AddMarkupContent(10, "\n            Department\n            ");
        // The Value, ValueChanged and ValueExpression attributes form Blazor's two-way binding.
        // For example, picking the entry whose Id is 7 stores 7 in SelectedDepartment through
        // ValueChanged, and OnChange separately tells the view model that a global filter changed.
        // The "(All)" default text is shown while no entry is chosen.
        builder.OpenComponent<TelerikDropDownList<BankDto, int>>(11);
        builder.AddAttribute(12, "Data", _viewModel.Departments);
        builder.AddAttribute(13, "Filterable", false);
        builder.AddAttribute(14, "DefaultText", "(All)");
        builder.AddAttribute(15, "TextField", "Name");
        builder.AddAttribute(16, "ValueField", "Id");
        builder.AddAttribute(17, "OnChange", EventCallback.Factory.Create<object>(this, new Action(_viewModel.GlobalFilterChanged)));
        builder.AddAttribute(18, "Value", _viewModel.SelectedDepartment);
        builder.AddAttribute(19, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => _viewModel.SelectedDepartment = value)));
        builder.AddAttribute(20, "ValueExpression", (Expression<Func<int>>)(() => _viewModel.SelectedDepartment));
        // Popup settings are passed as a child fragment with an automatic height, so the list is
        // sized to its entries.
        builder.AddAttribute(21, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
        {
            settingsBuilder.OpenComponent<DropDownListPopupSettings>(22);
            settingsBuilder.AddAttribute(23, "Height", "auto");
            settingsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(24, "\n        ");
        builder.OpenElement(25, "div");
        builder.AddAttribute(26, "class", "global-filters-item");
        builder.AddMarkupContent(28, "\n            Officer\n            ");
        // The Officer filter works the same way as the Department one, but its list is Officers
        // and its selection is stored in SelectedOfficer.
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int>>(29);
        builder.AddAttribute(30, "Data", _viewModel.Officers);
        builder.AddAttribute(31, "Filterable", false);
        builder.AddAttribute(32, "DefaultText", "(All)");
        builder.AddAttribute(33, "TextField", "Name");
        builder.AddAttribute(34, "ValueField", "Id");
        builder.AddAttribute(35, "OnChange", EventCallback.Factory.Create<object>(this, new Action(_viewModel.GlobalFilterChanged)));
        builder.AddAttribute(36, "Value", _viewModel.SelectedOfficer);
        builder.AddAttribute(37, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => _viewModel.SelectedOfficer = value)));
        builder.AddAttribute(38, "ValueExpression", (Expression<Func<int>>)(() => _viewModel.SelectedOfficer));
        builder.AddAttribute(39, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
        {
            settingsBuilder.OpenComponent<DropDownListPopupSettings>(40);
            settingsBuilder.AddAttribute(41, "Height", "auto");
            settingsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(42, "\n        ");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "global-filters-item");
        builder.AddMarkupContent(46, "\n            User\n            ");
        // The User filter reads OperationsGroupUsers and writes SelectedCreatedByUser. It also
        // calls GlobalFilterChanged when the selection changes.
        builder.OpenComponent<TelerikDropDownList<UserOutDto, int>>(47);
        builder.AddAttribute(48, "Data", _viewModel.OperationsGroupUsers);
        builder.AddAttribute(49, "Filterable", false);
        builder.AddAttribute(50, "DefaultText", "(All)");
        builder.AddAttribute(51, "TextField", "Name");
        builder.AddAttribute(52, "ValueField", "Id");
        builder.AddAttribute(53, "OnChange", EventCallback.Factory.Create<object>(this, new Action(_viewModel.GlobalFilterChanged)));
        builder.AddAttribute(54, "Value", _viewModel.SelectedCreatedByUser);
        builder.AddAttribute(55, "ValueChanged", EventCallback.Factory.Create<int>(this, new Action<int>(value => _viewModel.SelectedCreatedByUser = value)));
        builder.AddAttribute(56, "ValueExpression", (Expression<Func<int>>)(() => _viewModel.SelectedCreatedByUser));
        builder.AddAttribute(57, "DropDownListSettings", (RenderFragment)(settingsBuilder =>
        {
            settingsBuilder.OpenComponent<DropDownListPopupSettings>(58);
            settingsBuilder.AddAttribute(59, "Height", "auto");
            settingsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        // The Clear Filters link exists in the tree only while the view model reports active
        // filters. Its fixed sequence numbers let the diff add or remove the block cleanly between
        // renders.
        if (_viewModel.HasActiveFilters)
        {
            builder.OpenElement(60, "div");
            builder.AddAttribute(61, "class", "clear-all-container");
            builder.OpenElement(63, "a");
            builder.AddAttribute(64, "class", "general-link");
            // Because the href is empty and the click's default action is prevented, the link runs
            // the view model's ClearAllFilters without navigating.
            builder.AddAttribute(65, "href", "");
            builder.AddAttribute(66, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(_viewModel.ClearAllFilters)));
            builder.AddEventPreventDefaultAttribute(67, "onclick", true);
            builder.AddContent(69, "Clear Filters");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Closes the global-filters container opened at the start of the filter row. The Clear
        // Filters block inside the condition above balances its own opens and closes.
        builder.CloseElement();

        builder.AddMarkupContent(70, "\n    ");
        builder.OpenElement(71, "div");
        builder.AddAttribute(72, "class", "taxable-acreage-list-container");
        // Grid rows are requested through the view model's ReadItems whenever the grid reads data,
        // for example after Rebind.
        builder.OpenComponent<NorroLin<TransactionItemViewModel>>(74);
        builder.AddAttribute(75, "HasEmptyStateTemplate", false);
        builder.AddAttribute(76, "OnReadItems", new Func<GridReadEventArgs, Task>(_viewModel.ReadItems));
        builder.AddAttribute(77, "ExportColumns", ExportColumns);
        // The file name is computed on each render from the local date in year-month-day form, so
        // an export carries the date of the most recent render.
        builder.AddAttribute(78, "SpreadsheetExportFileName", "transactions_" + DateTime.Now.ToString("yyyy-MM-dd"));
        // Row actions are split. Edit, delete and view are handled by this component because they
        // need its dialogs, while post, reverse and suppress go straight to the view model.
        builder.AddAttribute(79, "Columns", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<TransactionGridColumns>(80);
            columnsBuilder.AddAttribute(81, "OnEdit", new Action<object>(EditTransaction));
            columnsBuilder.AddAttribute(82, "OnDelete", new Action<object>(DeleteTransaction));
            columnsBuilder.AddAttribute(83, "OnPost", new Action<object>(_viewModel.PostTransaction));
            columnsBuilder.AddAttribute(84, "OnReverse", new Action<object>(_viewModel.ReverseTransaction));
            columnsBuilder.AddAttribute(85, "OnSuppressUnSuppress", new Action<object>(_viewModel.SuppressUnSuppressTransaction));
            columnsBuilder.AddAttribute(86, "OnView", new Action<object>(ViewTransaction));
            columnsBuilder.AddAttribute(87, "OperationTypes", _viewModel.OperationTypesFilter);
            columnsBuilder.CloseComponent();
        }));
        // This capture is the only place the Grid field is set. Rebind and ClearAllFilters depend
        // on it.
        builder.AddComponentReferenceCapture(88, value => Grid = (NorroLin<TransactionItemViewModel>)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(89, "\n    ");
        builder.OpenElement(90, "div");
        builder.AddAttribute(91, "class", "taxable-acreage-list-footer");
        builder.OpenComponent<TelerikSplitButton>(93);
        // Clicking the main part of the split button and choosing its first item both run the
        // Excel export. Only the second item runs the CSV export.
        builder.AddAttribute(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerExcelExport)));
        builder.AddAttribute(95, "Rounded", "full");
        builder.AddAttribute(96, "Class", "primary-transparent");
        builder.AddAttribute(97, "SplitButtonContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(98, "Export");
        }));
        builder.AddAttribute(99, "SplitButtonItems", (RenderFragment)(itemsBuilder =>
        {
            itemsBuilder.OpenComponent<SplitButtonItem>(100);
            itemsBuilder.AddAttribute(101, "Icon", "file-excel");
            itemsBuilder.AddAttribute(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerExcelExport)));
            itemsBuilder.AddAttribute(103, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.AddContent(104, "Export to Excel");
            }));
            itemsBuilder.CloseComponent();
            itemsBuilder.AddMarkupContent(105, "\n                ");
            itemsBuilder.OpenComponent<SplitButtonItem>(106);
            itemsBuilder.AddAttribute(107, "Icon", "file-csv");
            itemsBuilder.AddAttribute(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(TriggerCsvExport)));
            itemsBuilder.AddAttribute(109, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.AddContent(110, "Export to CSV");
            }));
            itemsBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(111, "\n        ");
        builder.OpenComponent<TelerikButton>(112);
        builder.AddAttribute(113, "Rounded", "full");
        builder.AddAttribute(114, "ThemeColor", "primary");
        // The click handler is synchronous and does not await the task it starts. Because
        // OnPostTransactionClicked contains no await, it runs to completion before the handler
        // returns.
        builder.AddAttribute(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() =>
        {
            OnPostTransactionClicked().ConfigureAwait(false);
        })));
        builder.AddAttribute(116, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(117, "Post Transaction");
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.AddMarkupContent(118, "\n\n");
        builder.OpenComponent<ConfirmationDialog>(119);
        builder.AddComponentReferenceCapture(120, value => DeleteConfirmationDialog = (ConfirmationDialog)value);
        builder.CloseComponent();

        builder.AddMarkupContent(121, "\n\n");
        // PostTransactionAdd is the content of the shared post window, and that window is used for
        // add, edit and view modes alike.
        builder.OpenComponent<PostTransactionWindow>(122);
        builder.AddAttribute(123, "WindowContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<PostTransactionAdd>(124);
            contentBuilder.CloseComponent();
        }));
        builder.AddComponentReferenceCapture(125, value => _postTransactionWindow = (PostTransactionWindow)value);
        builder.CloseComponent();

        builder.AddMarkupContent(126, "\n\n");
        builder.OpenComponent<TelerikWindow>(127);
        builder.AddAttribute(128, "Width", "600px");
        builder.AddAttribute(129, "Centered", true);
        builder.AddAttribute(130, "Modal", true);
        builder.AddAttribute(131, "Draggable", false);
        builder.AddAttribute(132, "Resizable", false);
        builder.AddAttribute(133, "Height", "calc(100% - 200px)");
        builder.AddAttribute(134, "MaxHeight", "650px");
        // The window's visibility is owned by the view model. Closing it through the Close action
        // reaches the view model by way of VisibleChanged and is not stored here.
        builder.AddAttribute(135, "Visible", _viewModel.IsReverseTransactionModalVisible);
        builder.AddAttribute(136, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(_viewModel.OnReverseTransactionModalVisibleChanged)));
        builder.AddAttribute(137, "WindowTitle", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddMarkupContent(138, "<span>Transaction Reversal Totals</span>");
        }));
        builder.AddAttribute(139, "WindowActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<WindowAction>(140);
            actionsBuilder.AddAttribute(141, "Name", "Close");
            actionsBuilder.CloseComponent();
        }));
        builder.AddAttribute(142, "WindowContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<ReverseTransaction>(143);
            // The reversal view receives the view model's ReverseTransactionModel as a parameter
            // each time this part of the tree renders.
            contentBuilder.AddAttribute(144, "ViewModel", _viewModel.ReverseTransactionModel);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(145, "\n\n");
        builder.OpenComponent<TelerikWindow>(146);
        builder.AddAttribute(147, "Width", "600px");
        builder.AddAttribute(148, "Centered", true);
        builder.AddAttribute(149, "Modal", true);
        builder.AddAttribute(150, "Draggable", false);
        builder.AddAttribute(151, "Resizable", false);
        builder.AddAttribute(152, "Height", "calc(100% - 200px)");
        builder.AddAttribute(153, "MaxHeight", "650px");
        // Suppress and unsuppress use a second window of the same shape as the reversal window,
        // with its own visibility flag, close callback and model.
        builder.AddAttribute(154, "Visible", _viewModel.IsSuppressTransactionModalVisible);
        builder.AddAttribute(155, "VisibleChanged", EventCallback.Factory.Create<bool>(this, new Action<bool>(_viewModel.OnSuppressTransactionModalVisibleChanged)));
        builder.AddAttribute(156, "WindowTitle", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddMarkupContent(157, "<span>Suppress/Unsuppress Transaction Totals</span>");
        }));
        builder.AddAttribute(158, "WindowActions", (RenderFragment)(actionsBuilder =>
        {
            actionsBuilder.OpenComponent<WindowAction>(159);
            actionsBuilder.AddAttribute(160, "Name", "Close");
            actionsBuilder.CloseComponent();
        }));
        builder.AddAttribute(161, "WindowContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<SuppressTransaction>(162);
            contentBuilder.AddAttribute(163, "ViewModel", _viewModel.SuppressTransactionModel);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the loader, then calls a JavaScript function named clickButton with the grid's CSV
    /// export button selector, so the export runs through the grid's own button.
    /// </summary>
    private async Task TriggerCsvExport()
    {
        LoaderAccessor.Loader.Show("");
        string cssClassSelector = ".norrolin-export-csv-button";
        await JsRuntime.InvokeVoidAsync("clickButton", cssClassSelector);
    }

    /// <summary>
    /// Same approach as TriggerCsvExport, but it targets the grid's Excel export button. The loader
    /// is not hidden in this method.
    /// </summary>
    private async Task TriggerExcelExport()
    {
        LoaderAccessor.Loader.Show("");

        string cssClassSelector = ".norrolin-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", cssClassSelector);
    }
    /// <summary>
    /// Clears the subscription made in OnInitializedAsync and records disposal, so an
    /// initialization still in progress will not subscribe afterwards.
    /// </summary>
    public void Dispose()
    {
        _disposed = true;
        _mediator.OnTransactionsChanged -= UpdateTransactions;
    }
    

    /// <summary>
    /// Lets the view model ask for a re-render after its state changes outside this component's own
    /// event handlers.
    /// </summary>
    public void UpdateView()
    {
        StateHasChanged();
    }

    /// <summary>
    /// Public entry point used to rebind the grid. It dereferences the captured Grid, so it needs
    /// the first render to have completed.
    /// </summary>
    public void GridRebind()
    {
        Grid.Rebind();
    }
    /// <summary>
    /// Clears filters on the grid itself. The page's Clear Filters link instead calls the view
    /// model's ClearAllFilters.
    /// </summary>
    public void ClearAllFilters()
    {
        Grid.ClearAllFilters();
    }

    /// <summary>
    /// Opens the post window in Add mode with no existing transaction, then requests a render so
    /// the window appears.
    /// </summary>
    public async Task OnPostTransactionClicked()
    {
        _postTransactionWindow.Show(null, ModalMode.Add);
        StateHasChanged();
    }
}
