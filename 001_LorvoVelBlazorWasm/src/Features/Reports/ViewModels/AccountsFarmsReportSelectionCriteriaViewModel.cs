/*
 * Collects the filters for the list of accounts and farms report and sends them to the report
 * service. Department, officer, account type, account and farm form a chain kept consistent by one
 * PropertyChanged handler: changing a value higher up clears everything beneath it, and a
 * department change also reloads the officer list. InitializeAsync loads base data, replaces the
 * department list with the banks from the organisation service, loads the officers and then resets
 * the account and farm. GenerateReport turns a zero account into null and adds the chosen sort
 * order.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Authorization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UserOutDto = LorvoVel.Shared.Dtos.User.UserOutDto;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class AccountsFarmsReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    private const string SelectSortByAccountOfficerOption = "Account Officer";
    private const string SelectSortByFarmOfficerOption = "Farm Officer";

    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;

    private int? _departmentId;
    private int? _officerId;
    private int? _farmId;
    private int? _accountType;

    public ObservableCollection<UserOutDto> Officers { get; private set; } = new();

    /// <summary>
    /// Sorting by farm officer is the default; GenerateReport compares against this exact string to
    /// set the sort flag.
    /// </summary>
    public string SelectSortBySelectedOption { get; set; } = SelectSortByFarmOfficerOption;


    public AccountsFarmsReportSelectionCriteriaViewModel(
        ReportingDashboardViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor,
        AccountService accountService)
        : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
    {
        _parent = parent;
        _reportService = reportService;
        Departments = new List<BankDto>();

        PropertyChanged += PropertyChangedHandler;
    }




    public override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            if (_departmentId == value) return;

            _departmentId = value;
            OnPropertyChanged(nameof(DepartmentId));
        }
    }
    public int? OfficerId
    {
        get => _officerId;
        set
        {
            if (_officerId == value) return;

            _officerId = value;
            OnPropertyChanged(nameof(OfficerId));
        }
    }
    /// <summary>
    /// A notification is raised on every assignment, even of the same value, though the handler has
    /// no case for it.
    /// </summary>
    public int? FarmId
    {
        get => _farmId;
        set
        {
            _farmId = value;
            OnPropertyChanged(nameof(FarmId));
        }
    }

    /// <summary>
    /// A new list is built on each read, holding the two option strings the sort selection is
    /// compared against.
    /// </summary>
    public List<string> SelectSortBy
    {
        get
        {
            return new List<string>()
            {
                SelectSortByFarmOfficerOption,
                SelectSortByAccountOfficerOption
            };
        }
    }

    public int? AccountType
    {
        get => _accountType;
        set
        {
            _accountType = value;
            OnPropertyChanged(nameof(AccountType));
        }
    }

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.AccountsFarms;
    public override string Name => "List of Accounts/Farms";
    public bool AccountSelected => AccountId > 0;


    public async Task InitializeAsync()
    {
        IsLoading = true;

        await base.InitializeAsync();

        var departments = await _orgService.GetBanksAsync();
        // If the service returns null, the empty list set in the constructor is kept.
        Departments = departments ?? Departments;

        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

        IsLoading = false;

        Reset();
    }


    private void Reset()
    {
        AccountId = 0;
        // The backing field is set directly, so no FarmId notification is raised while resetting.
        _farmId = null;
        EditContext = new EditContext(this);
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            // Each assignment below may raise its own notification and re-enter this handler; e.g.
            // clearing a non-null OfficerId runs the OfficerId case, which clears account type,
            // account and farm again before the officer list is reloaded.
            case nameof(DepartmentId):
                OfficerId = null;
                AccountId = 0;
                AccountType = null;
                FarmId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                break;

            case nameof(AccountId):
                // Only the field is cleared, so a new account does not fire another FarmId
                // notification.
                _farmId = null;
                break;

            case nameof(OfficerId):
                AccountType = null;
                AccountId = 0;
                FarmId = null;
                break;
            case nameof(AccountType):
                AccountId = 0;
                FarmId = null;
                break;
        }
    }


    protected override async Task<(bool,
        string, byte[])> GenerateReport(string format)
    {
        // An AccountId of 0 means no account is chosen and is sent as null; the boolean is true
        // when sorting by farm officer and false for account officer.
        var cond = new AccountFarmReportCondition(
            GetSelectedDepartments().ToArray(),
            OfficerId,
            AccountId == 0 ? null : AccountId,
            _farmId,
            SelectSortBySelectedOption == SelectSortByFarmOfficerOption,
            AccountType);

        var rpt = new AccountFarmReport(
            CurrentProcessingDate,
            "MM/dd/yyyy",
            cond)
        {
            Options = new ReportsOptions(format)
        };

        var result = await _reportService.GetAccountsFarmsReport(rpt);

        return result;
    }
}
