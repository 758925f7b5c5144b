/*
 * Gathers the filters for the actual cash flow report, builds the report request and names the
 * downloaded file. A PropertyChanged handler keeps the choices consistent: a new department clears
 * officer and account and reloads the officer list, a new officer clears the account, and a new
 * account clears the farm. InitializeAsync loads base data and officers, then Reset sets quarterly
 * display, the year-to-date range and a fresh EditContext. Unlike the neighbouring report models,
 * only a department is needed before running, and the report type is read from the parent
 * dashboard.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Authorization;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Net.Http.Json;
using UserOutDto = LorvoVel.Shared.Dtos.User.UserOutDto;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class ActualCashFlowReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;

    private int? _departmentId;
    private int? _officerId;

    public ObservableCollection<UserOutDto> Officers { get; } = new();

    /// <summary>
    /// These are the choices for the period display; Value false means by quarter and true means by
    /// month, matching IsMonthly.
    /// </summary>
    public List<ActualCashFlowDisplayOptions> DisplayOptions = new List<ActualCashFlowDisplayOptions>()
    {
            new ActualCashFlowDisplayOptions() { Text = "By Quarter", Value = false },
            new ActualCashFlowDisplayOptions() { Text = "By Month", Value = true }
    };




    public ActualCashFlowReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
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

    public int? FarmId { get; set; }
    /// <summary>
    /// Farm selection is offered only once an account is set.
    /// </summary>
    public bool FarmsEnabled => AccountId.HasValue();
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }
    public bool IsMonthly { get; set; }

    public bool IsLoading { get; set; }

    /// <summary>
    /// Only the department is required; dates, officer, account and farm may stay empty.
    /// </summary>
    public override bool CanRun => DepartmentId.HasValue;
    /// <summary>
    /// The type follows whatever the parent dashboard has selected, falling back to the enum's
    /// default value when nothing is selected.
    /// </summary>
    public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
    public override string Name => "Actual Cash Flow";




    public async Task InitializeAsync()
    {
        IsLoading = true;

        await base.InitializeAsync();

        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

        IsLoading = false;

        Reset();
    }


    public void Cancel()
    {
        _parent.Cancel();
    }


    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // AccountId is converted with ToNullable(true) before being sent, while StartDate and
        // EndDate go as entered, without widening the end date to the end of its day.
        var cond = new ActualCashFlowReportCondition(
            DepartmentId.GetValueOrDefault(),
            OfficerId,
            AccountId.ToNullable(true),
            FarmId,
            StartDate,
            EndDate,
            IsMonthly);


        var rpt = new ActualCashFlowReport(cond, CurrentProcessingDate, "MM/dd/yyyy")
        {
            Options = new ReportsOptions(format)
        };

        var result = await _reportService.GetActualCashFlowReport(rpt);

        return result;
    }

    protected override async Task<string> GetDownloadedFileNameAsync()
    {
        // Each filter adds a tagged part only when set; parts that come out empty are dropped and
        // the rest are joined with dots, e.g. department 5 and officer 12 with no account or farm
        // give Actual Cash Flow.Dept-5.Ofc-12 followed by the two short dates.
        var parameters = new[]
        {
            Name,
            DepartmentId.ReturnN(id => $"Dept-{id}"),
            OfficerId.ReturnN(id => $"Ofc-{id}"),
            AccountId.HasValue() ? $"Acc-{AccountId}" : null,
            FarmId.ReturnN(id => $"Farm-{id}"),
            StartDate?.ToShortDateString(),
            EndDate?.ToShortDateString()
        }.Where(s => s.IsNotEmpty());

        return string.Join('.', parameters);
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
                break;
        }
    }




    /// <summary>
    /// The start year comes from the processing date rather than today's date, so the range runs
    /// from January 1 to the processing date within the same year.
    /// </summary>
    private void Reset()
    {
        AccountId = 0;
        FarmId = null;

        IsMonthly = false;
        StartDate = new DateTime(CurrentProcessingDate.Year, 1, 1);
        EndDate = CurrentProcessingDate;

        EditContext = new EditContext(this);
    }
}

/// <summary>
/// Pairs display text with the bool that the quarter or month choice maps to.
/// </summary>
public class ActualCashFlowDisplayOptions
{
    public string Text { get; set; }
    public bool Value { get; set; }
}
