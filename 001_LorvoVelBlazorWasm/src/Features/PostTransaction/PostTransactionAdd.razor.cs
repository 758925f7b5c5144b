/*
 * Checks whether the current user may post, then initializes the injected view model that the
 * markup reads. It loads an existing sequence from the cascading parent window, or starts a new
 * entry. The markup shows the loader, a permission message or the form chosen by operation type.
 */
using LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;
using LorvoVel.BlazorWasm.Services;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.PostTransaction;

public partial class PostTransactionAdd : ComponentBase
{
    /// <summary>
    /// The user may post only if their user group's permission list holds an entry with this id.
    /// </summary>
    private const int PostingFunctionalitiesPermissionId = 302;

    [CascadingParameter]
    private PostTransactionWindow Parent { get; set; }

    [Inject]
    public UsersService UsersService { get; set; }
    
    [Inject]
    private PostTransactionAddViewModel ViewModel { get; set; }

    private MoneyMarketInterestTransaction MoneyMarketInterestTransaction;
    
    public bool? HavePostPermission { get; set; }
    
    protected override async Task OnInitializedAsync()
    {
        var havePostPermission = await CheckPermissions();

        HavePostPermission = havePostPermission;
        
        // View mode skips the permission requirement; without permission the view model is never
        // initialized.
        if (Parent.ModalMode == LorvoVel.BlazorWasm.Shared.ModalMode.View 
            || (HavePostPermission.HasValue 
                && HavePostPermission.Value))
        {
            try
            {
                // Lets the view model ask this component to re-render from its own async work.
                ViewModel.StateHasChanged = StateHasChanged;

                if (Parent.Sequence.HasValue)
                {
                    await ViewModel.InitializeAsync((int)Parent.Sequence, Parent.ModalMode);
                }
                else
                {
                    await ViewModel.InitializeAsync();
                }
            }
            catch (Exception)
            {
                // Any initialization failure clears the loading flag, then propagates so the error
                // is reported instead of showing the form on an incomplete view model.
                ViewModel.IsLoading = false;
                throw;
            }

            StateHasChanged();
        }
    }

    private async Task<bool> CheckPermissions()
    {
        var permissions = await UsersService.GetCurrentUser();
        // A null user or a null permission list yields no match, so the check returns false.
        var moduleViewPermission = permissions?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == PostingFunctionalitiesPermissionId);

        return moduleViewPermission != null;
    }
}
