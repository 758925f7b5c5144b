/*
 * Holds the selection state for an income and expense budget report: department, officer, account,
 * farm and budget year. The filter setters raise PropertyChanged only when a value changes. The
 * handler registered in the constructor then clears the narrower choices and, when the department
 * changes, reloads the officer list. Initialization loads base and officer data, sizes the parent
 * dialog and builds the year list. Reset then defaults the year to the current one.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class IncomeAndExpenseBudgetReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    /// <summary>
    /// First year offered in BudgetYears.
    /// </summary>
    private const int StartingYear = 2016;
    public ObservableCollection<UserOutDto> Officers { get; } = new();
    public List<LookupDto> BudgetYears { get; } = new();
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;
    public IncomeAndExpenseBudgetReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService, IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor, AccountService accountService) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
    {
        _parent = parent;
        _reportService = reportService;

        PropertyChanged += PropertyChangedHandler;
    }
    private int? _departmentId;
    public sealed override int? DepartmentId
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

    private int? _officerId;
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

    private int? _farmId;
    public int? FarmId
    {
        get => _farmId;
        set
        {
            if (_farmId != value) 
            { 
                _farmId = value;
                OnPropertyChanged();
            }
        }
    }
    /// <summary>
    /// A plain auto-property that raises no change event, so picking a year triggers no reset.
    /// </summary>
    public int BudgetYear { get; set; }

    public bool AccountSpecified => AccountId > 0;

    /// <summary>
    /// The report needs either an officer or an account above zero.
    /// </summary>
    public override bool CanRun => OfficerId.HasValue || AccountSpecified;

    public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

    public override string Name { get; } = "Income and Expense Budget";

    public bool IsLoading { get; set; }

    public async Task InitializeAsync()
    {
        IsLoading = true;
        await base.InitializeAsync();
        await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId, _usersService);
        _parent.SetHeight("620px");
        IsLoading = false;
        BudgetYears.Clear();
        // Range counts from StartingYear through the current year inclusive. If the current year
        // is StartingYear + 3, the list holds four entries, each built from the year number and
        // its string.
        BudgetYears.AddRange(Enumerable.Range(StartingYear, DateTime.Today.Year - StartingYear + 1).Select(year => new LookupDto(year, year.ToString(), year.ToString())));

        Reset();
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // An account of zero or less is sent as null, and an unset department is sent as 0.
        var criteria = new FarmIncomeExpenseBudgetReportCondition(DepartmentId.GetValueOrDefault(), OfficerId, AccountSpecified ? AccountId : null, FarmId, BudgetYear);

        var incomeAndExpenseBudgetReport = new FarmIncomeExpenseBudgetReport(criteria, CurrentProcessingDate, "MM/dd/yyyy")
        { Options = new ReportsOptions(format) };
        return await _reportService.GetIncomeAndExpenseBudgetReport(incomeAndExpenseBudgetReport);
    }

    /// <summary>
    /// Assignments here re-enter the handler. Clearing OfficerId on a department change runs the
    /// OfficerId case, which sets AccountId to 0 again.
    /// </summary>
    private async void PropertyChangedHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                AccountId = 0;
                OfficerId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId!, _usersService);
                break;
            // A new account discards any previously chosen farm.
            case nameof(AccountId):
                FarmId = null;
                break;
            case nameof(OfficerId):
                AccountId = 0;
                break;
        }
    }
    /// <summary>
    /// Department and officer are kept, the year defaults to the current one, and a fresh
    /// EditContext binds to this model.
    /// </summary>
    private void Reset()
    {
        AccountId = 0;
        FarmId = null;
        BudgetYear = DateTime.Today.Year;
        EditContext = new EditContext(this);
    }
}
