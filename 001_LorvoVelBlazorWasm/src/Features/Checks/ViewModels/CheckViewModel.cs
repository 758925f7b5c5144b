/*
 * Runs the print-checks flow for the selected department. ValidateChecksAsync runs OFAC validation
 * and loads its results. It then hands its own callbacks to the shared OFACResultsViewModel and
 * shows that view. Its Next callback loads the checks to print, hides the results and opens the
 * print modal. PrintChecks asks the server which checks to print and builds the register,
 * bulk-post and check reports. It downloads the files, marks the checks Written, raises
 * OnCheckPrinted and closes the modal. The loader is shown during each step and hidden in finally
 * blocks.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.Checks.ViewModels;

public class CheckViewModel
{
    private readonly CheckService _checkService;
    private readonly OFACService _ofacService;
    private OFACResultsViewModel _ofacResultsViewModel;
    private readonly IReportService _reportService;
    private readonly DownloadFileService _downloadFileService;
    private static string _checksFileName = "Checks";
    private static string _checksRegisterName = "ChecksRegister";
    private static string _bulkPostChecksName = "BulkPostDetails";
    private readonly ErrorHandler _errorHandler;
    private readonly ILoaderAccessor _loaderAccessor;
    private readonly ProcessingDateService _processingDateService;

    public Action? StateHasChanged { get; set; }
    public event Func<Task> OnCheckPrinted;
    public Action OnOFACResultsUpdated { get; set; }
    public bool isModalVisible { get; set; } = false;
    public IList<CheckOutDto> ChecksToPrint { get; private set; }
    public IList<OFACResultsViewModel> OFACResults { get; private set; }
    public int? DepartmentId { get; set; }

    public CheckViewModel(
        CheckService checkService,
        OFACService ofacService,
        OFACResultsViewModel ofacResultsViewModel,
        IReportService reportService,
        DownloadFileService downloadFileService,
        IErrorHandlerAccessor errorHandlerAccessor,
        ILoaderAccessor loaderAccessor,
        ProcessingDateService processingDateService)
    {
        // Each field is assigned and null-checked in one expression; the error handler, loader and
        // processing date accessors are stored without a check.
        ArgumentNullException.ThrowIfNull(_checkService = checkService, nameof(checkService));
        ArgumentNullException.ThrowIfNull(_ofacService = ofacService, nameof(ofacService));
        ArgumentNullException.ThrowIfNull(_reportService = reportService, nameof(reportService));
        ArgumentNullException.ThrowIfNull(_downloadFileService = downloadFileService, nameof(downloadFileService));
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        _ofacResultsViewModel = ofacResultsViewModel;
        _loaderAccessor = loaderAccessor;
        _processingDateService = processingDateService;
    }

    public async Task InitializeAsync()
    {

    }

    public async Task PrintChecks()
    {
        _loaderAccessor.Loader.Show("");

        try
        {
            var checkNumbers = await _checkService.PrintChecks(DepartmentId);

            // When nothing needs printing, the flow ends early with a message; the finally block
            // hides the loader a second time, which does no harm.
            if (checkNumbers.CheckNumbers.Count == 0)
            {
                _loaderAccessor.Loader.Hide();
                _errorHandler.ShowErrorMessage("No checks to print");
                return;
            }

            var currentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();
            var (date, time) = ReportTimeHelper.GetRunDateTime();
            // The register and bulk-post reports share one processing date and run date/time, so
            // their headers match.
            var checkRegisterResponse = await _reportService.GetCheckRegister(new CheckRegisterDto { CheckNumbers = checkNumbers.CheckNumbers, SystemDate = currentProcessingDate, RunDate = date, RunTime = time });
            (bool, string, byte[])? bulkPostChecksResponse = default;

            if (checkNumbers.BulkPostedCheckNumber.Any())
                bulkPostChecksResponse = await _reportService.GetBulkPostChecks(new CheckRegisterDto { CheckNumbers = checkNumbers.BulkPostedCheckNumber, SystemDate = currentProcessingDate, RunDate = date, RunTime = time });

            _loaderAccessor.Loader.Show("");
            var printChecksResponse = await _reportService.PrintChecks(new PrintChecksDto { CheckNumbers = checkNumbers.CheckNumbers.ToArray() });

            if (printChecksResponse.Item1 && checkRegisterResponse.Item1)
            {
                if (!checkNumbers.BulkPostedCheckNumber.Any() || bulkPostChecksResponse!.Value.Item1)
                {
                    List<Task> list = new List<Task> { _downloadFileService.DownloadFileFromResponse(checkRegisterResponse, _checksRegisterName), _downloadFileService.DownloadFileFromResponse(printChecksResponse, _checksFileName) };

                    if (checkNumbers.BulkPostedCheckNumber.Any())
                    {
                        list.Add(_downloadFileService.DownloadFileFromResponse(bulkPostChecksResponse.Value, _bulkPostChecksName));
                    }
                    await Task.WhenAll(list);

                    // Checks are marked Written only after every download has finished. If a
                    // download throws, the catch shows the error and the statuses stay as they
                    // were.
                    await _checkService.SetStatusCheck(checkNumbers.CheckNumbers.ToArray(), SharedConstants.CheckStatusIds.Written);

                    await OnCheckPrinted.Invoke();

                    isModalVisible = false;

                    return;
                }
            }

            // Reached when any report failed, so nothing is downloaded or marked Written.
            _errorHandler.ShowErrorMessage("Check printing encountered an error. Please Print again.");
        }
        catch
        {
            _errorHandler.ShowErrorMessage("Check printing encountered an error. Please Print again.");
        }
        finally
        {
            _loaderAccessor.Loader.Hide();
        }
    }

    public async Task ValidateChecksAsync()
    {
        _loaderAccessor.Loader.Show("");
        try
        {
            await _ofacService.ValidateChecksAsync(DepartmentId);

            var results = await _ofacService.LoadChecksInfoAsync(DepartmentId);

            // Hidden before the results view opens so the loader does not cover it; finally hides
            // it again, including after a failure.
            _loaderAccessor.Loader.Hide();

            // The callbacks are set again on every call, replacing any set earlier on this shared
            // results view model.
            OFACResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
            OFACResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
            OFACResultsViewModel.OnOverrideNamedPartyAsync = OnOverrideNamedPartyAsync;
            OFACResultsViewModel.OnNext = OnNext;
            OFACResultsViewModel.SetItems(results, OFACResultsViewModel.ResultsType.NamedParty);
            OFACResultsViewModel.OnVisibleChanged(true);
        }
        finally
        {
            _loaderAccessor.Loader.Hide();
        }
    }

    public OFACResultsViewModel OFACResultsViewModel
    {
        get => _ofacResultsViewModel;
        private set => _ofacResultsViewModel = value;
    }

    private async Task OnOFACDeleteAsync(int accountId, int[] itemsToDelete)
    { }

    /// <summary>
    /// Runs when the user moves on from the OFAC results. It loads the printable checks for the
    /// department and swaps the results view for the print modal.
    /// </summary>
    private async Task OnNext()
    {
        ChecksToPrint = await _checkService.GetChecksToPrint(DepartmentId);
        _ofacResultsViewModel.OnVisibleChanged(false);
        isModalVisible = true;
        StateHasChanged?.Invoke();
    }

    /// <summary>
    /// Sends the user's named-party overrides, keyed by an int id, to the OFAC service.
    /// </summary>
    private async Task OnOverrideNamedPartyAsync(Dictionary<int, string> overrides)
    {
        await _ofacService.OverrideNamedPartyAsync(overrides);
    }
}
