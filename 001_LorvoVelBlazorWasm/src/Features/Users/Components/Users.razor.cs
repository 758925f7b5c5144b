/*
 * A Blazor page at /users, behind an authorization policy, that lists users in a grid and hands
 * loading and status changes to an injected view model. On initialization the page passes itself
 * to the view model as an IParentListView, so the view model can call back into UpdateView,
 * GridRebind and ClearAllFilters. A status toggle asks for confirmation in a dialog first, and
 * only then calls the view model. Each export shows the loader, then asks JavaScript to click the
 * element matching a CSS class selector. ExportColumns pairs each column title with a member path.
 */
#nullable disable
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Features.Users.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Telerik.Blazor.Common.Export.Excel;

namespace LorvoVel.BlazorWasm.Features.Users.Components;

[Authorize(Policy = "CydeNexUser")]
[Route("/users")]
public partial class Users : ComponentBase, IParentListView
{
    /// <summary>
    /// Holds the list state and receives this component as its parent view during initialization.
    /// </summary>
    [Inject] private UsersViewModel _viewModel { get; set; }
    [Inject] private IJSRuntime JsRuntime { get; set; }
    [Inject] public ILoaderAccessor LoaderAccessor { get; set; }

    private UserCreateOrEdit _userEditView;
    private NorroLin<UserItemViewModel> _grid;
    private ConfirmationDialog StatusChangeConfirmationDialog { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await _viewModel.InitializeAsync(this);
    }

    public void UpdateView()
    {
        this.StateHasChanged();
    }

    public void GridRebind()
    {
        // The null-conditional call makes this a no-op while no grid reference has been assigned.
        _grid?.Rebind();
    }

    public void ClearAllFilters()
    {
        _grid?.ClearAllFilters();
    }

    /// <summary>
    /// A new list is built on every read. Each Field comes from a lambda's member path, and the
    /// fallback to an empty string keeps Field non-null if GetMemberName yields null.
    /// </summary>
    public IList<ExcelExportableColumn> ExportColumns => new List<ExcelExportableColumn>
    {
        new ExcelExportableColumn { Title = "Entity", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.OrganizationName) ?? "" },
        new ExcelExportableColumn { Title = "First Name", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.FirstName) ?? "" },
        new ExcelExportableColumn { Title = "Last Name", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.LastName) ?? "" },
        new ExcelExportableColumn { Title = "Display Name", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.DisplayName) ?? "" },
        new ExcelExportableColumn { Title = "Initials", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.Initials) ?? "" },
        new ExcelExportableColumn { Title = "Email", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.Email) ?? "" },
        new ExcelExportableColumn { Title = "Mobile Phone", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Phone) ?? "" },
        new ExcelExportableColumn { Title = "User Group", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.UserGroup.Name) ?? "" },
        new ExcelExportableColumn { Title = "Department", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.Department.Name) ?? "" },
        new ExcelExportableColumn { Title = "Status", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Status) ?? "" },
        new ExcelExportableColumn { Title = "Created Date", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.CreatedDate) ?? "" },
        new ExcelExportableColumn { Title = "Last Modified Date", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.LastModifiedDate) ?? "" },
        new ExcelExportableColumn { Title = "Last Active Date", Field = ClassMembers.GetMemberName<UserItemViewModel>(x => x.Dto.LastActiveDate) ?? "" },
    };

    private void OnStatusChange(object item)
    {
        // The item must be a UserItemViewModel, because a failed cast leaves user null and the
        // next line dereferences it.
        var user = item as UserItemViewModel;
        // The verb reflects the opposite of the current state. For example, IsEnabled true gives
        // "Disable", and the callback then passes false.
        var verb = user.Dto.IsEnabled ? "Disable" : "Enable";

        StatusChangeConfirmationDialog.Show(
            $"{verb} User?",
            $"Are you sure you want to {verb} the user {user.Dto.Name}?",
            async () =>
            {
                // The dialog is given this as its confirm action, with the verb as the confirm
                // button text and "Cancel" as the other.
                await _viewModel.OnStatusChangeAsync(user, !user.Dto.IsEnabled);
            },
            verb,
            "Cancel"
        );
    }

    private async Task TriggerCsvExport()
    {
        // The loader is shown before the JavaScript call so the export has visible progress.
        LoaderAccessor.Loader.Show("");

        var className = ".norrolin-export-csv-button";
        // Calls a page-level JavaScript function named clickButton with the class selector, so the
        // export runs through whatever element carries that class.
        await JsRuntime.InvokeVoidAsync("clickButton", className);
    }

    private async Task TriggerExcelExport()
    {
        LoaderAccessor.Loader.Show("");

        // The same flow as the CSV export, but with the Excel selector.
        var className = ".norrolin-export-excel-button";
        await JsRuntime.InvokeVoidAsync("clickButton", className);
    }
}
