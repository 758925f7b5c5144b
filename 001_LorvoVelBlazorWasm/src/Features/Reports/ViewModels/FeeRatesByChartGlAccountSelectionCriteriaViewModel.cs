/*
 * Lets the user pick one general-ledger account and requests the fee-rates report for that account
 * across the selected departments. InitializeAsync initializes the base, then searches for GL
 * accounts of one type id, sorted by number, and clears the selection with a new EditContext.
 * PropertyChanged is declared here, but GlAccounts and GlAccountId are plain auto-properties that
 * never raise it. GenerateReport needs GlAccountId to be set before it runs.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Services.Report.FeeRate;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
#nullable enable


namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
public class FeeRatesByChartGlAccountSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
{
    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;
    private readonly GLAccountService _glAccountService;


    public event PropertyChangedEventHandler? PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }



    public FeeRatesByChartGlAccountSelectionCriteriaViewModel(IBlazorDownloadFileService blazorDownloadFileService,
        IErrorHandlerAccessor errorHandlerAccessor,
        UsersService usersService,
        OrgService orgService,
        IReportService reportService,
        ProcessingDateService processingDateService,
        ReportingDashboardViewModel parent,
        GLAccountService glAccountService,
        ILoaderAccessor loaderAccessor) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
    {
        _reportService = reportService;
        _parent = parent;
        _glAccountService = glAccountService;

        // Starting with an empty list means the view can enumerate GlAccounts before the search
        // finishes, or when the search yields nothing.
        GlAccounts = new List<GLAccountOutDto>();
    }



    /// <summary>
    /// This type is fixed, unlike the farm criteria, whose type follows the parent's selection.
    /// </summary>
    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.FeeRatesByChartGlAccountReport;    
    public override string Name => "Fee Rates by GL Account [GL Account]";
    public IEnumerable<GLAccountOutDto> GlAccounts { get; set; }
    public int? GlAccountId { get; set; }


    public void Cancel()
    {
        _parent.Cancel();
    }

    public async Task InitializeAsync()
    {
        await base.InitializeAsync(null);
               
        var accounts = await GetGlAccounts();
        // When the search result or its Items is null, the empty list from the constructor is
        // kept.
        GlAccounts = accounts?.Items ?? GlAccounts;

        Reset();
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // The null-forgiving operator only silences the compiler: .Value throws
        // InvalidOperationException when no account is selected. The selected departments from the
        // base are copied into an array.
        var reportCondition = new FeeRateByChartGlAccountCondition(GetSelectedDepartments().ToArray(), GlAccountId!.Value);
        var report = new FeeRateByChartGlAccountReport(CurrentProcessingDate, "MM/dd/yyyy", reportCondition)
        { Options = new ReportsOptions(format) };
        return await _reportService.GetFeeRateByChartReport(report);
    }



    private void Reset()
    {
        // Leaves no account selected, so a report cannot be generated until the user picks one.
        GlAccountId = default;
        EditContext = new EditContext(this);
    }


    /// <summary>
    /// Builds a single filter of TypeId equal to glAccountType and an ascending sort on Number.
    /// Offset and limit are both passed as 0, and SearchAsync decides what those values mean.
    /// </summary>
    private async Task<ListResultDto<GLAccountOutDto>> GetGlAccounts()
    {
        const int offset = 0;
        const int limit = 0;
        const int glAccountType = 3;

        var filters = new List<QueryFilter>
        {
            new("TypeId", "eq", glAccountType)
        };

        var sort = new List<QuerySort> { new("Number", "asc") }; 

        var glAccountSearch = new SearchRequest(offset, limit, sort, filters);  

        return await _glAccountService.SearchAsync(glAccountSearch);
    }
}
}
