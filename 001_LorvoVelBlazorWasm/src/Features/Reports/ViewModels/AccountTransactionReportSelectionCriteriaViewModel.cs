/*
 * Holds the selection criteria for the transaction detail report on one account and turns them
 * into a report request. Department, officer and account choices cascade through one
 * PropertyChanged handler: a new department clears officer and account and reloads the officers, a
 * new officer clears the account, and a new account clears the farm and recomputes the start date
 * from that account. InitializeAsync must run first; it loads the base data and the officers, then
 * Reset fills default dates and a fresh EditContext. GenerateReport packs the current values into
 * a condition and asks the report service for the file.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Authorization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UserOutDto = LorvoVel.Shared.Dtos.User.UserOutDto;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class AccountTransactionReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;

    private int? _departmentId;
    private int? _officerId;
    private int? _farmId;

    public ObservableCollection<UserOutDto> Officers { get; } = new();

    public AccountTransactionReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor,
        AccountService accountService)
        : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
    {
        _parent = parent;
        _reportService = reportService;
        Departments = new List<BankDto>();

        // Subscribing to its own PropertyChanged lets one handler keep the dependent fields
        // consistent.
        PropertyChanged += PropertyChangedHandler ;
    }





    /// <summary>
    /// Notification is raised only when the value really differs, so reassigning the same
    /// department does not clear the officer and account again.
    /// </summary>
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
    /// Unlike the other setters this one raises no change notification, so the handler never reacts
    /// to a farm change.
    /// </summary>
    public int? FarmId
    {
        get => _farmId;
        set
        {
            _farmId = value;
        }
    }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    /// <summary>
    /// The report can run only with an account chosen (a positive id) and both dates set;
    /// department and officer are optional here.
    /// </summary>
    public override bool CanRun
    {
        get
        {
            if (AccountId <= 0)
                return false;

            return StartDate != null && EndDate != null;
        }
    }

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.AccountTransactionReport;
    public override string Name => "Transaction Detail";
    public bool AccountSelected => AccountId > 0;


    public async Task InitializeAsync()
    {
        IsLoading = true;

        await base.InitializeAsync();

        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

        IsLoading = false;

        // Reset runs after the officers load, and its AccountId assignment also passes through the
        // handler.
        Reset();
    }


    private void Reset()
    {
        AccountId = 0;
        FarmId = null;
        // The default range runs from January 1 of the current calendar year to the processing
        // date.
        StartDate = new DateTime(DateTime.Today.Year, 1, 1);
        EndDate = CurrentProcessingDate;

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
            case nameof(DepartmentId):
                OfficerId = null;
                AccountId = 0;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                break;

            case nameof(OfficerId):
                AccountId = 0;
                break;
            case nameof(AccountId):
                FarmId = null;
                await UpdateStartDate();
                break;
        }
    }


    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // Only the first selected department is sent; with none selected the id is null and
        // GetValueOrDefault sends 0.
        var departmentId = GetSelectedDepartments().FirstOrDefault()?.Id;
        // EndDate is widened to the last tick of its day, e.g. an end date of March 15 at midnight
        // becomes March 15 23:59:59.9999999, so that whole day is included.
        var cond = new AccountTransactionReportCondition(
            departmentId.GetValueOrDefault(),
            AccountId,
            FarmId,
            StartDate,
            EndDate.Value.Date.AddDays(1).AddTicks(-1));

        var rpt = new AccountTransactionReport(cond, CurrentProcessingDate, "MM/dd/yyyy")
        {
            Options = new ReportsOptions(format)
        };

        var result = await _reportService.GetAccountTransactionReport(rpt);

        return result;
    }

    private async Task UpdateStartDate()
    {
        // The start date falls back to January 1 of this year and stays there if no account is
        // chosen or none is found.
        StartDate = new DateTime(DateTime.Today.Year, 1, 1);

        // The id is captured before the await; if another account is picked while the lookup runs,
        // the check below drops the stale answer instead of overwriting StartDate.
        var accountId = AccountId;
        if (accountId == 0)
            return;

        var account = await _accountService.GetAsync(accountId);

        if (account == null || accountId != AccountId)
            return;

        var dateRange = GetAccountFiscalYearStart(account, EndDate);

        StartDate = dateRange.StartDate;
        OnPropertyChanged(nameof(StartDate));
    }
}
