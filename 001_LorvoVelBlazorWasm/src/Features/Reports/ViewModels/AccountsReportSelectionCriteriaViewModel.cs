/*
 * Holds the selection criteria for the open and closed accounts report and turns them into a file
 * download. InitializeAsync runs the base setup, loads the officer list, then calls Reset to set
 * default dates and build a new EditContext. A change to DepartmentId raises PropertyChanged, and
 * the handler wired in the constructor clears the chosen officer and reloads Officers.
 * RunReportCore validates the form, asks for confirmation when no start date is set, then runs
 * GenerateReport and ProcessAndDownloadReport in that order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class AccountsReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
{
    private readonly IReportingDashboardViewModel _parent;
    private readonly IReportService _reportService;
    private int? _departmentId;

    public AccountsReportSelectionCriteriaViewModel( ReportingDashboardViewModel parent
        ,OrgService orgService
        ,UsersService usersService
        ,IReportService reportService            
        ,IBlazorDownloadFileService blazorDownloadFileService            
        ,ProcessingDateService processingDateService
        ,IErrorHandlerAccessor errorHandlerAccessor
        ,ILoaderAccessor loaderAccessor) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
    {
        _parent = parent;
        _reportService = reportService;
        Departments = new List<BankDto>();
        // This subscription is what reloads the officers when the department changes; without it,
        // Officers would keep the previous department's list.
        PropertyChanged += PropertyChangedHandler;
    }
    
    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.OpenAndClosedAccounts;
    public override string Name => "Open and Closed Accounts";
    
    public int? OfficerId { get; set; }
    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }

    public override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // Setting the same value again, including null to null, raises no event, so the
            // officer list is not reloaded and OfficerId is not cleared.
            if (_departmentId == value) return;
            _departmentId = value;
            OnPropertyChanged(nameof(DepartmentId));
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    public ConfirmationDialog ConfirmationDialog { get; set; }
    
    public ObservableCollection<UserOutDto> Officers { get; } = new();
    
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    
    public async Task InitializeAsync()
    {
        IsLoading = true;
        await base.InitializeAsync(null);
        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
        IsLoading = false;
        // Reset runs last so that EditContext wraps this instance with its default dates. Reset
        // does not touch DepartmentId, so it triggers no officer reload.
        Reset();
    }
    
    public void Cancel()
    {
        _parent.Cancel();
    }

    protected override async Task RunReportCore(string format)
    {
        // A failed validation stops the run before any request is sent.
        if (!EditContext.Validate()) return;

        if (!StartDate.HasValue)
        {
            var warning = "You have not selected a beginning date. All transactions in the file will be printed. Are you sure this is what you want?";
            // Show returns at once, and the report is generated only inside the callback when the
            // user confirms. The return below keeps the report from being generated a second time
            // without confirmation.
            ConfirmationDialog.Show("Run Report", warning, async () =>
            {
                var download = await GenerateReport(format);
                await ProcessAndDownloadReport(download, format);
            }, "Yes", "No");
            return;
        }
        
        var response = await GenerateReport(format);
        await ProcessAndDownloadReport(response, format);
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // A missing EndDate falls back to CurrentProcessingDate, but a missing StartDate is passed
        // on as null, which matches the warning that all transactions will be printed.
        return await _reportService.GetAccountsReport(new AccountReport(new AccountReportCondition(GetSelectedDepartments().ToArray(), OfficerId, StartDate, EndDate ?? CurrentProcessingDate), CurrentProcessingDate, "MM/dd/yyyy")
        {
            Options = new ReportsOptions(format)
        });
    }
    
    private void Reset()
    {
        // The default start is the first day of the current month by the client's clock. For
        // example, on the 17th of a month it is the 1st of that month.
        var today = DateTime.Today;
        StartDate = new DateTime(today.Year, today.Month, 1);
        EndDate = CurrentProcessingDate;
        EditContext = new(this);
    }

    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        // Only a DepartmentId change matters here; events for any other property are ignored.
        if (args.PropertyName != nameof(DepartmentId)) return;
        OfficerId = null; // reset selected user whenever the Branch changes
        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
    }
}
