/*
 * Collects filters for the Total Acres by Crop report: department, officer, account, farm and crop
 * year. InitializeAsync runs the base load, fills officers and crop-year lookups, then defaults
 * the crop year to the current calendar year and creates the EditContext. A PropertyChanged
 * handler clears dependent selections whenever a broader filter changes. GenerateReport packs the
 * filters with the processing date and a date format string into a request to the report service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Reports.Validation;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels;

public class TotalAcresByCropReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
{
    private readonly IReportService _reportService;
    private readonly LookupService _lookupService;
    private readonly IReportingDashboardViewModel _parent;

    public TotalAcresByCropReportSelectionCriteriaViewModel(
        ReportingDashboardViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor,
        LookupService lookupService,
        AccountService accountService) : base(
        processingDateService,
        usersService,
        orgService,
        blazorDownloadFileService,
        errorHandlerAccessor,
        loaderAccessor,
        accountService)
    {
        _parent = parent;
        _reportService = reportService;
        _lookupService = lookupService;

        // Attached before initialization, so the base load's DepartmentId assignment can already
        // fire the cascade.
        PropertyChanged += PropertyChangedHandler;
    }
        
    private int? _departmentId;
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
    public List<LookupDto> CropYears { get; } = new();
    public int? FarmId { get; set; }
    /// <summary>
    /// Farms can be picked only once an account is chosen; AccountId 0 means no account.
    /// </summary>
    public bool FarmsEnabled => AccountId != 0;
    public int CropYear { get; set; }

    /// <summary>
    /// The report type mirrors the parent's current selection and falls back to the enum default
    /// when the parent has none.
    /// </summary>
    public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default;
    public override string Name => "Total Acres by Crop";

    public async Task InitializeAsync()
    {
        // IsLoading covers the base load, the officer fetch and the lookup fetch, and is cleared
        // before the lists are filled.
        IsLoading = true;
        await base.InitializeAsync();
        await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

        var lookups = await _lookupService.GetLookupsAsync();
        IsLoading = false;
        // The list is cleared before being refilled so that repeated initialization does not
        // duplicate crop years.
        CropYears.Clear();
        CropYears.AddRange(lookups.CropYears);

        Reset();
    }

    public void Cancel()
    {
        _parent.Cancel();
    }

    protected override async Task<ValueTuple<bool, string, byte[]>> GenerateReport(string format)
    {
        // The account id goes through ToNullable(true); department, officer and farm are passed as
        // selected, so null means unfiltered.
        var condition = new TotalAcresByCropReportCondition(
            DepartmentId,
            OfficerId,
            AccountId.ToNullable(true),
            FarmId,
            CropYear);
            
        // The request carries CurrentProcessingDate and the "MM/dd/yyyy" format along with the
        // filters and the output format.
        return await _reportService.GetTotalAcresByCropReport(new TotalAcresByCropReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
        {
            Options = new ReportsOptions(format)
        });
    }

    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                // Setting OfficerId to null raises its own event, which clears AccountId and
                // FarmId again.
                OfficerId = null;
                AccountId = 0;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                break;
            case nameof(OfficerId):
                AccountId = 0;
                // FarmId is a plain property with no change event, so clearing it starts no
                // further cascade.
                FarmId = null;
                break;
            case nameof(AccountId):
                FarmId = null;
                break;
        }
    }

    private void Reset()
    {
        // The default is the client's calendar year, not the processing date, and is not checked
        // against CropYears.
        CropYear = DateTime.Today.Year;

        EditContext = new EditContext(this);
    }
}
