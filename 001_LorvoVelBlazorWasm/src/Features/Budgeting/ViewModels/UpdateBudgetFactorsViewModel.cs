/*
 * Edits yearly budget factors for an office, optionally for one officer, showing them as
 * percentages and storing them as fractions. It saves them and starts budget generation or
 * recalculation. Changing office, officer or year reloads the factors through the class's own
 * PropertyChanged handler, and an office change also clears the officer. Saving and generating
 * first validate through EditContext, which requires BudgetYear. The page must assign
 * ConfirmationDialog before a save without an officer or any generate call.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.User;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Budgeting.ViewModels;

public class UpdateBudgetFactorsViewModel: INotifyPropertyChanged
{
    private readonly OrgService _orgService;
    private readonly UsersService _usersService;
    private readonly BudgetingService _budgetingService;
    
    private int _departmentId;
    private int? _officerId;
    private int? _budgetYear;
    
    /// <summary>
    /// Stored as fractions; for example, 0.25 shows as 25. Null means no stored factor exists.
    /// </summary>
    private double? _cropOperatingExpenses;
    private double? _otherOperatingExpenses;
    private double? _governmentPayments;
    private double? _realEstateTaxes;
    
    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    public UpdateBudgetFactorsViewModel(
        OrgService orgService,
        UsersService usersService,
        BudgetingService budgetingService)
    {
        _orgService = orgService;
        _usersService = usersService;
        _budgetingService = budgetingService;
        Departments = new List<BankDto>();
        // Validation runs against this view model itself.
        EditContext = new EditContext(this);
        PropertyChanged += PropertyChangedHandler;
    }
    
    public EditContext EditContext { get; private set; }
    public ConfirmationDialog? ConfirmationDialog { get; set; }
    
    public int DepartmentId
    {
        get => _departmentId;
        set
        {
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged();
            }
        }
    }
    
    public int? OfficerId
    {
        get => _officerId;
        set
        {
            if (_officerId != value)
            {
                _officerId = value;
                OnPropertyChanged();
            }
        }
    }

    public int? BudgetYear
    {
        get => _budgetYear;
        set
        {
            if (_budgetYear != value)
            {
                _budgetYear = value;
                OnPropertyChanged();
            }
        }
    }
    
    /// <summary>
    /// Entering 12.5 stores 0.125, and null stays null. The setter raises no notification, so
    /// typing does not reload factors.
    /// </summary>
    public double? CropOperatingExpensesPercents
    {
        get => _cropOperatingExpenses * 100;
        set => _cropOperatingExpenses = (value / 100);
    }
    
    public double? OtherOperatingExpensesPercents
    {
        get => _otherOperatingExpenses * 100;
        set => _otherOperatingExpenses = (value / 100);
    }
    
    public double? GovernmentPaymentsPercents
    {
        get => _governmentPayments * 100;
        set => _governmentPayments = (value / 100);
    }
    
    public double? RealEstateTaxesPercents
    {
        get => _realEstateTaxes * 100;
        set => _realEstateTaxes = (value / 100);
    }

    public int MinYear => 1900;
    public int MaxYear => 2200;
    
    public IEnumerable<BankDto> Departments { get; private set; }

    public async Task LoadAsync()
    {
        // A fresh EditContext starts with no field state or messages from the previous visit.
        EditContext = new EditContext(this);
        Departments = await _orgService.GetBanksAsync() ?? Departments;
        
        var currentUser = await _usersService.GetCurrentUser();

        // Backing fields are set so the handler does not fire. The officer defaults to the current
        // user when that user is a Manager.
        _departmentId = currentUser.DepartmentId;
        
        await LoadOfficersAsync();

        if (currentUser.DepartmentId == DepartmentId && currentUser.UserGroup.Name == "Manager")
        {
            _officerId = currentUser.Id;
        }
        
        // Nothing loads unless a budget year within range is already held.
        await LoadBudgetFactors();
    }
    
    public void Reset()
    {
        // Sets the office to 1 through the field, so no reload happens; the percent setters store
        // null.
        _departmentId = 1;
        _officerId = default;
        _budgetYear = default;
        
        CropOperatingExpensesPercents = default;
        OtherOperatingExpensesPercents = default;
        GovernmentPaymentsPercents = default;
        RealEstateTaxesPercents = default;
    }

    public async Task UpdateAsync()
    {
        // Validation requires BudgetYear, which makes the BudgetYear!.Value calls that follow
        // hold.
        if(EditContext.Validate())
        {
            var dto = BudgetFactorDto();
            // With no officer the factors apply to the whole office, so the user confirms first.
            // The DTO is built before the dialog, so the values at click time are the ones sent.
            // Only a confirmed save raises "UpdateAsync".
            if (OfficerId == null)
            {
                ConfirmationDialog!.Show("Are you sure you want to proceed?",
                    $"Proceeding with this update will overwrite budget factors for all the Officers in {Departments.FirstOrDefault(d => d.Id == DepartmentId)?.Name ?? string.Empty}",
                    async () =>
                    {
                        await _budgetingService.UpdateBudgetFactorAsync(dto);
                        OnPropertyChanged($"{nameof(UpdateAsync)}");
                    },
                    "Update", "Cancel");
            }
            else
            {
                await _budgetingService.UpdateBudgetFactorAsync(dto);
            }
        }
    }
    
    /// <summary>
    /// Returns at once after showing the dialog; the work runs only in the confirm callback. When
    /// validation fails, nothing is shown.
    /// </summary>
    public Task GenerateNewBudgets()
    {
        if(EditContext.Validate())
        {
            ConfirmationDialog!.Show("Are you sure you want to proceed?",
                $"This action will calculate Budgets for Accounts that do not have budget for {BudgetYear!.Value}",
                async () =>
                {
                    var dto = CreateBudgetDto();
                    await _budgetingService.GenerateBudgets(dto);
                },
                "Proceed", "Cancel");
        }

        return Task.CompletedTask;
    }
    
    public Task RegenerateBudgets()
    {
        if(EditContext.Validate())
        {
            ConfirmationDialog!.Show("Are you sure you want to proceed?",
                $"This action will RECALCULATE Budgets for all the Accounts that have Tax Year ended",
                async () =>
                {
                    var dto = CreateBudgetDto();
                    // The request is the same as for generation, but marked as a recalculation.
                    dto.Recalc = true;
                    await _budgetingService.GenerateBudgets(dto);
                },
                "Proceed", "Cancel");
        }

        return Task.CompletedTask;
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    /// <summary>
    /// Loads start without being awaited. An office change also clears OfficerId, which raises
    /// OfficerId again if it was set, so two loads can start.
    /// </summary>
    private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case (nameof(DepartmentId)):
                OfficerId = default;
                LoadBudgetFactors();
                break;
            case (nameof(OfficerId)):
                LoadBudgetFactors();
                break;
            case (nameof(BudgetYear)):
                LoadBudgetFactors();
                break;
        }
    }

    private async Task LoadOfficersAsync()
    {
        var usersList = await _usersService.GetUsersAsync("Manager");

        Officers.Clear();

        Officers.AddRange(usersList);
    }

    private async Task LoadBudgetFactors()
    {
        // The bounds are exclusive: 1900 and 2200 load nothing, while 2024 loads.
        if (_budgetYear is not null && (_budgetYear > MinYear && _budgetYear < MaxYear))
        {
            var budgetFactor = await _budgetingService.GetBudgetFactor(_departmentId, _budgetYear.Value, _officerId);
            
            // An Id of 0 means no stored record, so the inputs show empty rather than zero.
            _cropOperatingExpenses = budgetFactor.Id == 0 ? null : budgetFactor.CropOperatingExpenses;
            _otherOperatingExpenses = budgetFactor.Id == 0 ? null : budgetFactor.OtherOperatingExpenses;
            _governmentPayments = budgetFactor.Id == 0 ? null : budgetFactor.GovernmentPayments;
            _realEstateTaxes = budgetFactor.Id == 0 ? null : budgetFactor.RealEstateTaxes;

            // Lets the page re-render; this name matches no handler case.
            OnPropertyChanged($"{nameof(LoadBudgetFactors)}");
        }
    }
    
    /// <summary>
    /// Empty factors are sent as 0.
    /// </summary>
    private BudgetFactorDto BudgetFactorDto() => new()
    {
        DepartmentId = DepartmentId,
        OfficerId = OfficerId,
        BudgetYear = BudgetYear!.Value,
        CropOperatingExpenses = _cropOperatingExpenses.GetValueOrDefault(),
        OtherOperatingExpenses = _otherOperatingExpenses.GetValueOrDefault(),
        GovernmentPayments = _governmentPayments.GetValueOrDefault(),
        RealEstateTaxes = _realEstateTaxes.GetValueOrDefault()
    };

    private CalculateBudgetDto CreateBudgetDto(bool recalc = false) => new()
    {
        DepartmentId = DepartmentId,
        BudgetYear = BudgetYear!.Value,
        OfficerId = OfficerId,
        Recalc = recalc
    };

    /// <summary>
    /// True when any of the four percent inputs is empty.
    /// </summary>
    private bool HasAnyEmptyFactor() =>
        !CropOperatingExpensesPercents.HasValue ||
        !OtherOperatingExpensesPercents.HasValue ||
        !GovernmentPaymentsPercents.HasValue ||
        !RealEstateTaxesPercents.HasValue;
}
