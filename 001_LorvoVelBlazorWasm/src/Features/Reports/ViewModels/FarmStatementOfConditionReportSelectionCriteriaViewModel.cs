/*
 * Collects the department, account and farm criteria for the farm statement of condition report,
 * keeps them consistent, and passes them to the report service when the base class asks for a
 * report. Each setter raises PropertyChanged only when the value really changes. The constructor
 * subscribes the class's own handler, so choosing a department clears the account, and clearing
 * the account in turn clears the farm. InitializeAsync must run before use: it initializes the
 * base with null, clears the account and farm, and builds a fresh EditContext over this instance.
 */
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Services.Report;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;


namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
public class FarmStatementOfConditionReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase,
INotifyPropertyChanged
{

    private readonly IReportService _reportService;
    private readonly IReportingDashboardViewModel _parent;
    private int? _departmentId;
    private int _accountId;
    private int? _farmId;


    public FarmStatementOfConditionReportSelectionCriteriaViewModel( //NOSONAR   Method has 8 parameters, which is greater than the 7 authorized
        ReportingDashboardViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor)
        : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
    {
        _parent = parent;
        _reportService = reportService;
        Departments = new List<BankDto>();

        // The handler has to be attached here, before any setter runs, or the
        // department-to-account-to-farm cascade would never fire.
        PropertyChanged += PropertyChangedHandler;
    }



    public override int? DepartmentId
    {
        get => _departmentId;
        set
        {
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged(nameof(DepartmentId));
            }
        }
    }

    public int AccountId
    {
        get => _accountId;
        set
        {
            if (_accountId != value)
            {
                _accountId = value;
                OnPropertyChanged(nameof(AccountId));
            }
        }
    }

    public int? FarmId
    {
        get => _farmId;
        set
        {
            if (_farmId != value)
            {
                _farmId = value;
                OnPropertyChanged(nameof(FarmId));
            }
        }
    }

    public bool AccountSpecified => AccountId.HasValue();


    /// <summary>
    /// Follows whichever criteria type the parent currently has selected, and falls back to the
    /// enum's default value when none is selected.
    /// </summary>
    public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
    public override string Name => "Farm Statement of Condition";

    public async Task InitializeAsync()
    {
        // The base is initialized before Reset, so the cleared selections and the new EditContext
        // are applied last.
        await base.InitializeAsync(null);
        Reset();
    }

    #region INotifyPropertyChanged boilerplate

    public event PropertyChangedEventHandler? PropertyChanged;

    #endregion


    public void Cancel()
    {
        _parent.Cancel();
    }


    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // Department and farm are already nullable; the account is stored as a plain int, with 0
        // as its cleared value, and goes through ToNullable(true) before it reaches the condition.
        var condition = new FarmStatementOfConditionReportCondition(DepartmentId, AccountId.ToNullable(true), FarmId);

        // The report carries the current processing date and a fixed date format; the output
        // format chosen by the user goes only into Options.
        var report = new FarmStatementOfConditionReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
            { Options = new ReportsOptions(format) };
        return await _reportService.GetFarmStatementOfConditionReport(report);
    }

    protected override Task<string> GetDownloadedFileNameAsync()
    {
        // Builds the name from the local date as eight yyyyMMdd digits, then an underscore, then
        // Name.
        return Task.FromResult(DateTime.Now.ToString("yyyyMMdd") + "_" + Name);
    }


    private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                // Setting the account to 0 re-enters this handler and clears the farm. If the
                // account was already 0, the setter raises nothing, and the farm is left as it is.
                AccountId = 0;
                break;
            case nameof(AccountId):
                FarmId = default;
                break;
        }
    }

    private void Reset()
    {
        // The account is cleared before the farm, and the EditContext is replaced last, so the
        // form gets a new context after the selections are cleared.
        AccountId = 0;
        FarmId = default;
        EditContext = new EditContext(this);
    }
}
}
