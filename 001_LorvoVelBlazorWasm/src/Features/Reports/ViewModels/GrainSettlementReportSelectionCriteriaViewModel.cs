/*
 * Holds the selection state for a grain sale settlement report: department, security, officer,
 * account and farm filters, plus the commitment rows a grid shows for the user to pick from. The
 * four filter setters shown raise PropertyChanged only on a real change. The handler registered in
 * the constructor then clears the narrower filters and reloads the grid. The grid's read callback
 * fetches commitments from CommitmentService and lists them newest first. The report can run only
 * while at least one row is selected, and generation sends the selected commitment ids together
 * with the filters.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class GrainSettlementReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    public ObservableCollection<UserOutDto> Officers { get; } = new();
    public IList<CommitmentOutDto> CommitmentItems { get; } = new List<CommitmentOutDto>();
    private readonly CommitmentService _commitmentService;
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;
    public GrainSettlementReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService, CommitmentService commitmentService, IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor, AccountService accountService) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
    {
        _parent = parent;
        _commitmentService = commitmentService;
        _reportService = reportService;

        // Subscribing here means every later assignment, including those made by Reset, passes
        // through the cascading handler.
        PropertyChanged += PropertyChangedHandler;
    }

    public NorroLin<CommitmentOutDto> CommitmentListGrid { get; set; }

    private int? _departmentId;
    public sealed override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // The equality check keeps redundant assignments from re-entering the handler and
            // triggering another reset and reload.
            if (_departmentId != value) 
            {
                _departmentId = value;
                OnPropertyChanged();
            }
        }
    }

    private int? _securityId;
    public int? SecurityId
    {
        get => _securityId;
        set
        {
            if (_securityId != value)
            {
                _securityId = value;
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
    /// Zero is the "no account" value that Reset and the handler assign.
    /// </summary>
    public bool AccountSpecified => AccountId > 0;

    public override bool CanRun => CommitmentListGrid.Return(l => l.SelectedItems.Any(), false);

    public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

    public override string Name { get; } = "Grain Sale Settlement";

    /// <summary>
    /// Reset runs after loading finishes, so any of its assignments that change a value go through
    /// the handler.
    /// </summary>
    public async Task InitializeAsync()
    {
        IsLoading = true;
        await base.InitializeAsync();
        await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId, _usersService);
        IsLoading = false;
        Reset();
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    /// <summary>
    /// A farm takes priority over the broader filters. For example, FarmId 7 with no security calls
    /// GetCommitments(7), and FarmId 7 with SecurityId 2 calls GetCommitments(7, 2). Without a
    /// farm, the department, security, officer and account filters are used.
    /// </summary>
    public async Task ReadCommitmentItems(Telerik.Blazor.Components.GridReadEventArgs args)
    {
        IList<CommitmentOutDto> commitments =  FarmId.HasValue
            ? SecurityId.HasValue
                ? await _commitmentService.GetCommitments(FarmId.Value , SecurityId.Value)
                : await _commitmentService.GetCommitments(FarmId.Value)
            : await _commitmentService.GetCommitments(DepartmentId, SecurityId, OfficerId, AccountId.ToNullable(true));

        // The same list instance is cleared and refilled, and that instance is what the grid
        // receives as its data.
        CommitmentItems.Clear();

        commitments.Cast<CommitmentOutDto>().OrderByDescending(i => i.CreatedDate)
            .ToList().ForEach(CommitmentItems.Add);

        args.Data = CommitmentItems;
        args.Total = CommitmentItems.Count;
        // A reload can change what is selected, so CanRun is republished after each read.
        OnSelectedItemsChangedAction(CommitmentItems);
    }

    /// <summary>
    /// The argument is ignored; the method only re-announces CanRun so the run action follows the
    /// grid selection.
    /// </summary>
    public void OnSelectedItemsChangedAction(IEnumerable<CommitmentOutDto> _)
    {
        OnPropertyChanged(nameof(CanRun));
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // The selected ids are joined with ", " into one string. An unset department or security
        // is sent as 0, while officer, account and farm stay nullable.
        var criteria = new GrainSettlementCondition(
            CommitmentListGrid.SelectedItems.Select(x => x.Id).Concatenate(", ", true),
            DepartmentId.GetValueOrDefault(), SecurityId.GetValueOrDefault(),
            OfficerId, AccountId.ToNullable(true), FarmId);

        var grainSettlementReport = new GrainSettlementReport(criteria, CurrentProcessingDate,
            "MM/dd/yyyy")
        { Options = new ReportsOptions(format) };
        return await _reportService.GetGrainSettlementReport(grainSettlementReport);
    }

    private async void PropertyChangedHandler(object? sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            // Clearing the narrower filters re-enters this handler for each value that actually
            // changed. For example, with SecurityId 2 and FarmId 9 set, a department change
            // reloads once for security, once for farm and once here.
            case nameof(DepartmentId):
                SecurityId = null;
                AccountId = 0;
                FarmId = null;
                OfficerId = null;
                LoadCommitments();
                await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId!, _usersService);
                break;
            case nameof(SecurityId):
                LoadCommitments();
                break;
            // Account and farm sit below officer, so changing officer discards them.
            case nameof(OfficerId):
                AccountId = 0;
                FarmId = null;
                LoadCommitments();
                break;
            case nameof(AccountId):
                FarmId = null;
                LoadCommitments();
                break;
            case nameof(FarmId):
                LoadCommitments();
                break;
        }
    }
    /// <summary>
    /// Department and officer are kept. A fresh EditContext binds validation to this model.
    /// </summary>
    private void Reset()
    {
        SecurityId = null;
        AccountId = 0;
        FarmId = null;
        EditContext = new EditContext(this);
    }

    private void LoadCommitments()
    {
        // Nothing is loaded until a department is chosen.
        if (DepartmentId.HasValue)
        {
            CommitmentListGrid.Do(l =>
            {
                // A new list: CommitmentItems itself would hold every reloaded row, checking them all.
                l.SelectedItems = new List<CommitmentOutDto>();
                // The rebind is not awaited; the continuation runs only on fault and writes the
                // exception to standard error.
                Task.Run(l.RebindAsync).ContinueWith(t => Console.Error.WriteLine(t.Exception), TaskContinuationOptions.OnlyOnFaulted);
            });
        }
    }
}
