/*
 * Collects the filters for the farm information report and hands them to the report service.
 * Changing DepartmentId clears the officer and account and reloads the officer list. Choosing an
 * officer clears the account, but clearing the officer keeps it. No date range is involved, so the
 * report can always run. InitializeAsync must run first to load base state and officers; Reset
 * then clears the account and rebuilds the EditContext.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Authorization;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FarmInformationReportSelectionCriteriaViewModel :
        AccountBasedReportSelectionCriteriaViewModelBase,
        IHaveOfficers
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        
        
        /// <summary>
        /// A plain auto-property: setting it raises no change notification.
        /// </summary>
        public bool IsLoading { get; set; }
        
        public ObservableCollection<UserOutDto> Officers { get; } = new();

        public FarmInformationReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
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
        /// The setter notifies only on an actual change, so reassigning the same department keeps
        /// the officer and account.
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

        /// <summary>
        /// True only for a positive account id; 0 means no account.
        /// </summary>
        public bool AccountSpecified => AccountId > 0;
        
        /// <summary>
        /// There is no cross-field rule, so these criteria never block the run.
        /// </summary>
        public override bool CanRun => true;

        /// <summary>
        /// If the parent has no selected type, the enum's default value is returned.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType!.GetValueOrDefault();
        
        public override string Name => "Farm Information";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            
            await base.InitializeAsync();  
            // The officer list reads _currentUser and DepartmentId, so it loads only after base
            // initialization.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);  

            IsLoading = false;
         
            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }
        
        /// <summary>
        /// The selected items are ignored; the method only re-raises the CanRun notification so
        /// bound controls refresh.
        /// </summary>
        public void OnSelectedItemsChangedAction(System.Collections.Generic.IEnumerable<CommitmentOutDto> selectedItems)
        {
            OnPropertyChanged("CanRun");
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // A missing department is sent as 0 rather than null, while the officer may stay null.
            var options = new FarmInformationCondition(DepartmentId!.GetValueOrDefault(), OfficerId, AccountId.ToNullable());
            var file = await _reportService.GetFarmInformationReport(new FarmInformationReport(options, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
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
            switch (args.PropertyName)
            {
                case "DepartmentId":
                    // Clearing OfficerId re-enters this handler through its OfficerId case, which
                    // finds it null and leaves the account to the next line.
                    OfficerId = null;
                    AccountId = 0;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case "OfficerId":
                    // Only picking an officer resets the account; setting the officer back to null
                    // keeps the chosen account.
                    if (OfficerId is not null)
                    {
                        AccountId = 0;
                    }

                    break;
            }
        }

        /// <summary>
        /// Resets the values in the criteria to a default state.
        /// </summary>
        private void Reset()
        {
            // The account is the only value with a default here. The EditContext is rebuilt
            // afterwards so that it tracks the cleared state.
            AccountId = 0;
            EditContext = new EditContext(this);
        }
    }
}
