/*
 * Holds the account and date choices for a cash statement and turns them into a report request.
 * InitializeAsync clears the form, loads the processing date through the base class, then loads
 * the user's accounts and picks the only one if exactly one comes back. Setting AccountId raises
 * PropertyChanged, and this object handles that event itself: it notifies the EditContext and, for
 * a nonzero id, fetches the account and fills StartDate, EndDate and AccountTaxYearEndDate. The
 * page's redraw callback must be passed to InitializeAsync before any account is chosen, because
 * these loaders call it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Domain;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using BlazorDownloadFile;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.CashStatement;

public class CustomerPortalCashStatementSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase,
    INotifyPropertyChanged
{
    private readonly AccountService _accountService;
    private readonly IReportService _reportService;
    private readonly ViewModels.CustomerPortalViewModel _parent;
    /// <summary>
    /// Zero means no account is chosen; AccountIsSelected and DatesIsEnabled both test for it.
    /// </summary>
    private int _accountId;

    public bool IsLoading { get; set; }
    public ObservableCollection<AccountOutDto> Accounts { get; } = new();

    public CustomerPortalCashStatementSelectionCriteriaViewModel(
        ViewModels.CustomerPortalViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        AccountService accountService,
        IReportService reportService,
        UsersService usersService,
        OrgService orgService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor)
        : base(
            processingDateService,
            usersService,
            orgService,
            blazorDownloadFileService,
            errorHandlerAccessor,
            loaderAccessor)
    {
        _parent = parent;
        _accountService = accountService;
        _reportService = reportService;
        // Subscribing to its own event is what ties AccountId changes to the date loading in
        // OnAccountUpdate.
        PropertyChanged += PropertyChangedHandler;
    }

    public AccountOutDto AccountOutDto { get; private set; }

    public int AccountId
    {
        get => _accountId;
        set
        {
            // The equality check stops a repeated assignment, such as Reset setting 0 when nothing
            // is selected, from running the account lookup again.
            if (value == _accountId) return;
            _accountId = value;
            OnPropertyChanged();
        }
    }

    public bool AccountIsSelected => AccountId != 0;

    public DateTime? StartDate { get; set; }
    public DateTime? EndDate { get; set; }

    public DateTime AccountTaxYearEndDate { get; set; }

    public bool DatesIsEnabled => AccountId != 0;

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CustomerPortalCashStatement;
    public override string Name => "Cash Statement";
    private Action StateHasChanged { get; set; }

    public async Task InitializeAsync(Action stateHasChanged)
    {
        // Clearing first makes a reopened form start blank; a nonzero id reset to 0 reaches
        // OnAccountUpdate, which only calls Reset again and never uses the not-yet-stored
        // callback.
        Reset();

        StateHasChanged = stateHasChanged;

        IsLoading = true;
        // This is awaited before the accounts load, so an account picked automatically below works
        // out its end date after this call has finished.
        await base.InitializeAsync(new InitializationOptions
        {
            InitializeProcessingDate = true
        });
        await LoadAccounts();
        IsLoading = false;
    }

    private async Task LoadAccounts()
    {
        Accounts.Clear();
        Accounts.AddRange(await _accountService.GetUserAssociatedAccounts());

        // With exactly one account there is nothing to choose; with none or several the user
        // picks.
        if (Accounts.Count == 1)
        {
            AccountId = Accounts.First().Id;
            StateHasChanged();
        }
    }

    private void Reset()
    {
        AccountId = 0;
        StartDate = null;
        EndDate = null;
        // A new EditContext replaces the one that tracked the previous selection's fields.
        EditContext = new EditContext(this);
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public void Cancel() => _parent.Cancel();

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        switch (args.PropertyName)
        {
            case nameof(AccountId):
                // Notifying the EditContext lets validation run for the account field even when
                // the value is set in code.
                EditContext?.NotifyFieldChanged(new FieldIdentifier(this, nameof(AccountId)));
                await OnAccountUpdate();
                break;
            case nameof(StartDate):
                OnStartDateUpdate();
                break;
        }
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // Uses the current AccountId and EndDate with the caller's format and passes back the
        // service's success flag, file name and bytes as they are.
        return await _reportService.GetCashStatementReport(new CashStatementReport
        {
            AccountId = AccountId,
            EndDate = EndDate,
            Options = new ReportsOptions(format)
        });
    }

    private async Task OnAccountUpdate()
    {
        if (AccountId == 0)
        {
            Reset();
            return;
        }

        // The full account supplies the tax year end month and open date, and is kept for
        // OnStartDateUpdate.
        int accountId = AccountId;
        AccountOutDto accountOutDto = await _accountService.GetAsync(accountId);
        if (accountId != AccountId) return;
        AccountOutDto = accountOutDto;

        // OpenDate must have a value here; the tax year bounds come from the end month, the open
        // date and the local clock.
        AccountTaxYearStart accountTaxYearStart = new((byte?)AccountOutDto.TaxYearEndMonth,
            AccountOutDto.OpenDate!.Value, DateTime.Now);
        StartDate = accountTaxYearStart.StartDate;
        // The end date is the day before the processing date whatever the tax year says, so a
        // processing date of the 15th gives the 14th.
        EndDate = CurrentProcessingDate.AddDays(-1);
        AccountTaxYearEndDate = accountTaxYearStart.EndDate;
        StateHasChanged();
    }

    private async Task OnStartDateUpdate()
    {
        if (AccountId != 0)
        {
            AccountTaxYearStart accountTaxYearStart = new((byte?)AccountOutDto.TaxYearEndMonth,
                AccountOutDto.OpenDate!.Value, DateTime.Now);
            // EndDate starts at the tax year end and is pulled back only when that is later than
            // the day before the processing date; a tax year ending on the 31st with a processing
            // date of the 10th of that month gives the 9th.
            DateTime previous = ProcessingDateDto.Current.ToDateTime();
            previous = previous.AddDays(-1);
            EndDate = accountTaxYearStart.EndDate;
            if (EndDate > previous)
            {
                EndDate = previous;
            }

            StateHasChanged();
        }
    }
}
