/*
 * View model for the cash statement report form: the user picks a department, officer, account and
 * date range, and the report service builds the report in a chosen format. InitializeAsync loads
 * departments and officers through the base class, sets the end-date cap from the current
 * processing date, then calls Reset. A PropertyChanged handler subscribed in the constructor
 * clears dependent choices: a new department clears the officer and account and reloads officers,
 * and a new officer clears the account. Cancel hands control back to the parent dashboard.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.ObjectModel;
using LorvoVel.Shared.Dtos.Org;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class CashStatementReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IViewModelWithMaxEndDate, IViewModelWithStartDate, IHaveOfficers
{
    private readonly IReportService _reportService;

    private readonly IReportingDashboardViewModel _parent;

    private int? _departmentId;

    private int? _officerId;

    public ObservableCollection<UserOutDto> Officers { get; } = new();

    public DateTime MaxEndDate { get; set; }

    public CashStatementReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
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
        // Subscribing here makes the DepartmentId and OfficerId setters drive the cascading resets
        // in PropertyChangedHandler.
        PropertyChanged += PropertyChangedHandler;
    }

    public bool IsLoading { get; set; }

    public override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // An equal value returns early without raising PropertyChanged, so re-selecting the
            // same department keeps the officer and account and does not reload officers.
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
            // Same early return as DepartmentId, so re-selecting the same officer keeps the chosen
            // account.
            if (_officerId == value) return;
            _officerId = value;
            OnPropertyChanged(nameof(OfficerId));
        }
    }

    public DateTime? StartDate { get; set; }

    [Display(Name = "End Date")]
    [AfterStartDate]
    [BeforeMaxEndDate]
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Account selection opens once either filter is set.
    /// </summary>
    public bool CanSelectAccount => DepartmentId != null || OfficerId != null;

    /// <summary>
    /// An AccountId of 0 counts as no account, and both Reset and the handler set it to 0, so the
    /// report cannot run until an account is picked again.
    /// </summary>
    public override bool CanRun => AccountId > 0 && StartDate != null && EndDate != null;

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CashStatementReport;

    public override string Name => "Cash Statement Report";

    public async Task InitializeAsync()
    {
        IsLoading = true;

        await InitializeAsync(new InitializationOptions { InitializeProcessingDate = false, InitializeDepartments = true });
        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
        var processingDate = await _processingDateService.GetProcessingDateAsync();
        // Converts the processing date to a DateTime at midnight, which becomes the end-date cap
        // checked by BeforeMaxEndDate.
        MaxEndDate = processingDate.Current.ToDateTime(TimeOnly.MinValue);
        EndDate = MaxEndDate;

        IsLoading = false;

        // Runs after MaxEndDate is known, so EndDate starts at the processing date and StartDate
        // at 1 January of the current year.
        Reset();
    }

    private void Reset()
    {
        AccountId = 0;
        StartDate = new DateTime(DateTime.Today.Year, 1, 1);
        EndDate = MaxEndDate;
        // A fresh EditContext drops validation messages tied to the previous values.
        EditContext = new EditContext(this);
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        return await _reportService.GetCashStatementReport(new CashStatementReport
        {
            Options = new ReportsOptions(format),
            AccountId = AccountId,
            StartDate = StartDate,
            EndDate = EndDate
        });
    }

    private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                // Writes the field, not the property, so no OfficerId change event fires.
                _officerId = null;
                AccountId = 0;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                break;
            case nameof(OfficerId):
                AccountId = 0;
                break;
        }
    }
}
