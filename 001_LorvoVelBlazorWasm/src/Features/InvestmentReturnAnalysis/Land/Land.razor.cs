/*
 * Lets a user apply a percentage change in value to chosen farm classes for one department, inside
 * a modal. OpenAsync shows the modal and flags loading while InitializeAsync fetches the
 * farm-class lookups, the current user and the bank list, then preselects the user's department.
 * OnSelect and the bound Change and SelectedDepartment values feed Update, which sends them
 * together. A successful update closes the modal, and closing through OnVisibleChanged(false)
 * resets every input to its default.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.LandDtos;
using LorvoVel.BlazorWasm.Utilities;
using Microsoft.AspNetCore.Components;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.Land
{
    public partial class Land: ComponentBase
    {
        [Inject]
        private OrgService? OrgService { get; set; }

        [Inject]
        private UsersService? UsersService { get; set; }

        [Inject]
        private LookupService? LookupService { get; set; }

        [Inject]
        private IErrorHandlerAccessor? ErrorHandlerAccessor { get; set; }

        [Inject]
        private InvestmentReturnAnalysisService? InvestmentReturnAnalysisService { get; set; }

        public List<LookupWithEnableDto> ViewModel { get; set; } = new();

        public bool IsModalVisible { get; set; }

        public double Change { get; set; }

        public IEnumerable<LookupWithEnableDto> SelectedFarmClass { get; set; } = Enumerable.Empty<LookupWithEnableDto>();


        public bool IsLoading { get; set; }

        public IEnumerable<BankDto>? Departments { get; private set; }

        public int SelectedDepartment { get; set; }

        public async Task InitializeAsync() 
        {
            var lookups = await LookupService!.GetLookupsAsync();
            ViewModel = lookups.FarmClasses.ToList();

            UserOutDto currentUser = await UsersService!.GetCurrentUser();
            Departments = await OrgService!.GetBanksAsync();
            // First throws when no bank's Id matches the user's DepartmentId, so the exception
            // leaves OpenAsync before IsLoading is cleared.
            SelectedDepartment = Departments.First(d => d.Id == currentUser.DepartmentId).Id;
        }

        public async Task OpenAsync()
        {
            // The modal is made visible before loading starts, so the loading state renders inside
            // it.
            OnVisibleChanged(true);
            IsLoading = true;
            await InitializeAsync();
            IsLoading = false;
            StateHasChanged();
        }

        protected void OnSelect(IEnumerable<LookupWithEnableDto> selectedFarmClass)
        {
            SelectedFarmClass = selectedFarmClass;
        }

        public async Task Update()
        {
            // For example, selected farm classes with Ids 3 and 7 and a Change of 5 give
            // FarmClassIds [3, 7] and PercentChangeInValue 5.
            var payload = new LandInDto
            {
                FarmClassIds = SelectedFarmClass.Select(x => x.Id).ToList(),
                PercentChangeInValue = Change,
                DepartmentId = SelectedDepartment
            };

            bool result = await InvestmentReturnAnalysisService!.UpdateLandValue(payload);
            // On a false result the modal stays open and the inputs are kept, so the user can
            // retry.
            if(result)
            {
                OnVisibleChanged(false);
                SetDefault();
                ErrorHandlerAccessor!.ErrorHandler?.ShowSuccessMessage("Values Updated");
            }
        }

        public void SetDefault()
        {
            Change = 0;
            SelectedFarmClass = Enumerable.Empty<LookupWithEnableDto>();
            SelectedDepartment = 0;
        }

        public void OnVisibleChanged(bool isVisible)
        {
            IsModalVisible = isVisible;

            if (!isVisible)
            {
                SetDefault();
            }

            StateHasChanged();
        }

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
        }
        public void OnDepartmentDropDownChange(object valueId)
        {
            // Hands the farm-class list, the chosen value and the names of the department
            // properties to DropDownDisableHelper.
            DropDownDisableHelper.OnDropDownChange(ViewModel, valueId, nameof(SelectedDepartment), nameof(Departments));
        }
    }
}
