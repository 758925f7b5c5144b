/*
 * Backs the farm investment-return form. InitializeAsync sets up validation, subscribes
 * PropertyChangedHandler, and loads the current user, departments and officers. Choosing a farm
 * loads its stored values. Editing begin value, end value, percent or either per-acre value raises
 * PropertyChanged, and the handler recalculates the other values through backing fields, so
 * recalculation never raises further events or cascades. Update validates, sends the values and
 * calls Reset on success. StateHasChanged must be assigned by the owning component before any of
 * this runs, since every recalculation invokes it unguarded.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using Telerik.Blazor.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using LorvoVel.BlazorWasm.Features.Components;
using LorvoVel.Shared.Dtos.InvestDto;

namespace LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.ViewModels
{
    /// <summary>
    /// PropertyChanged is used internally as the dispatch point: setters raise it and
    /// PropertyChangedHandler reacts by property name.
    /// </summary>
    public class InvestmentViewModel : INotifyPropertyChanged, IHaveOfficers
    {
        #region Props
        private OrgService _orgService;
        private UsersService _usersService;
        private InvestmentReturnAnalysisService _investmentReturnAnalysisService;
        private readonly ErrorHandler _errorHandler;
        /// <summary>
        /// Element id passed to the scrollToElement JavaScript function after a successful save.
        /// </summary>
        private const string _scrollToElement = "account";
        private readonly IJSRuntime _js;
        private decimal _beginValueYear1;
        /// <summary>
        /// These private properties are the backing stores; recalculation methods write them
        /// directly so that no PropertyChanged fires.
        /// </summary>
        private decimal _endValue { get; set; }
        private double _percentChangeInValue { get; set; }
        private decimal _currentBeginValuePerAcre { get; set; }
        private decimal _currentEndValuePerAcre { get; set; }
        /// <summary>
        /// Component reference assigned from the page; Reset clears its text and calls its change
        /// callback.
        /// </summary>
        public Autocomplete AutoCompleteRef { get; set; } = default!;
        /// <summary>
        /// Record id filled by LoadInvestments and sent back by Update to identify the row.
        /// </summary>
        public int Id { get; set; }

        public int AccountId { get; set; }
        public int FarmId { get; set; }
        private int? _officerId;
        public int? OfficerId
        {
            get { return _officerId; }
            set
            {
                // Raises only on a real change, so assigning the same officer does not clear the
                // selection and form.
                if (_officerId != value)
                {
                    _officerId = value;
                    OnPropertyChanged();
                }
            }
        }
        private int? _departmentId;
        public int? DepartmentId
        {
            get { return _departmentId; }
            set
            {
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged();
                }
            }
        }
        public decimal OperatingIncomeYear1 { get; set; }
        public decimal OperatingIncomeYear2 { get; set; }
        public decimal OperatingIncomeYear3 { get; set; }
        public decimal OperatingIncomeYear4 { get; set; }
        public decimal OperatingIncomeYear5 { get; set; }
        /// <summary>
        /// Of the begin values, only year 1 raises PropertyChanged; years 2 to 5 and operating
        /// income are display-only here.
        /// </summary>
        public decimal BeginValueYear1
        {
            get { return _beginValueYear1; }
            set
            {
                _beginValueYear1 = value;
                OnPropertyChanged();
            }
        }

        public decimal BeginValueYear2 { get; set; }
        public decimal BeginValueYear3 { get; set; }
        public decimal BeginValueYear4 { get; set; }
        public decimal BeginValueYear5 { get; set; }
        public TelerikNumericTextBox<decimal> textbox { get; set; } = default!;

        public decimal EndValue
        {
            get { return _endValue; }
            set
            {
                _endValue = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Held as a whole percent, so 5 means 5 percent.
        /// </summary>
        public double PercentChangeInValue
        {
            get { return _percentChangeInValue; }
            set
            {
                _percentChangeInValue = value;
                OnPropertyChanged();
            }
        }

        public decimal CurrentBeginValuePerAcre
        {
            get { return _currentBeginValuePerAcre; }
            set
            {
                _currentBeginValuePerAcre = value;
                OnPropertyChanged();
            }
        }

        public decimal CurrentEndValuePerAcre
        {
            get { return _currentEndValuePerAcre; }
            set
            {
                _currentEndValuePerAcre = value;
                OnPropertyChanged();
            }
        }

        public string Comment { get; set; } = string.Empty;
        public decimal TotalAcres { get; set; }

        /// <summary>
        /// Empty rather than null when GetBanksAsync returns null.
        /// </summary>
        public IEnumerable<BankDto> Departments { get; private set; } = default!;
        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();


        public event PropertyChangedEventHandler? PropertyChanged;

        /// <summary>
        /// Supplied by the owning component to re-render after values change outside its own event
        /// handling.
        /// </summary>
        public Action StateHasChanged { get; set; } = default!;
        public bool IsModalVisible { get; set; }
        public bool IsLoading { get; set; }
        public EditContext EditContext { get; set; } = default!;
        private UserOutDto CurrentUser { get; set; } = default!;

        #endregion



        #region Constructor
        public InvestmentViewModel(OrgService orgService,
            UsersService usersService,
            InvestmentReturnAnalysisService investmentReturnAnalysisService,
            IErrorHandlerAccessor errorHandlerAccessor,
            IJSRuntime js
        )
        {
            _orgService = orgService;
            _usersService = usersService;
            _investmentReturnAnalysisService = investmentReturnAnalysisService;
            _errorHandler = errorHandlerAccessor.ErrorHandler;
            _js = js;
        }

        #endregion


        #region Getters & Setters

        private int? _selectedFarm;
        /// <summary>
        /// Raises on every assignment, even the same value, and the handler then reloads the farm's
        /// values.
        /// </summary>
        public int? SelectedFarm
        {
            get { return _selectedFarm; }
            set
            {
                _selectedFarm = value;
                OnPropertyChanged();
            }
        }

        private int _selectedAccount;
        public int SelectedAccount
        {
            get { return _selectedAccount; }
            set
            {
                _selectedAccount = value;
                OnPropertyChanged();
            }
        }


        #endregion


        #region Methods


        public async Task InitializeAsync()
        {
            // The edit context wraps this object; Update relies on it through Validate.
            EditContext = new EditContext(this);
            // InitializeAsync must run once only; a second call would subscribe the handler again,
            // and every change would then be handled twice.
            PropertyChanged += new PropertyChangedEventHandler(PropertyChangedHandler);
            CurrentUser = await _usersService.GetCurrentUser();
            Departments = await _orgService.GetBanksAsync() ?? Enumerable.Empty<BankDto>();
            DepartmentId = CurrentUser.DepartmentId;
            // Managers are fixed to their own officer id; the assignment fires the OfficerId case,
            // which clears any selection.
            if (CurrentUser.UserGroup.Name == "Manager")
                OfficerId = CurrentUser.Id;
            // Fills Officers for the user's department.
            await OfficerListHelper.UpdateOfficersList(this, CurrentUser, DepartmentId, _usersService);
        }

        /// <summary>
        /// Account and farm are cleared through their fields, so no farm load is triggered.
        /// OfficerId and DepartmentId go through setters and fire their handler cases only if they
        /// change.
        /// </summary>
        public void SetDefault()
        {
            OfficerId = default;
            _selectedAccount = 0;
            _selectedFarm = default;
            DepartmentId = 0;
            CleanForm();
            StateHasChanged.Invoke();
        }

        /// <summary>
        /// Async void, so the caller cannot await it. SelectedFarm!.Value throws if no farm is
        /// selected when the form is valid.
        /// </summary>
        public async void Update()
        {

            var isFormValid = EditContext.Validate();
            if (isFormValid)
            {
                InvestInDto data = new InvestInDto
                {
                    Id = Id,
                    FarmId = SelectedFarm!.Value,
                    BeginValueYear1 = BeginValueYear1,
                    EndValue = EndValue,
                    CurrentBeginValuePerAcre = Math.Truncate(CurrentBeginValuePerAcre * 100) / 100,
                    CurrentEndValuePerAcre = Math.Truncate(CurrentEndValuePerAcre * 100) / 100,
                    PercentChangeInValue = PercentChangeInValue,
                    Comment = Comment
                };
                var result = await _investmentReturnAnalysisService.UpdateInvestmentValue(data);
                if (result)
                {
                    // Runs only when the service reports success; on failure the entered values
                    // stay on the form.
                    await Reset();
                    _errorHandler.ShowSuccessMessage("Values Updated");
                }
            }

        }
        private async ValueTask ScrollToElement(string element)
        {
            // An empty id skips the JavaScript call.
            if (!string.IsNullOrEmpty(element))
            {
                await _js.InvokeVoidAsync("scrollToElement", element);
            }
        }
        /// <summary>
        /// Clears the loaded figures, then clears account, farm and the autocomplete, and scrolls
        /// back to the account element.
        /// </summary>
        private async Task Reset()
        {
            // Calculated values are zeroed through their fields, so no recalculation fires while
            // clearing.
            _beginValueYear1 = 0;
            BeginValueYear2 = 0;
            BeginValueYear3 = 0;
            BeginValueYear4 = 0;
            BeginValueYear5 = 0;
            OperatingIncomeYear1 = 0;
            OperatingIncomeYear2 = 0;
            OperatingIncomeYear3 = 0;
            OperatingIncomeYear4 = 0;
            OperatingIncomeYear5 = 0;
            Comment = "";
            _currentBeginValuePerAcre = 0;
            _currentEndValuePerAcre = 0;
            _percentChangeInValue = 0;
            _endValue = 0;
            TotalAcres = 0;
            SelectedAccount = 0;
            // Clears the displayed text and passes null to the component's change callback.
            AutoCompleteRef.Value = "";
            await AutoCompleteRef.OnChanged(null!);
            _selectedFarm = default;
            StateHasChanged.Invoke();
            await ScrollToElement(_scrollToElement);
        }
        /// <summary>
        /// Loads the stored figures for the selected farm into fields, so the loaded values trigger
        /// no recalculation.
        /// </summary>
        private async Task LoadInvestments()
        {
            var result = await _investmentReturnAnalysisService.GetAnnualUpdatesForInvestmentValue(SelectedFarm!.Value);
            _beginValueYear1 = result.BeginValueYear1;
            BeginValueYear2 = result.BeginValueYear2;
            BeginValueYear3 = result.BeginValueYear3;
            BeginValueYear4 = result.BeginValueYear4;
            BeginValueYear5 = result.BeginValueYear5;
            OperatingIncomeYear1 = result.OperatingIncomeYear1;
            OperatingIncomeYear2 = result.OperatingIncomeYear2;
            OperatingIncomeYear3 = result.OperatingIncomeYear3;
            OperatingIncomeYear4 = result.OperatingIncomeYear4;
            OperatingIncomeYear5 = result.OperatingIncomeYear5;
            Comment = result.Comment;
            _currentBeginValuePerAcre = result.CurrentBeginValuePerAcre;
            _currentEndValuePerAcre = result.CurrentEndValuePerAcre;
            // The service value is scaled to a whole percent: 0.05 becomes 5.
            _percentChangeInValue = result.PercentChangeInValue * 100;
            _endValue = result.EndValue;
            TotalAcres = result.TotalAcres;
            Id = result.Id;
            StateHasChanged.Invoke();
        }

        /// <summary>
        /// Clears the figures like Reset, but keeps the selections and autocomplete, and does not
        /// scroll.
        /// </summary>
        private void CleanForm()
        {
            _beginValueYear1 = 0;
            BeginValueYear2 = 0;
            BeginValueYear3 = 0;
            BeginValueYear4 = 0;
            BeginValueYear5 = 0;
            OperatingIncomeYear1 = 0;
            OperatingIncomeYear2 = 0;
            OperatingIncomeYear3 = 0;
            OperatingIncomeYear4 = 0;
            OperatingIncomeYear5 = 0;
            Comment = "";
            _currentBeginValuePerAcre = 0;
            _currentEndValuePerAcre = 0;
            _percentChangeInValue = 0;
            _endValue = 0;
            TotalAcres = 0;
            StateHasChanged.Invoke();
        }
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Async void so the SelectedFarm case can await LoadInvestments; the other cases run
        /// synchronously.
        /// </summary>
        private async void PropertyChangedHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(SelectedFarm):
                    {
                        await LoadInvestments();
                        break;
                    }
                case nameof(DepartmentId):
                    {
                        // A new department invalidates officer, account and farm. The officer list
                        // is refreshed without awaiting, so the form is cleared before that list
                        // arrives.
                        OfficerId = default;
                        _selectedAccount = 0;
                        _selectedFarm = default;
                        _ = OfficerListHelper.UpdateOfficersList(this, CurrentUser, DepartmentId, _usersService);
                        CleanForm();
                        break;
                    }
                case nameof(OfficerId):
                    {
                        // A new officer invalidates account and farm, which are cleared through
                        // fields so no farm load starts.
                        _selectedAccount = 0;
                        _selectedFarm = default;
                        CleanForm();
                        break;
                    }
                case nameof(BeginValueYear1):
                    {
                        OnCurrentBegValueChange();
                        break;
                    }
                case nameof(EndValue):
                    {
                        OnCurrentEndValueChange();
                        break;
                    }
                case nameof(PercentChangeInValue):
                    {
                        OnPercentChange();
                        break;
                    }
                case nameof(CurrentBeginValuePerAcre):
                    {
                        OnCurrentBeginValuePerAcreChange();
                        break;
                    }
                case nameof(CurrentEndValuePerAcre):
                    {
                        OnCurrentEndValuePerAcreChange();
                        break;
                    }
                // Account changes need no recalculation.
                case nameof(SelectedAccount):
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Recomputes end value from begin value and percent, then both per-acre values. With begin
        /// 100000, percent 5 and 50 acres: end 105000, per acre 2000 and 2100. At percent 0 the end
        /// value is kept as is.
        /// </summary>
        private void OnCurrentBegValueChange()
        {
            if (_percentChangeInValue != 0d)
            {
                _endValue = _beginValueYear1 * Convert.ToDecimal(1d + (_percentChangeInValue / 100.0));
            }
            if (TotalAcres != 0)
            {
                _currentBeginValuePerAcre = _beginValueYear1 / TotalAcres;
                _currentEndValuePerAcre = _endValue / TotalAcres;
            }
            StateHasChanged.Invoke();
        }
        /// <summary>
        /// Derives percent from the end/begin ratio: end 110000 over begin 100000 gives 1.1, which
        /// becomes 10. A zero begin value leaves percent unchanged, which avoids division by zero.
        /// </summary>
        private void OnCurrentEndValueChange()
        {
            if (_beginValueYear1 != 0)
            {
                _percentChangeInValue = (Convert.ToDouble(_endValue / _beginValueYear1) - 1) * 100;
            }
            if (TotalAcres != 0)
            {
                _currentEndValuePerAcre = _endValue / TotalAcres;
            }
            StateHasChanged.Invoke();
        }
        /// <summary>
        /// Begin 200000 at percent -10 gives end 180000. The begin per-acre value is untouched,
        /// because begin did not change.
        /// </summary>
        private void OnPercentChange()
        {
            _endValue = _beginValueYear1 * (1 + (Convert.ToDecimal(_percentChangeInValue) / 100));
            if (TotalAcres != 0)
            {
                _currentEndValuePerAcre = _endValue / TotalAcres;
            }
            StateHasChanged.Invoke();
        }
        /// <summary>
        /// Per-acre 2000 times 50 acres gives begin 100000, and end follows from the current
        /// percent. With zero acres the begin value becomes 0.
        /// </summary>
        private void OnCurrentBeginValuePerAcreChange()
        {
            _beginValueYear1 = _currentBeginValuePerAcre * TotalAcres;
            _endValue = _beginValueYear1 * Convert.ToDecimal(1d + (_percentChangeInValue / 100.0));
            if (TotalAcres != 0)
            {
                _currentEndValuePerAcre = _endValue / TotalAcres;
            }
            StateHasChanged.Invoke();
        }
        /// <summary>
        /// End per acre 2200 times 50 acres gives end 110000; against begin 100000, percent becomes
        /// 10. Begin value and begin per acre are left unchanged.
        /// </summary>
        private void OnCurrentEndValuePerAcreChange()
        {
            _endValue = _currentEndValuePerAcre * TotalAcres;
            if (_beginValueYear1 != 0)
            {
                _percentChangeInValue = (Convert.ToDouble(_endValue / _beginValueYear1) - 1) * 100;
            }
            StateHasChanged.Invoke();
        }
        #endregion
    }
}
