/*
 * The add or edit form of a user. A user of the Customer group is tied to a customer-portal party,
 * whose name fields the form then leaves alone. Saving creates or updates the user through the
 * users API and tells the list to close the form and reread its grid.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.UserGroup;

namespace LorvoVel.BlazorWasm.Features.Users.ViewModels;

public class UserCreateOrEditViewModel
{
    private readonly UsersService _usersService;
    private readonly UsersViewModel _parent;
    private IEditableView<UserCreateOrEditViewModel> _view;

    public UserCreateOrEditViewModel(UserUpdateDto dto, IEnumerable<BankDto> departments, IEnumerable<UserGroupDto> userGroups,
        UsersService usersService, UsersViewModel parent)
    {
        Dto = dto;
        Departments = departments;
        UserGroups = userGroups;
        _usersService = usersService;
        _parent = parent;
    }

    public UserUpdateDto Dto { get; private set; }
    public IEnumerable<BankDto> Departments { get; }
    public IEnumerable<UserGroupDto> UserGroups { get; }
    public Action StateHasChanged { get; set; }
    public bool IsEdit => Dto.Id != 0;
    public string WindowTitle => IsEdit ? "Edit User" : "Add User";
    public bool IsUserCustomerPortal => UserGroups.FirstOrDefault(g => g.Id == UserGroupId)?.Name == "Customer";
    public bool CanEditParty => !IsUserCustomerPortal;

    public int UserGroupId
    {
        get => Dto.UserGroupId ?? 0;
        set
        {
            Dto.UserGroupId = value;
            StateHasChanged?.Invoke();
        }
    }

    public int SelectedPartyId
    {
        get => Dto.NamedPartyId ?? 0;
        set => Dto.NamedPartyId = value == 0 ? null : value;
    }

    public Task OnLoadAsync(IEditableView<UserCreateOrEditViewModel> view)
    {
        _view = view;
        _view.CreateNewValidationContext(this);
        return Task.CompletedTask;
    }

    public void Cancel() => _parent.CloseEditForm();

    public async Task SaveAndCloseAsync()
    {
        if (!await SaveAsync()) return;
        _parent.CloseEditForm();
        _parent.GridRebind();
    }

    public async Task SaveAndAnotherAsync()
    {
        if (!await SaveAsync()) return;
        Dto = new UserUpdateDto { IsEnabled = true };
        _view.CreateNewValidationContext(this);
        _parent.GridRebind();
    }

    private async Task<bool> SaveAsync()
    {
        if (!_view.Validate()) return false;
        return IsEdit ? await _usersService.UpdateAsync(Dto.Id, Dto) : await _usersService.CreateAsync(Dto) != null;
    }
}
