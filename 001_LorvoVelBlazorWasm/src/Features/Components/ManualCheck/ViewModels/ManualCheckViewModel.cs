/*
 * Drives a dialog that issues one manual check. InitializeAsync fetches the processing date,
 * resets the form to defaults, then loads banks and the current user's department.
 * PrintManualCheck runs form validation and then the vendor's OFAC screening. A vendor not yet
 * screened, or lacking a clean or overridden entry, gets a fresh screening shown in the OFAC
 * results view, and the attempt stops there; that view's Next callback later creates the check
 * directly. Creating a check records it, fetches the check and register PDFs, downloads both,
 * marks the check printed if its PDF succeeded, and hides the dialog.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;
using PrintChecksDto = LorvoVel.Shared.Services.Report.PrintChecksDto;
using ErrorHandler = LorvoVel.BlazorWasm.Shared.ErrorHandler;

namespace LorvoVel.BlazorWasm.Features.Components.ManualCheck.ViewModels;

public class ManualCheckViewModel : INotifyPropertyChanged
{
    #region PROPERTIES

    /// <summary>
    /// Base names for the two downloads; DownloadPDF appends ".pdf".
    /// </summary>
    private const string _fileName = "Manual Check";
    private const string _registerFileName = "Check Register";

    private readonly AccountService _accountService;
    private readonly UsersService _usersService;
    private readonly OrgService _organizationService;
    private readonly CheckService _checkService;
    private readonly IReportService _reportService;
    private readonly BlazorDownloadFile.IBlazorDownloadFileService _blazorDownloadFileService;
    private readonly ProcessingDateService _processingDateService;
    private readonly ErrorHandler ErrorHandler;
    private readonly Shared.ILoaderAccessor _loaderAccessor;
    private readonly OFACService _ofacService;

    private int? _departmentId;
    private int _accountId;
    private int? _farmId;

    // Api Data
    public ObservableCollection<BankDto> Departments { get; set; } = new();

    // Properties
    public bool IsVisible { get; set; }
    public bool IsLoading { get; set; }
    public EditContext EditContext { get; set; }

    public CheckCreateDto ManualCheck { get; set; }
    public int VendorId { get; set; }
    public string VendorName { get; set; }
    public string Description { get; set; }
    public string AccountName { get; set; }
    public string FarmName { get; set; }
    public DateTime Date { get; set; }
    public decimal Amount { get; set; }
    public string InvoiceNumber { get; set; }
    public bool RealEstate { get; set; }
    public Action StateHasChanged { get; set; }
    public DateTime CurrentProcessingDate { get; private set; }
    public Action OnOFACResultsUpdated { get; set; }

    // OFAC
    private OFACResultsViewModel _ofacResultsViewModel;

    public OFACResultsViewModel OFACResultsViewModel
    {
        get => _ofacResultsViewModel;
        private set => _ofacResultsViewModel = value;
    }

    /// <summary>
    /// Vendor ids already screened. The first validation of a vendor always screens and shows
    /// results instead of proceeding. SetDefault does not clear this list.
    /// </summary>
    private List<int> hasRanOFAC;

    #endregion

    public ManualCheckViewModel(
        AccountService accountService,
        UsersService usersService,
        OrgService organizationService,
        CheckService checkService,
        IReportService reportService,
        BlazorDownloadFile.IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        Shared.IErrorHandlerAccessor errorHandlerAccessor,
        Shared.ILoaderAccessor loaderAccessor,
        OFACService ofacService,
        OFACResultsViewModel ofacResultsViewModel)
    {
        _accountService = accountService;
        _usersService = usersService;
        _organizationService = organizationService;
        _checkService = checkService;
        _reportService = reportService;
        _blazorDownloadFileService = blazorDownloadFileService;
        _processingDateService = processingDateService;
        ErrorHandler = errorHandlerAccessor.ErrorHandler;
        _loaderAccessor = loaderAccessor;
        _ofacService = ofacService;
        _ofacResultsViewModel = ofacResultsViewModel;
        hasRanOFAC = new List<int>();
        PropertyChanged += PropertyChangedHandler;
    }

    #region PROPERTIES_GET_SET

    /// <summary>
    ///     Bank id
    /// </summary>
    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            // Notifies only on a real change, so assigning the same bank id again raises nothing.
            if (_departmentId != value)
            {
                _departmentId = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Account Id
    /// </summary>
    public int AccountId
    {
        get => _accountId;
        set
        {
            if (value != _accountId)
            {
                _accountId = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    ///     Farm Id
    /// </summary>
    public int? FarmId
    {
        get => _farmId;
        set
        {
            // Unlike DepartmentId and AccountId, FarmId raises no change notification.
            if (_farmId != value)
            {
                _farmId = value;
            }
        }
    }

    public void FarmAutocompleteItemChanged(AutocompleteItemDto autocompleteDto)
    {
        // A null selection clears the farm name to an empty string.
        FarmName = autocompleteDto?.FarmName ?? string.Empty;
    }

    #endregion PROPERTIES_GETSET

    // -------------------------------------
    // On Property Changed Handler

    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// A change to AccountId starts a name lookup that is not awaited; the name arrives later and
    /// StateHasChanged redraws. DepartmentId changes do nothing here.
    /// </summary>
    private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(DepartmentId):
                break;
            case nameof(AccountId):
                UpdateAccountNameAsync();
                break;
        }
    }

    private async Task UpdateAccountNameAsync()
    {
        AccountName = await _accountService.GetNameAsync(AccountId);
        StateHasChanged?.Invoke();
    }

    private async Task LoadDepartments()
    {
        // If the service returns null, the existing list is kept unchanged.
        var departments = await _organizationService.GetBanksAsync();
        if (departments != null)
        {
            Departments.Clear();
            Departments.AddRange(departments);
        }
    }

    public async Task LoadAsync()
    {
        var current = await _usersService.GetCurrentUser();

        await LoadDepartments();
        // Default Department from current user
        DepartmentId = current.Department.Id;
        // With no argument, CallerMemberName supplies "LoadAsync", which matches no case in
        // PropertyChangedHandler.
        OnPropertyChanged();
    }

    public async Task InitializeAsync()
    {
        IsLoading = true;
        // The EditContext wraps this model, so PrintManualCheck validates these properties.
        EditContext = new EditContext(this);
        // Fetched before SetDefault, because SetDefault copies CurrentProcessingDate into Date.
        CurrentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();
        SetDefault();
        await LoadAsync();
        IsLoading = false;
        StateHasChanged?.Invoke();
    }

    public async Task PrintManualCheck()
    {
        // The OFAC screening runs only when the form is valid, and the check is created only when
        // both checks pass.
        if (EditContext.Validate())
        {
            if (await ValidateAsync())
            {
                await CreateAndPrintValidManualCheck();
            }
        }
    }

    private async Task CreateAndPrintValidManualCheck()
    {
        // An account id of 0 is sent as null; the FarmId expression passes FarmId through
        // unchanged.
        ManualCheck = new CheckCreateDto
        {
            AccountId = _accountId != 0 ? _accountId : null,
            AccountName = AccountName,
            FarmName = FarmName,
            FarmId = FarmId.HasValue ? FarmId : null,
            VendorId = VendorId,
            VendorName = VendorName,
            Description = Description,
            Date = Date,
            Amount = Amount,
            InvoiceNumber = InvoiceNumber,
            RealEstate = RealEstate,
            DepartmentId = _departmentId,
            Manual = true
        };

        _loaderAccessor.Loader.Show();
        try
        {
            // The returned check number drives both PDFs and the later status update.
            var checkNumber = await _checkService.AddManualCheck(ManualCheck);

            var checkPdf = await _reportService.PrintChecks(new PrintChecksDto
            {
                CheckNumbers = new[] { checkNumber }
            });

            // The run date and time are stamped on the register.
            var (runDate, runTime) = ReportTimeHelper.GetRunDateTime();

            var registerPdf = await _reportService.GetCheckRegister(new CheckRegisterDto
            {
                CheckNumbers = new List<int> { checkNumber },
                SystemDate = CurrentProcessingDate,
                RunDate = runDate,
                RunTime = runTime
            });

            // Both downloads run concurrently. A failure in one shows its error message and does not
            // stop the other.
            await Task.WhenAll(
                DownloadPDF(checkPdf, _fileName),
                DownloadPDF(registerPdf, _registerFileName));

            // The check is marked printed only when the check PDF was produced; a failed register does
            // not block it. If the check PDF fails, the check stays recorded but not printed.
            if (checkPdf.Item1) await _checkService.SetStatusCheck(new[] { checkNumber }, LorvoVel.Shared.SharedConstants.CheckStatusIds.Written);
        }
        finally
        {
            _loaderAccessor.Loader.Hide();
        }
        IsVisible = false;
        StateHasChanged?.Invoke();
    }


    /// <summary>
    /// On success, saves the bytes as name.pdf with a generic binary content type; otherwise shows
    /// the service's error message.
    /// </summary>
    private async Task DownloadPDF((bool Success, string ErrorMessage, byte[]? Document) reportResponse, string name)
    {
        if (reportResponse.Success)
        {
            var content = reportResponse.Document;

            await _blazorDownloadFileService.DownloadFile(name + ".pdf", content,
                CancellationToken.None, "application/octet-stream");
            return;
        }

        ErrorHandler.ShowErrorMessage(reportResponse.ErrorMessage);
    }

    /// <summary>
    /// Writes the department and account backing fields directly, so no PropertyChanged is raised
    /// and no account-name lookup starts. Date takes CurrentProcessingDate, which is
    /// default(DateTime) until InitializeAsync loads it.
    /// </summary>
    public void SetDefault()
    {
        Departments.Clear();
        _departmentId = null;
        _accountId = 0;
        FarmId = null;
        VendorId = 0;
        VendorName = null;
        AccountName = null;
        Description = null;
        FarmName = null;
        Date = CurrentProcessingDate;
        Amount = 0m;
        InvoiceNumber = null;
        RealEstate = false;
        IsLoading = true;
    }

    /// <summary>
    /// Farm selection is offered only after an account is chosen.
    /// </summary>
    public bool CanChooseFarm => _accountId != 0;

    public async Task<bool> ValidateAsync()
    {
        return await ValidateOfacAsync(VendorId);
    }

    /// <summary>
    /// Returns true only if this vendor was screened before, has check entries, has at least one
    /// clean or overridden entry, and has no more errors than overrides.
    /// </summary>
    private async Task<bool> ValidateOfacAsync(int namedPartyId)
    {
        var namedPartyIds = new[] { namedPartyId };
        // all must pass to proceed
        var ofacInfoList = await _ofacService.LoadNamedPartyAsync(namedPartyId);
        // Only entries flagged for checks count toward the decision.
        ofacInfoList = ofacInfoList.Where(x => x.IsForCheck).ToList();

        // Checks for missing data
        var hasMissingOFAC = namedPartyIds.Any(item => !ofacInfoList
            .Where(x => !x.IsError || x.IsOverridden)
            .Select(x => x.NamedPartyId).Contains(item));

        // The vendor counts as missing when none of its entries is error-free or overridden. For
        // example, two errors with neither overridden count as missing and trigger a rescreen.
        if (!hasRanOFAC.Contains(namedPartyId) ||
            !ofacInfoList.Any() ||
            hasMissingOFAC)
        {
            // Rescreens, then reloads and refilters, so the view shows the new results.
            await _ofacService.ValidateManualChecksAsync(namedPartyId);

            var refreshList = await _ofacService.LoadNamedPartyAsync(namedPartyId);
            refreshList = refreshList.Where(x => x.IsForCheck).ToList();

            // The list is refilled in place with the refreshed entries.
            ofacInfoList.Clear();
            ofacInfoList.AddRange(refreshList);

            // Wires the view's callbacks. Next leads straight to creating the check without
            // running either validation again.
            _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
            _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
            _ofacResultsViewModel.OnNext = OnNext;
            _ofacResultsViewModel.SetItems(ofacInfoList, OFACResultsViewModel.ResultsType.NamedParty);
            _ofacResultsViewModel.OnVisibleChanged(true);

            OnOFACResultsUpdated?.Invoke();
            // The vendor is recorded so the next PrintManualCheck evaluates the stored results.
            // Returning false makes the caller wait for the user.
            hasRanOFAC.Add(namedPartyId);
            return false;
        }

        // Compares totals, not individual entries. For example, 3 errors and 2 overrides fail,
        // while 2 errors and 2 overrides pass.
        if (ofacInfoList.Count(x => x.IsError) > ofacInfoList.Count(x => x.IsOverridden))
        {
            ErrorHandler.ShowErrorMessage("The Vendor did not pass OFAC verification");
            return false;
        }

        return true;
    }

    public async Task ShowOFACResults(int accountId, int namedPartyId)
    {
        // Shows all of the named party's entries, without the IsForCheck filter, as farm-operator
        // results with no Next callback.
        var dto = await _ofacService.LoadNamedPartyAsync(namedPartyId);

        _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
        _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
        _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
        _ofacResultsViewModel.SetItems(dto, OFACResultsViewModel.ResultsType.FarmOperators);
        _ofacResultsViewModel.OnVisibleChanged(true);
    }

    private async Task OnOFACDeleteAsync(int accountId, int[] itemsToDelete)
    {
        // Deleting results clears the chosen vendor, so a new one must be picked before printing.
        await Task.Run(() =>
        {
            VendorId = 0;
            VendorName = string.Empty;
        });
    }

    private async Task OnNext() => await CreateAndPrintValidManualCheck();

    private async Task OnOverrideAsync(int accountId, Dictionary<int, string> overrides)
    {
        // Overrides are sent to the service. The next validation reads the overridden flags from
        // the reloaded entries.
        await _ofacService.OverrideNamedPartyAsync(overrides);
    }
}
