/*
 * Drives the securities list page. The Telerik grid reads through ReadItems, which on its first
 * call loads the current user to seed the department filter. It then converts the grid request,
 * adds the department filter, queries SecurityService, and wraps the results as row models. Each
 * time a form opens, a new add or edit model is created, with Close wired to hide the form and
 * Rebind wired to the grid's refresh. The host must assign Grid, DeleteConfirmationDialog and
 * StateHasChanged, and it should call InitializeAsync so lookups and departments are loaded before
 * forms use them.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using AutoMapper;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Queries;
using System.Threading.Tasks;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Securities.ViewModels
{
    public class SecurityListViewModel
    {
        private readonly OrgService _orgService;
        private readonly LookupService _lookupService;
        private readonly UsersService _usersService;
        private readonly IMapper _mapper;
        private readonly SecurityService _securityService;
        private readonly GLAccountService _glAccountService;
        private bool _isAddEditGlAccountFormVisible;
        /// <summary>
        /// Null until the first grid read. It serves both as the marker that the global filters
        /// have been initialized and as the source of the add form's default department.
        /// </summary>
        private LorvoVel.Shared.Dtos.User.UserOutDto? _currentUser;

        public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();

        public SecurityListViewModel(SecurityService securityService, GLAccountService glAccountService,
                                     OrgService orgService, LookupService lookupService,
                                     UsersService usersService, IMapper mapper)
        {
            _securityService = securityService;
            _glAccountService = glAccountService;
            _orgService = orgService;
            _lookupService = lookupService;
            _usersService = usersService;
            _mapper = mapper;
            StateHasChanged = () => { };
        }

        public bool IsLoading { get; set; }
        public NorroLin<SecurityGridItemViewModel> Grid { get; set; }
        public ConfirmationDialog DeleteConfirmationDialog { get; set; }
        public bool HasActiveFilters { get; set; }
        public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
        public Action StateHasChanged { get; set; }
        public SecurityAddOrEditViewModelBase SecurityAddOrEditViewModel { get; private set; }
        public int SelectedDepartment { get; set; }

        public bool IsAddEditSecurityFormVisible
        {
            get => _isAddEditGlAccountFormVisible;
            // The host's StateHasChanged runs only when visibility actually changes.
            set
            {
                if (_isAddEditGlAccountFormVisible == value) return;
                _isAddEditGlAccountFormVisible = value;
                StateHasChanged();
            }
        }

        public void ClearAllFilters()
        {
            // Setting the department to 0 does not remove the department filter.
            // AppendGlobalFilters still adds "DepartmentId eq 0" on the next read.
            SelectedDepartment = 0;

            Grid?.ClearAllFilters();
        }
        /// <summary>
        /// Grid must be assigned before this call, because Rebind is taken from it. DepartmentId
        /// defaults to the current user's department, or 0 before the first grid read has loaded
        /// the user.
        /// </summary>
        public void ShowAddForm()
        {
            SecurityAddOrEditViewModel = new SecurityAddViewModel(_securityService, _glAccountService, _lookupService, _mapper)
            {
                Departments = Departments,
                Close = CloseForm,
                Rebind = Grid.RebindAsync,
                DepartmentId = _currentUser?.Department.Id ?? 0
            };

            ShowForm();
        }

        public void ShowEditForm(SecurityOutDto account)
        {
            SecurityAddOrEditViewModel =
                new SecurityEditViewModel(_securityService, _glAccountService, _lookupService, _mapper)
                {
                    Departments = Departments,
                    Close = CloseForm,
                    Rebind = Grid.RebindAsync
                };
            // UpdateFrom runs after the initializer, so values mapped from the account overwrite
            // the blank defaults set during construction.
            SecurityAddOrEditViewModel.UpdateFrom(account);
            ShowForm();
        }

        public void ShowForm()
        {
            IsAddEditSecurityFormVisible = true;
        }

        public void CloseForm()
        {
            IsAddEditSecurityFormVisible = false;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it. The only awaited work is an
        /// already-completed task.
        /// </summary>
        public async void OnItemEditAsync(object item)
        {
            if (item is SecurityGridItemViewModel viewModel)
            {
                ShowEditForm(viewModel.Dto);
            }

            await Task.CompletedTask;
        }

        public async void OnItemDeleteAsync(object item)
        {
            if (item is SecurityGridItemViewModel viewModel)
            {
                // Deletion runs only inside the confirm callback. The grid refresh after it is
                // started but not awaited.
                DeleteConfirmationDialog.Show("Remove Security?",
                    $"Are you sure you want to Remove {viewModel.Name}? This action cannot be undone.", async () =>
                    {
                        var id = viewModel.Id;
                        await _securityService.DeleteAsync(id);
                        Grid?.RebindAsync();
                    }, "Delete", "Cancel");
            }

            await Task.CompletedTask;
        }

        public void GlobalFilterChanged()
        {
            if (Grid != null)
            {
                // The grid goes back to page 1 before refreshing, so the new filter's results
                // start at the first page.
                Grid.CurrentPage = 1;
                Grid.RebindAsync();
            }
        }

        /// <summary>
        /// Feeds the grid. For a request for page 2 with no user filters, it loads the user if
        /// needed and adds DepartmentId eq the selected department. It then searches and sets Data
        /// and Total from the result.
        /// </summary>
        private async Task ReadItems(GridReadEventArgs args)
        {
            if (_currentUser == null)
            {
                await InitializeGlobalFilters();
            }

            var searchRequest = args.Request.ToSearchRequest();
            // Date filters on MaturityDate are passed through DateFilterToUtc, in the same way
            // saved maturity dates go through ToUtcDate.
            searchRequest.DateFilterToUtc("MaturityDate");
            AppendGlobalFilters(searchRequest);
            // This is computed after the department filter is appended, so it is true whenever
            // Filters is non-null and false only when Filters is null.
            HasActiveFilters = searchRequest.Filters != null && searchRequest.Filters.Any();
            var result =
                await _securityService
                    .SearchAsync(searchRequest);

            if (result != null)
            {
                // Select is lazy, so rows are built when the grid enumerates Data.
                var viewModels = result.Items.Select(dto => new SecurityGridItemViewModel(dto));
                args.Data = viewModels;
                args.Total = result.TotalItemCount;
            }
            else
            {
                // A null search result shows an empty grid with a total of 0.
                args.Data = new List<SecurityGridItemViewModel>();
                args.Total = 0;
            }

            StateHasChanged?.Invoke();
        }

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await _lookupService.LoadLookupsAsync();
            var bankResult = await _orgService.GetBanksAsync();
            // If the service returns null, the previous department list is kept.
            Departments = bankResult ?? Departments;
            IsLoading = false;
        }

        private async Task InitializeGlobalFilters()
        {
            _currentUser = await _usersService.GetCurrentUser();
            SelectedDepartment = _currentUser.Department.Id;
        }

        private void AppendGlobalFilters(SearchRequest request)
        {
            if (request is null)
                throw new ArgumentNullException(nameof(request));

            // With a null Filters list, no department filter is added and the search is not
            // limited by department.
            request.Filters?.Add(new QueryFilter(nameof(SecurityBaseDto.DepartmentId), "eq", SelectedDepartment));
        }
    }
}
