/*
 * Backs the check register grid. The grid calls ReadItems, which turns its request into a search
 * request and adds the department filter. It sets the grid's rows and total, then loads the
 * summary items for the same filters. DepartmentId is set from the current user in
 * InitializeAsync, and each later change sends the grid back to page 1 and rebinds it. Row actions
 * (clear, stop pay, remove cleared status, reprint) open a dialog. A confirmed action calls the
 * check service and then rebinds the grid so it shows the new statuses.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.Checks.ViewModels;

public class CheckRegisterListViewModel
{
    private readonly CheckService _checkService;
    private readonly OrgService _orgService;
    private readonly UsersService _usersService;
    private int? _departmentId;
    private readonly IReportService _reportService;
    private readonly DownloadFileService _downloadFileService;

    private readonly ProcessingDateService _processingDateService;

    private static string _checksFileName = "Checks";
    private static string _checksRegisterName = "ChecksRegister";
    private static string _bulkPostChecksName = "BulkPostDetails";

    private readonly ErrorHandler _errorHandler;

    public ConfirmationDialog ConfirmationDialog { get; set; }

    public NorroLin<CheckRegisterItemViewModel> Grid { get; set; }
    public bool HasActiveFilters { get; set; } = false;
    /// <summary>
    /// The grid's read handler; the grid's OnRead is expected to bind to this.
    /// </summary>
    public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;

    public Action? StateHasChanged { get; set; }

    public ICollection<LorvoVel.Shared.Dtos.GrainSaleDtos.SummaryItemDto> Items { get; set; } =
        new List<LorvoVel.Shared.Dtos.GrainSaleDtos.SummaryItemDto>();

    public IEnumerable<LorvoVel.Shared.Dtos.BankDto> Departments { get; private set; }

    public ClearDateViewModel ClearDateViewModel { get; }

    /// <summary>
    /// Setting the value, even to the same one, resets and rebinds the grid through
    /// GlobalFilterChanged.
    /// </summary>
    public int? DepartmentId
    {
        get => _departmentId;
        set
        {
            _departmentId = value;
            GlobalFilterChanged();
        }
    }

    public CheckRegisterListViewModel(CheckService checkService,
        OrgService orgService,
        UsersService usersService,
        IReportService reportService,
        DownloadFileService downloadFileService,
        IErrorHandlerAccessor errorHandlerAccessor,
        ProcessingDateService processingDateService)
    {
        _checkService = checkService;
        _orgService = orgService;
        _usersService = usersService;
        _reportService = reportService;
        _downloadFileService = downloadFileService;
        _processingDateService = processingDateService;
        _errorHandler = errorHandlerAccessor.ErrorHandler;
        // After a clear date is saved, the grid is re-read so the row shows its new cleared date.
        ClearDateViewModel = new(_checkService) { CompleteActionAsync = () => Grid.RebindAsync() };
    }

    public async Task InitializeAsync()
    {
        Departments = await _orgService.GetBanksAsync() ?? new List<LorvoVel.Shared.Dtos.BankDto>();
        var user = await _usersService.GetCurrentUser();
        // This assignment goes through the DepartmentId setter, so once the grid exists it is
        // rebound with the user's department filter.
        DepartmentId = user.Department.Id;
    }

    public void ClearAllFilters()
    {
        Grid?.ClearAllFilters();
    }

    /// <summary>
    /// Runs after the page data has been assigned, because it changes the grid's own request
    /// object. It sets Page and PageSize to zero before building the summary request from the same
    /// grid filters.
    /// </summary>
    private async Task RefreshSummary(GridReadEventArgs args)
    {
        args.Request.Page = 0;
        args.Request.PageSize = 0;
        var request = args.Request.ToSearchRequest();
        AppendGlobalFilters(request);

        var result = await _checkService.GetCheckSummaryAsync(request);

        Items = result.Items;
    }

    private async Task ReadItems(GridReadEventArgs args)
    {
        var request = args.Request.ToSearchRequest();
        // Worked out before the department filter is added, so only filters the user set in the
        // grid count as active.
        HasActiveFilters = request.Filters != null && request.Filters.Any();
        AppendGlobalFilters(request);
        var result = await _checkService.SearchChecks(request);

        var viewModels = result.Items.Select(dto => new CheckRegisterItemViewModel(dto)).ToList();

        args.Data = viewModels;
        args.Total = result.TotalItemCount;

        await RefreshSummary(args);

        StateHasChanged?.Invoke();
    }

    private void AppendGlobalFilters(SearchRequest request)
    {
        if (request == null)
            throw new ArgumentNullException(nameof(request));

        // When Filters is null, no department filter is added.
        if (DepartmentId.HasValue)
            request.Filters?.Add(new("DepartmentId", "eq", DepartmentId));
    }

    private void GlobalFilterChanged()
    {
        if (Grid != null)
        {
            // Going back to page 1 stops a narrower filter from leaving the grid on a page past
            // the end of the new results.
            Grid.CurrentPage = 1;
            Grid.RebindAsync();
        }
    }

    public async void OnClearAsync(object item)
    {
        if (item is CheckRegisterItemViewModel viewModel)
        {
            // Throws if the row has no check number. The dialog opens already filled with the
            // row's current cleared date.
            ClearDateViewModel.CheckNumber = viewModel.Dto.CheckNumber!.Value;
            ClearDateViewModel.DateCleared = viewModel.Dto.DateCleared;
            ClearDateViewModel.Show();

            StateHasChanged?.Invoke();
        }
    }

    public async void OnStopPayAsync(object item)
    {
        if (item is CheckRegisterItemViewModel viewModel)
        {
            // The callback runs only on "Yes": it stops payment on the check, then refreshes the
            // grid.
            ConfirmationDialog.Show(
                "Stop Pay?",
                "Are you sure you want to Stop Pay?",
                async () =>
                {
                    await _checkService.StopPayAsync(viewModel.Dto);
                    await Grid.RebindAsync();
                },
                "Yes",
                "No"
                );
        }
    }

    public async void OnRemoveClearedStatusAndDateAsync(object item)
    {
        if (item is CheckRegisterItemViewModel viewModel)
        {
            // On "Yes" the server removes the cleared status and date, and the grid is re-read to
            // show the status it goes back to.
            ConfirmationDialog.Show(
                "Remove Cleared Status and Date?",
                "Are you sure you want to Remove Cleared Status and Date? This action will reset to the previous status.",
                async () =>
                {
                    await _checkService.RemoveClearedStatusAndDateAsync(viewModel.Dto);
                    await Grid.RebindAsync();
                },
                "Yes",
                "No"
                );
        }
    }

    /// <summary>
    /// On confirmation the server reprints the check. It returns the check numbers to report on and
    /// any bulk-posted check numbers. Three reports are built for these numbers with the current
    /// processing date and run time: the check register, the bulk-post details (only when
    /// bulk-posted numbers exist), and the printed checks.
    /// </summary>
    public async Task OnReprintAsync(object item)
    {
        if (item is CheckRegisterItemViewModel viewModel)
        {
            ConfirmationDialog.Show(
                "Reprint?",
                "Are you sure you want to Reprint?",
                async () =>
                {
                    var response = await _checkService.ReprintAsync(viewModel.Dto.CheckNumber!.Value);
                    var currentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();

                    (bool, string, byte[])? bulkPostChecksResponse = default;

                    var (date, time) = ReportTimeHelper.GetRunDateTime();
                    var checkNumbers = response.CheckNumbers.ToArray();
                    var checkRegisterResponse = await _reportService.GetCheckRegister(new CheckRegisterDto { CheckNumbers = checkNumbers.ToList(), SystemDate = currentProcessingDate, RunDate = date, RunTime = time });

                    if (response.BulkPostedCheckNumber.Any())
                        bulkPostChecksResponse = await _reportService.GetBulkPostChecks(new CheckRegisterDto { CheckNumbers = response.BulkPostedCheckNumber, SystemDate = currentProcessingDate, RunDate = date, RunTime = time });

                    var printChecksResponse = await _reportService.PrintChecks(new PrintChecksDto { CheckNumbers = checkNumbers });

                    // Files are downloaded only when both the print report and the register
                    // succeed; a failed bulk-post report only skips its own file.
                    if (printChecksResponse.Item1 && checkRegisterResponse.Item1)
                    {
                        await Task.WhenAll(
                        _downloadFileService.DownloadFileFromResponse(checkRegisterResponse, _checksRegisterName),
                        _downloadFileService.DownloadFileFromResponse(printChecksResponse, _checksFileName),
                        Task.Run(async () =>
                        {
                            if (bulkPostChecksResponse?.Item1 == true)
                                await _downloadFileService.DownloadFileFromResponse(bulkPostChecksResponse.Value, _bulkPostChecksName);
                        })
                        );

                        await Grid.RebindAsync();
                    }
                    else _errorHandler.ShowErrorMessage("Check printing encountered an error. Please Reprint again.");
                },
                "Yes",
                "No"
                );
        }
    }
}
