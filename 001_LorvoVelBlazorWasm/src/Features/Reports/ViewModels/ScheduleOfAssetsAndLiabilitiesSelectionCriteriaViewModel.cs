/*
 * Collects the account and date range for the Schedule of Assets and Liabilities report.
 * InitializeAsync runs the base load, sets MaxEndDate from the processing date and fills the
 * officer list. It then resets the account to 0, the start date to a default and the end date to
 * MaxEndDate. A PropertyChanged handler cascades edits: a department change clears the officer and
 * account and reloads officers, an officer change clears the account, and an account change
 * recomputes the start date.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.Validation;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class ScheduleOfAssetsAndLiabilitiesSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IViewModelWithMaxEndDate, IHaveOfficers
{
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;

    public ScheduleOfAssetsAndLiabilitiesSelectionCriteriaViewModel(
        ReportingDashboardViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor,
        AccountService accountService) : base(
        processingDateService,
        usersService,
        orgService,
        blazorDownloadFileService,
        errorHandlerAccessor,
        loaderAccessor,
        accountService)
    {
        // The parent is used only to forward Cancel.
        _parent = parent;
        _reportService = reportService;

        // The handler is attached before any initialization, so the DepartmentId assignment inside
        // base.InitializeAsync already triggers the cascade when the value changes.
        PropertyChanged += PropertyChangedHandler;
    }

    private int? _departmentId;
    public override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // The change event fires only on a real change, so re-selecting the same department
            // leaves the officer and account intact.
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged(nameof(DepartmentId));
            }
        }
    }

    public DateTime MaxEndDate { get; set; }

    private int? _officerId;
    public int? OfficerId
    {
        get => _officerId;
        set
        {
            if (_officerId != value)
            {
                _officerId = value;
                OnPropertyChanged(nameof(OfficerId));
            }
        }
    }

    public ObservableCollection<UserOutDto> Officers { get; } = new();
    
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }

    /// <summary>
    /// Running requires a chosen account; 0 means none.
    /// </summary>
    public override bool CanRun => AccountId > 0;

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.ScheduleOfAssetsAndLiabilitiesReport;
    public override string Name => "Schedule of Assets and Liabilities Report";

    /// <summary>
    /// Calling InitializeAsync() with no arguments on this type picks this overload. The base call
    /// uses default options, so both the processing date and the departments are loaded.
    /// </summary>
    public async Task InitializeAsync()
    {
        await base.InitializeAsync();

        var processingDate = await _processingDateService.GetProcessingDateAsync();
        // MaxEndDate is the current processing date at midnight.
        MaxEndDate = processingDate.Current.ToDateTime(TimeOnly.MinValue);
        
        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
        // Reset runs last so that EndDate can copy MaxEndDate and a fresh EditContext exists
        // before any run.
        await Reset();
    }

    private async Task Reset()
    {
        AccountId = 0;
        await UpdateStartDate();
        EndDate = MaxEndDate;

        // A new EditContext over this object discards any earlier validation state.
        EditContext = new EditContext(this);
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    /// <summary>
    /// Event handlers return void, so this is async void. The code raising the event does not wait
    /// for the officer reload or the start-date lookup to finish.
    /// </summary>
    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                // Clearing OfficerId raises its own change event, which also sets AccountId to 0.
                OfficerId = null;
                AccountId = 0;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                break;
            case nameof(OfficerId):
                AccountId = 0;
                break;
            case nameof(AccountId):
                await UpdateStartDate();
                break;
        }
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        return await _reportService.GetScheduleOfAssetsAndLiabilitiesReport(
            new ScheduleOfAssetsAndLiabilitiesReport
            {
                AccountId = AccountId,
                StartDate = StartDate,
                EndDate = EndDate,
                Options = new ReportsOptions(format)
            });
    }

    private async Task UpdateStartDate()
    {
        // This is the fallback start, January 1 of the processing year, used when no account is
        // chosen or the lookup returns nothing.
        StartDate = new DateTime(CurrentProcessingDate.Year, 01, 01);

        if (AccountId > 0)
        {
            // The id is captured before the await. A result that arrives after the user has
            // switched accounts fails the comparison below and is dropped.
            var accountId = AccountId;
            var account = await _accountService.GetAsync(accountId);
            if (account is not null && accountId == AccountId)
            {
                // The start comes from the account's fiscal year ending at the processing date.
                // Only this assignment raises a StartDate change; the fallback above does not.
                StartDate = GetAccountFiscalYearStart(account, CurrentProcessingDate).StartDate;
                OnPropertyChanged(nameof(StartDate));
            }
        }
    }
}
