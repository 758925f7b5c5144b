/*
 * Holds the account choice for an asset statement and builds the report request from it.
 * InitializeAsync stores the page's redraw callback, clears the form and loads the user's
 * accounts, choosing the only one when exactly one comes back. Setting AccountId raises
 * PropertyChanged, which this object handles itself by notifying the EditContext and redrawing. It
 * keeps no dates: the report's end date is read from the processing date service each time a
 * report is generated.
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
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using BlazorDownloadFile;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.AssetStatement;

public class CustomerPortalAssetStatementSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase,
    INotifyPropertyChanged
{
    private readonly IReportService _reportService;
    private readonly ViewModels.CustomerPortalViewModel _parent;
    private readonly AccountService _accountService;
    /// <summary>
    /// Zero stands for no selection; AccountIsSelected tests for it.
    /// </summary>
    private int _accountId;

    public bool IsLoading { get; set; }
    public ObservableCollection<AccountOutDto> Accounts { get; } = new();

    public CustomerPortalAssetStatementSelectionCriteriaViewModel(
        ViewModels.CustomerPortalViewModel parent,
        IErrorHandlerAccessor errorHandlerAccessor,
        IReportService reportService,
        UsersService usersService,
        OrgService orgService,
        IBlazorDownloadFileService blazorDownloadFileService,
        ProcessingDateService processingDateService,
        ILoaderAccessor loaderAccessor,
        AccountService accountService)
        : base(
            processingDateService,
            usersService,
            orgService,
            blazorDownloadFileService,
            errorHandlerAccessor,
            loaderAccessor)
    {
        _parent = parent;
        _reportService = reportService;
        _accountService = accountService;
        // Subscribing to its own event is what ties AccountId changes to OnAccountUpdate.
        PropertyChanged += PropertyChangedHandler;
    }

    public AccountOutDto AccountOutDto { get; private set; }

    public int AccountId
    {
        get => _accountId;
        set
        {
            // The equality check keeps Reset's assignment of 0 from raising the event when nothing
            // is selected.
            if (value == _accountId) return;
            _accountId = value;
            OnPropertyChanged();
        }
    }

    public bool AccountIsSelected => AccountId != 0;

    public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CustomerPortalAssetStatement;
    public override string Name => "Asset Statement";
    private Action StateHasChanged { get; set; }

    public async Task InitializeAsync(Action stateHasChanged)
    {
        // The callback is stored before LoadAccounts because that method calls it when it picks
        // the only account.
        StateHasChanged = stateHasChanged;

        Reset();
        IsLoading = true;
        await LoadAccounts();
        IsLoading = false;
    }

    private async Task LoadAccounts()
    {
        Accounts.Clear();
        Accounts.AddRange(await _accountService.GetUserAssociatedAccounts());

        // With exactly one account it is chosen for the user; with none or several the selection
        // stays at zero.
        if (Accounts.Count == 1)
        {
            AccountId = Accounts.First().Id;
            StateHasChanged();
        }
    }

    private void Reset()
    {
        AccountId = 0;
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

    private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
    {
        // Only AccountId is handled; changes to other properties are ignored.
        if (args.PropertyName == nameof(AccountId))
        {
            EditContext?.NotifyFieldChanged(new FieldIdentifier(this, nameof(AccountId)));
            // Raising the field change first lets validation for the account run before the page
            // is redrawn.
            OnAccountUpdate();
        }
    }

    protected override async Task<(bool, string, byte[])> GenerateReport(string format)
    {
        // The end date is the processing date's Previous value at midnight, fetched again on every
        // generation, so it follows the processing date at download time rather than when the
        // account was picked.
        return await _reportService.GetScheduleOfAssetsAndLiabilitiesReport(new ScheduleOfAssetsAndLiabilitiesReport
        {
            AccountId = AccountId,
            EndDate = (await _processingDateService.GetProcessingDateAsync()).Previous.ToDateTime(TimeOnly.MinValue),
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
        
        // Nothing is fetched for a chosen account; the redraw only lets the page show the new
        // selection.
        StateHasChanged();
    }
}
