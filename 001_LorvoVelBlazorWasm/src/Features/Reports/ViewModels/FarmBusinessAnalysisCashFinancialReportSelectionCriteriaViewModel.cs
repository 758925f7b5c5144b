/*
 * Collects the filters for the farm business analysis cash financial report and turns them into a
 * report request. DepartmentId and OfficerId raise change notifications, and
 * PropertyChangedHandler also reacts to AccountId ones, producing a cascade. A department change
 * clears the officer and account and reloads the officer list, an officer change clears the
 * account, and an account change clears the farm and recomputes StartDate. InitializeAsync must
 * run first: it loads base state and officers, then ResetAsync seeds the date range and a fresh
 * EditContext. GenerateReport packages the current filters with the processing date and the
 * requested format for the report service.
 */
using System.Collections.ObjectModel;
using LorvoVel.BlazorWasm.Shared;
using System.ComponentModel;
using System;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;
using System.Collections.Generic;
using LorvoVel.Domain;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Dtos.AccountDtos;
using Microsoft.AspNetCore.Authorization;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FarmBusinessAnalysisCashFinancialReportSelectionCriteriaViewModel :
        AccountBasedReportSelectionCriteriaViewModelBase,
        IHaveOfficers
    {
        private readonly IReportService _reportService;
        /// <summary>
        /// Owning dashboard; it supplies the selected criteria type and receives Cancel.
        /// </summary>
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        
        public ObservableCollection<UserOutDto> Officers { get; } = new();

        public FarmBusinessAnalysisCashFinancialReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService,
            IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, 
            ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor, AccountService accountService)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// The setter notifies only on an actual change, so reassigning the same department does
        /// not wipe the officer and account through the handler.
        /// </summary>
        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged("DepartmentId");
                }
            }
        }


        /// <summary>
        /// Change-only notification, as for DepartmentId; each real change clears the account in
        /// the handler.
        /// </summary>
        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId != value)
                {
                    _officerId = value;
                    OnPropertyChanged("OfficerId");
                }
            }
        }

        // Farms For A Related Account
        public int? FarmId { get; set; }

        /// <summary>
        /// A farm can be chosen only once an account is selected, since 0 means no account.
        /// </summary>
        public bool FarmsEnabled => AccountId != 0;

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Equal start and end dates are accepted; an end date before the start blocks the run.
        /// </summary>
        public override bool CanRun => EndDate >= StartDate;

        /// <summary>
        /// If the parent has no selected type, the enum's default value is returned instead of
        /// throwing.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType!.GetValueOrDefault();
        
        public override string Name => "Farm Business Analysis - Cash Financial Review";

        /// <summary>
        /// Base initialization runs before the officer load and the reset, which read _currentUser
        /// and CurrentProcessingDate.
        /// </summary>
        public async Task InitializeAsync()
        {
            IsLoading = true;

            await base.InitializeAsync();
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

            IsLoading = false;

            // The reset runs after loading ends, so its account lookup for the start date happens
            // outside the loading state.
            await ResetAsync();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // An unselected officer or farm is passed as null.
            var options = new FarmBusinessAnalysisCashFinancialReportCondition(DepartmentId, OfficerId, AccountId.ToNullable(), FarmId, StartDate, EndDate);
            var file = await _reportService.GetFarmBusinessAnalysisCashFinancialReport(new FarmBusinessAnalysisCashFinancialReport(options, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
            return file;
        }


        /// <summary>
        /// Handles filtering aspects of the UI.  Since the selection criteria is modified in the main report page, this
        /// class handles reapply of the needed filterings to the page.
        /// </summary>
        /// <param name="sender">The object causing the event.</param>
        /// <param name="args">The event arguments.</param>
        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            // Assignments here can re-enter this handler: setting a non-null OfficerId to null
            // raises its own OfficerId case.
            switch (args.PropertyName)
            {
                case "DepartmentId":
                    OfficerId = null;
                    AccountId = 0;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case "OfficerId":
                    AccountId = 0;
                    break;
                // Clearing the farm keeps a farm from the previous account out of the criteria.
                case "AccountId":
                    FarmId = null;
                    await UpdateStartDateAsync();
                    break;
            }
        }

        /// <summary>
        /// Resets the values in the criteria to a default state.
        /// </summary>
        /// <returns>An awaitable Task.</returns>
        private async Task ResetAsync()
        { 
            await UpdateStartDateAsync();
            // The end date defaults to the processing date, so the initial range runs from the
            // start date up to it.
            EndDate = CurrentProcessingDate;
            // A new EditContext over this object is built after the dates are set, so it starts
            // without the previous context's validation state.
            EditContext = new EditContext(this);
        }

        /// <summary>
        /// Updates the StartDate property to the year for the specific account if an account is selected.
        /// Otherwise sets it to the processing date's year.
        /// </summary>
        private async Task UpdateStartDateAsync()
        {
            // The default start is January 1 of the processing date's year; it stays when no
            // account is selected or the lookup returns null.
            StartDate = new DateTime(CurrentProcessingDate.Year, 1, 1); 
            // The account is captured before the await so a late response can be compared with the
            // current selection.
            var accountId = AccountId;
            if (accountId == 0) return;

            var accountDto = await _accountService.GetAsync(accountId);
            // A stale result is dropped: if account 5 is picked and then account 7 before 5's data
            // returns, 5's fiscal start is ignored.
            if (accountDto is null || accountId != AccountId) return;
            var fiscalYear = GetAccountFiscalYearStart(accountDto);
            StartDate = fiscalYear.StartDate;
            // Only the fiscal-year start is announced here; the default assigned above raises no
            // notification.
            OnPropertyChanged("StartDate");
        }
    }
}
