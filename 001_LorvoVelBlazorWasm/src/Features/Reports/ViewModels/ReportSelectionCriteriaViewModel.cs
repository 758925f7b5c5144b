/*
 * Criteria of a report run over one bank and a date range (ReportSelectionCriteria.razor). The bank
 * list is the base's department list; a concrete report gives its Type, Name and GenerateReport.
 */
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public abstract class ReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase
{
    private readonly IReportingDashboardViewModel _parent;

    protected ReportSelectionCriteriaViewModel(IReportingDashboardViewModel parent,
        ProcessingDateService processingDateService, UsersService usersService, OrgService orgService,
        IBlazorDownloadFileService blazorDownloadFileService, IErrorHandlerAccessor errorHandlerAccessor,
        ILoaderAccessor loaderAccessor)
        : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
    {
        _parent = parent;
    }

    /// <summary>
    /// Banks and BankId are aliases of the base's department list and department, so both names
    /// always read and write the same value.
    /// </summary>
    public IEnumerable<BankDto> Banks => Departments;

    public int? BankId
    {
        get => DepartmentId;
        set => DepartmentId = value;
    }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public void Cancel() => _parent.Cancel();

    public override async Task InitializeAsync(InitializationOptions? options = null)
    {
        // The base runs first because the date range is taken from its CurrentProcessingDate.
        await base.InitializeAsync(options);
        EndDate = CurrentProcessingDate.Date;
        // The range defaults to the month so far: a processing date on the 17th gives the 1st
        // through the 17th of that month.
        StartDate = new DateTime(EndDate.Year, EndDate.Month, 1);
        // A new EditContext over this object is built after the dates are set, so the form starts
        // validating the fresh values.
        EditContext = new EditContext(this);
    }
}
