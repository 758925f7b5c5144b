/*
 * Provides the shared base for report criteria view models. InitializeAsync loads the processing
 * date, the current user and the department list, and defaults the department to the user's own.
 * RunReport and ExportReport validate the EditContext and show the loader while the subclass's
 * GenerateReport builds the file. The bytes it returns are then downloaded under a name derived
 * from Name, or the error is shown. A subclass must assign EditContext before a run, because
 * RunReportCore validates against it.
 */
using System;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.Validation;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Domain;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public abstract class ReportSelectionCriteriaViewModelBase
{
    protected readonly UsersService _usersService;

    protected readonly ProcessingDateService _processingDateService;
    protected readonly IBlazorDownloadFileService _blazorDownloadFileService;
    protected readonly ErrorHandler ErrorHandler;
    protected readonly Loader _loader;
    protected readonly OrgService _orgService;

    protected ReportSelectionCriteriaViewModelBase(
        ProcessingDateService processingDateService,
        UsersService usersService,
        OrgService orgService,
        IBlazorDownloadFileService blazorDownloadFileService,
        IErrorHandlerAccessor errorHandlerAccessor,
        ILoaderAccessor loaderAccessor)
    {
        _usersService = usersService;
        _processingDateService = processingDateService;
        _blazorDownloadFileService = blazorDownloadFileService;
        _orgService = orgService;

        // The error handler and loader are read from their accessors once, at construction.
        ErrorHandler = errorHandlerAccessor.ErrorHandler;
        _loader = loaderAccessor.Loader;

        // Starts as an empty list so that bindings and GetSelectedDepartments have something to
        // enumerate before InitializeAsync finishes.
        Departments = new List<BankDto>(); 
    }

    public abstract ReportSelectionCriteriaType Type { get; }
    public abstract string Name { get; }
    /// <summary>
    /// The tuple is (success, error message, file bytes); the format is the string passed by
    /// RunReport, ExportReport or a subclass.
    /// </summary>
    protected abstract Task<(bool, string, byte[])> GenerateReport(string format);

    public DateTime CurrentProcessingDate { get; set; }
    protected ProcessingDateDto ProcessingDateDto { get; private set; }

    protected UserOutDto _currentUser;

    public EditContext EditContext { get; protected set; }
    public IEnumerable<BankDto> Departments { get; protected set; }
    public virtual int? DepartmentId { get; set; }
    public bool IsLoading { get; set; }

    public virtual bool CanRun => true;
    
    public virtual async Task RunReport()
    {
        await RunReportCore("PDF");
    }

    public virtual async Task ExportReport()
    {
        await RunReportCore("XLSX");
    }
    
    protected virtual async Task RunReportCore(string format)
    {
        // When validation fails nothing else happens: no loader is shown and no request is sent.
        if (EditContext.Validate())
        {
            _loader.Show("Running...");

            try
            {
                var reportResponse = await GenerateReport(format);

                await ProcessAndDownloadReport(reportResponse, format);
            }
            finally
            {
                // Runs in finally so the loader is hidden even when generation or the download
                // throws.
                _loader.Hide();
            }
        }
    }

    public virtual async Task InitializeAsync(InitializationOptions? options = null)
    {
        // A null argument means load everything. An explicit options object with both flags false
        // loads only the current user.
        if (options is null)
            options = new InitializationOptions
            {
                InitializeProcessingDate = true,
                InitializeDepartments = true
            };

        if (options.InitializeProcessingDate)
        {
            ProcessingDateDto = await _processingDateService.GetProcessingDateAsync();
            CurrentProcessingDate = ProcessingDateDto.Current.ToDateTime();
        }

        _currentUser = await _usersService.GetCurrentUser();

        if (options.InitializeDepartments)
        {
            var departments = await _orgService.GetBanksAsync();

            // A null result from the service becomes an empty sequence, so Departments stays
            // non-null.
            Departments = departments ?? Enumerable.Empty<BankDto>();
            // Assigned through the virtual property, so an overriding setter and its change
            // notifications run here.
            DepartmentId = _currentUser.DepartmentId;
        }
    }

    /// <summary>
    /// Combines the account's tax-year end month, its open date (or default DateTime when it has
    /// none) and the end date (CurrentProcessingDate when omitted).
    /// </summary>
    protected AccountTaxYearStart GetAccountFiscalYearStart(
        AccountOutDto account,
        DateTime? endDate = null)
        => new(
            account.TaxYearEndMonth,
            account.OpenDate ?? default,
            endDate ?? CurrentProcessingDate);

    protected virtual Task<string> GetDownloadedFileNameAsync()
    {
        return Task.FromResult(Name);
    }

    protected List<ReportDepartment> GetSelectedDepartments()
    {
        var departments = new List<ReportDepartment>();

        if (DepartmentId.HasValue)
        {
            // First throws if DepartmentId is not among the loaded Departments. A null
            // DepartmentId instead selects every department.
            var department = Departments.First(i => i.Id == DepartmentId.Value);
            departments.Add(new ReportDepartment(department.Id, department.Name));
        }
        else
        {
            departments.AddRange(Departments.Select(department =>
                new ReportDepartment(department.Id, department.Name)));
        }

        return departments;
    }

    protected async Task ProcessAndDownloadReport((bool IsSuccess, string ErrorMessage, byte[] Bytes) reportResponse, string format)
    {
        if (reportResponse.IsSuccess)
        {
            var createdReport = reportResponse.Bytes;
            var fileName = await GetFileNameAsync();
            // A name containing ".zip" past its first character is kept as is. Otherwise an
            // extension follows the format: "CSV" gives .csv, "XLSX" gives .xlsx, and "PDF" or any
            // other value gives .pdf.
            if (!(fileName.IndexOf(".zip") > 0))
            {
                var fileExtension = ".pdf";
                if (format == "CSV") fileExtension = ".csv";
                if (format == "XLSX") fileExtension = ".xlsx";
                fileName = fileName + fileExtension;
            }

            await _blazorDownloadFileService.DownloadFile(fileName ?? "", createdReport, CancellationToken.None);
            // The post-download hook runs only after a successful download.
            await OnDownloadedAsync();
        }
        else
        {
            ErrorHandler.ShowErrorMessage(reportResponse.ErrorMessage);
        }
    }

    protected virtual async Task<string> GetFileNameAsync()
    {
        var baseFileName = await GetDownloadedFileNameAsync();
        return AdoptFileName(baseFileName);
    }

    /// <summary>
    /// Invalid file-name characters are removed first, then the name is capped at 256 characters,
    /// then it is upper-cased.
    /// </summary>
    protected string AdoptFileName(string name)
    {
        return name
            .RemoveInvalidFileNameChars()
            .LimitLength(256)
            .ToUpper();
    }

    protected virtual async Task OnDownloadedAsync()
    {
        await Task.Yield();
    }
}

/// <summary>
/// The flags are init-only. `new InitializationOptions()` has both flags false, unlike passing
/// null.
/// </summary>
public class InitializationOptions
{
    public bool InitializeProcessingDate { get; init; }
    public bool InitializeDepartments { get; init; }
}
