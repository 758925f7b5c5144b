/*
 * Backs the grain inventory report form. InitializeAsync resets the form, loads crop-year lookups
 * and the user's linked accounts, and selects the account itself when exactly one is returned.
 * Setting AccountId raises PropertyChanged, which this view model handles itself: it tells the
 * EditContext the field changed, resets the form when the value is zero, and calls the stored
 * StateHasChanged callback so the component rerenders. The GenerateReport override requests a
 * grain sale position report for the chosen account and optional crop year in the given format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;
namespace LorvoVel.BlazorWasm.Features.CustomerPortal.GrainInventory
{
    public class CustomerPortalGrainInventorySelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly LookupService _lookupService;
        private readonly CustomerPortalViewModel _parent;
        private readonly AccountService _accountService;
        /// <summary>
        /// Zero means no account is chosen; AccountIsSelected and OnAccountUpdate both test for it.
        /// </summary>
        private int _accountId;

        public bool IsLoading { get; set; }

        public ObservableCollection<AccountOutDto> Accounts { get; } = new ObservableCollection<AccountOutDto>();

        public List<LorvoVel.Shared.Dtos.LookupDto> CropYears { get; } = new List<LorvoVel.Shared.Dtos.LookupDto>();

        public CustomerPortalGrainInventorySelectionCriteriaViewModel(
            CustomerPortalViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            IReportService reportService,
            UsersService usersService,
            OrgService orgService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor,
            LookupService lookupService,
            AccountService accountService) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService,
                errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            _lookupService = lookupService;
            _accountService = accountService;

            PropertyChanged += PropertyChangedHandler;
        }

        public int? CropYear { get; set; }

        public int AccountId
        {
            get => _accountId;
            set
            {
                // Besides skipping needless notifications, this guard ends a cycle: Reset sets
                // zero, the handler calls Reset again, and the second zero assignment returns here
                // instead of raising the event again.
                if (value == _accountId)
                    return;
                _accountId = value;
                OnPropertyChanged();
            }
        }

        public bool AccountIsSelected => AccountId != 0;

        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CustomerPortalGrainInventory;

        public override string Name => "Grain Inventory";

        private Action StateHasChanged { get; set; }

        public async Task InitializeAsync(Action stateHasChanged)
        {
            // Reset runs first so a fresh EditContext exists before auto-selecting an account
            // calls NotifyFieldChanged on it.
            Reset();
            // Must be assigned before LoadAccounts, which calls StateHasChanged without a null
            // check.
            StateHasChanged = stateHasChanged;

            IsLoading = true;
            LorvoVel.Shared.Dtos.LoadLookupsModel lookups = await _lookupService.GetLookupsAsync();
            CropYears.Clear();
            CropYears.AddRange(lookups.CropYears);
            await LoadAccounts();
            IsLoading = false;
        }

        private void Reset()
        {
            AccountId = 0;
            CropYear = null;
            EditContext = new EditContext(this);
        }

        private async Task LoadAccounts()
        {
            Accounts.Clear();
            Accounts.AddRange(await _accountService.GetUserAssociatedAccounts());

            // With several accounts, or none, AccountId stays zero and the user must pick one.
            if (Accounts.Count == 1)
            {
                AccountId = Accounts.First().Id;
                StateHasChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            // Only AccountId changes are handled; CropYear is an auto-property and never raises
            // this event.
            if (args.PropertyName is nameof(AccountId))
            {
                // Tells the EditContext that AccountId changed, so field validation can run again
                // and the UI can update.
                EditContext.NotifyFieldChanged(new FieldIdentifier(this, nameof(AccountId)));
                OnAccountUpdate();
            }
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // Only the account and crop year are set on the condition; the other slots are passed
            // as null, and CropYear is null when no year was picked.
            return await _reportService.GetGrainSalePositionReport(new GrainSalePositionReport(new GrainSalePositionCondition(null, AccountId, null, CropYear, null, null))
            {
                Options = new ReportsOptions(format)
            });
        }

        private void OnAccountUpdate()
        {
            // For example, clearing the account from 42 to 0 resets CropYear to null and replaces
            // the EditContext.
            if (AccountId == 0)
                Reset();
            // Null-conditional because this can fire before InitializeAsync has stored the
            // callback.
            StateHasChanged?.Invoke();
        }
    }
}
