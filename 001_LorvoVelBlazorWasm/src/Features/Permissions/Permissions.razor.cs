/*
 * Drives the permissions page. The view model loads once when the page starts. A checkbox click
 * goes through CanEditPermission and a confirmation dialog before the view model updates that
 * group's permission. The add-group dialog is reset on every open or close, and saving first
 * validates that dialog's EditContext.
 */
using LorvoVel.BlazorWasm.Features.Permissions.ViewModels;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos.UserGroup;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.Features.Permissions
{
    [Authorize(Policy = "CydeNexUser")]
    public partial class Permissions
    {
        [Inject] private PermissionsViewModel ViewModel { get; set; } = null!;
        [Inject] private ILoaderAccessor LoaderAccessor { get; set; } = null!;
        private ConfirmationDialog EditConfirmationDialog { get; set; } = null!;
        private bool IsAddUserGroupVisible { get; set; }

        protected async override Task OnInitializedAsync()
        {
            await ViewModel.InitializeAsync();
        }

        private void OnCheckBoxClick(UserGroupDto group, int permissionId)
        {
            if (ViewModel.CanEditPermission(group, permissionId))
            {
                EditConfirmationDialog.Show("Edit Permission?",
                        "Are you sure you want to this edit permission?",
                        async () =>
                        {
                            await ViewModel.UpdateUserGroupPermissions(group.Id, permissionId);
                            // Rerenders so the grid's checkboxes reflect the permission the view
                            // model just updated.
                            StateHasChanged();
                        },
                        "Edit", "Cancel");
            }
        }

        private void OnAddUserGroupVisibleChanged(bool visible)
        {
            // Opening and closing both clear the draft, so the dialog always starts with an empty
            // name and a fresh permission list.
            IsAddUserGroupVisible = visible;
            ViewModel.NewUserGroup.GroupName = "";
            ViewModel.FillNewUserGroupPermissionsList();
            // Builds a new EditContext after the model reset, so validation messages from an
            // earlier attempt are dropped.
            ViewModel.EditContext = new(ViewModel.NewUserGroup);

            StateHasChanged();
        }

        private async Task OnNewUserGroupAdd()
        {
            LoaderAccessor.Loader.Show("");
            try
            {
                if (ViewModel.EditContext.Validate())
                {
                    IsAddUserGroupVisible = false;
                    // Renders the closed dialog before awaiting the add, so it disappears without
                    // waiting for AddNewUserGroup.
                    StateHasChanged();

                    await ViewModel.AddNewUserGroup();
                }
            }
            finally
            {
                LoaderAccessor.Loader.Hide();
            }
        }
    }
}
