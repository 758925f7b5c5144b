/*
 * Drives the branch balancing screen: InitializeAsync loads the department list, picks a
 * department and reads whether the business day has started. Setting ChosenDepartmentId raises
 * PropertyChanged, and the handler then reloads the day's balancing and check status through
 * LoadAsync. SaveAsync, SubmitCashBalance and ReOpen each call the balancing service, reload, and
 * ask the view to re-render through the StateHasChanged callback, which the view must assign. A
 * print event from CheckViewModel also triggers a reload, so Dispose removes that subscription and
 * the PropertyChanged handler.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Features.Checks.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Services.State;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using Microsoft.AspNetCore.Components.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LorvoVel.BlazorWasm.Features.DepartmentBalancing
{
    public class DepartmentBalancingViewModel : INotifyPropertyChanged, IDisposable
    {
        private readonly OrgService _orgService;
        private readonly StateContainer _stateContainer;
        private readonly UsersService _usersService;
        private readonly DepartmentBalancingService _departmentBalancingService;
        private int _chosenDepartmentId;
        private CheckViewModel _checkViewModel;
        private readonly ProcessingDateService _processingDateService;
        private readonly ILoaderAccessor _loaderAccessor;
        private readonly NotificationService _notificationService;
        private readonly ErrorHandler _errorHandler;
        private bool _isDayStarted;

        public bool HasUnprintedChecks { get; set; }

        public Action StateHasChanged { get; set; }

        public EditContext EditContext { get; private set; }

        public CheckViewModel CheckViewModel
        {
            get => _checkViewModel;
            private set => _checkViewModel = value;
        }
        public int ChosenDepartmentId
        {
            get => _chosenDepartmentId;
            set
            {
                // Ignoring an equal value means picking the same department again raises no
                // PropertyChanged and so causes no reload.
                if (value == _chosenDepartmentId)
                {
                    return;
                }

                _chosenDepartmentId = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// First throws if the id is non-zero but missing from Departments, for example when
        /// GetBanksAsync returned null and the empty starting list was kept.
        /// </summary>
        public BankDto ChosenDepartment => ChosenDepartmentId == 0 ? null : Departments.First(x => x.Id == ChosenDepartmentId);

        public DepartmentBalancingDto Balancing { get; set; } = new DepartmentBalancingDto();

        public IEnumerable<BankDto> Departments { get; set; } = new List<BankDto>();

        public DepartmentBalancingViewModel(
            OrgService orgService,
            UsersService usersService,
            DepartmentBalancingService departmentBalancingService,
            CheckViewModel checkViewModel,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            StateContainer stateContainer,
            NotificationService notificationService,
            IErrorHandlerAccessor errorHandlerAccessor)
        {
            _orgService = orgService;
            _usersService = usersService;
            _departmentBalancingService = departmentBalancingService;
            _checkViewModel = checkViewModel;
            _processingDateService = processingDateService;
            _loaderAccessor = loaderAccessor;
            _stateContainer = stateContainer;
            _notificationService = notificationService;
            _errorHandler = errorHandlerAccessor.ErrorHandler;

            // The EditContext is built over the view model itself, so form fields bind directly to
            // its properties.
            EditContext = new EditContext(this);

            CheckViewModel.OnCheckPrinted += HandleOnCheckPrinted;

            PropertyChanged += PropertyChangedHandler;
        }

        public bool IsSubmitAndVerifyDialogVisible { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public async Task InitializeAsync(int? selectedDepartment)
        {
            _loaderAccessor.Loader.Show();
            try
            {
                var deps = await _orgService.GetBanksAsync();
                // A null result keeps the previous list instead of clearing it.
                Departments = deps ?? Departments;
                var currentUser = await _usersService.GetCurrentUser();
                // A department id passed in wins; otherwise the current user's own department is used.
                // This assignment starts LoadAsync from the async void handler without awaiting it, so
                // this method can continue before the balancing has loaded.
                ChosenDepartmentId = selectedDepartment ?? currentUser.Department.Id;
                var processingDate = await _processingDateService.GetProcessingDateAsync();
                // _isDayStarted is set only here, so CanVerifyAndSubmit uses the day's state as it was
                // at initialization.
                _isDayStarted = processingDate.IsCurrentDayStarted;
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        }

        public void Dispose()
        {
            if (CheckViewModel != null)
            {
                CheckViewModel.OnCheckPrinted -= HandleOnCheckPrinted;
            }

            PropertyChanged -= PropertyChangedHandler;
        }

        private async Task HandleOnCheckPrinted()
        {
            _loaderAccessor.Loader.Show();
            try
            {
                await LoadAsync();
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
            StateHasChanged?.Invoke();
        }

        /// <summary>
        /// All four conditions must hold. For example, an ending balance of 1200 against a farm
        /// figure of 1150 keeps submitting disabled even when every check is printed.
        /// </summary>
        public bool CanVerifyAndSubmit => !HasUnprintedChecks && IsSumValid && !Balancing.IsSubmitted && _isDayStarted;
        public bool CanEdit => !Balancing.IsSubmitted;


        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Because this handler is async void, the reload runs detached from the property setter,
        /// and the code that set the property cannot catch its exceptions.
        /// </summary>
        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(ChosenDepartmentId))
            {
                _loaderAccessor.Loader.Show();
                try
                {
                    await LoadAsync();
                }
                finally
                {
                    _loaderAccessor.Loader.Hide();
                }
            }
            StateHasChanged?.Invoke();
        }
        /// <summary>
        /// If Balancing is null, both sides are null and the sums count as matching.
        /// </summary>
        public bool IsSumValid => Balancing?.EndingCashBalance == Balancing?.CashBalanceFromFarm;

        private async Task LoadAsync()
        {
            Balancing = await _departmentBalancingService.GetTodayBalancing(ChosenDepartmentId);
            HasUnprintedChecks = (await _departmentBalancingService.GetChecksStatus(ChosenDepartmentId)).HasUnprintedChecks;
        }

        public async Task SaveAsync()
        {
            _loaderAccessor.Loader.Show();
            try
            {
                // This compares the LastModifiedDate the user loaded with the stored record. Any
                // difference means another save happened in between, so nothing is written and the
                // user's edits stay only on screen.
                var mostRecentCopyTime = Balancing.LastModifiedDate;
                var dbBalancing = await _departmentBalancingService.GetTodayBalancing(ChosenDepartmentId);
                if (mostRecentCopyTime != dbBalancing.LastModifiedDate)
                {
                    _loaderAccessor.Loader.Hide();
                    _errorHandler.ShowErrorMessage("The data has been modified. Please refresh and re-enter your changes.");
                }
                else
                {
                    await _departmentBalancingService.SaveBalancing(ChosenDepartmentId, Balancing);
                    await LoadAsync();
                    _loaderAccessor.Loader.Hide();
                    StateHasChanged?.Invoke();
                }
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
        }

        public async Task SubmitCashBalance()
        {
            _loaderAccessor.Loader.Show();
            try
            {
                await _departmentBalancingService.SubmitBalancing(ChosenDepartmentId, Balancing);
                await LoadAsync();
                // LoadAsync does not touch the unread notification count in the shared StateContainer,
                // so it is refreshed separately after submitting.
                await UpdateNotificationAmount();
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
            StateHasChanged?.Invoke();
        }

        public async Task ReOpen()
        {
            _loaderAccessor.Loader.Show();
            try
            {
                await _departmentBalancingService.ReOpen(Balancing.Id);
                await LoadAsync();
            }
            finally
            {
                _loaderAccessor.Loader.Hide();
            }
            StateHasChanged?.Invoke();
        }

        public async Task PrintChecks()
        {
            // The current department is passed on before validation. When CheckViewModel later
            // raises OnCheckPrinted, HandleOnCheckPrinted reloads so that HasUnprintedChecks is
            // refreshed.
            CheckViewModel.DepartmentId = _chosenDepartmentId;
            await CheckViewModel.ValidateChecksAsync();
        }

        public bool IsConfirmed { get; set; }

        private async Task UpdateNotificationAmount()
        {
            _stateContainer.UnreadNotificationAmount = await _notificationService.GetUnreadAmount();
        }
    }
}
