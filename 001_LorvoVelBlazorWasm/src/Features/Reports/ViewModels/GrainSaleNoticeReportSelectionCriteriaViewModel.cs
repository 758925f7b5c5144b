/*
 * Drives the grain sale notice screen, where the user narrows department, officer, account and
 * farm, picks commitments in a grid and chooses delivery targets. Setters that raise
 * PropertyChanged feed PropertyChangedHandler, which clears the choices further down the chain
 * and, on a farm change, clears and rebinds the commitments grid so ReadCommitmentItems loads that
 * farm's commitments. InitializeAsync must run first: it loads departments through the base, then
 * officers and grain securities, and ends with Reset. The notice itself is produced in RunReport
 * through the helper; GenerateReport yields no file.
 */
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using LorvoVel.Shared.Dtos.CommitmentDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class GrainSaleNoticeReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private int? _departmentId;
        private int? _officerId;
        private int? _farmId;

        private readonly IReportingDashboardViewModel _parent;
        private readonly GrainSaleNoticeHelper _grainSaleNoticeHelper;
        private readonly CommitmentService _commitmentService;
        private readonly SecurityService _securityService;

        public ObservableCollection<UserOutDto> Officers { get; private set; } = new();
        public IEnumerable<SecurityOutDto> Securities { get; set; } = new List<SecurityOutDto>();

        public GrainSaleNoticeReportSelectionCriteriaViewModel(IBlazorDownloadFileService blazorDownloadFileService, IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService, ReportingDashboardViewModel parent, GrainSaleNoticeHelper grainSaleNoticeHelper, CommitmentService commitmentService, SecurityService securityService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor, AccountService accountService) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _grainSaleNoticeHelper = grainSaleNoticeHelper;
            _commitmentService = commitmentService;
            _securityService = securityService;
            // Subscribing here makes every raised change in this object, including the assignments
            // made by Reset, go through the cascade in PropertyChangedHandler.
            PropertyChanged += new(PropertyChangedHandler);
        }

        /// <summary>
        /// Set from the view; it can be null, which is why CanRunReport and UpdateSalesCommitments
        /// check it before use.
        /// </summary>
        public NorroLin<CommitmentOutDto> CommitmentsListGrid { get; set; }

        /// <summary>
        /// The change is raised only when the value differs, so choosing the same department again
        /// does not wipe the officer and account.
        /// </summary>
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

        public bool SendDeliveryToOwner { get; set; }
        public bool SendDeliveryToPrimaryTenant { get; set; }
        public IList<CommitmentOutDto> CommitmentItems { get; private set; }
        public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.GrainSaleNotice;
        public override string Name => "Grain Sale Notice";
        /// <summary>
        /// True only with at least one selected row and at least one delivery target; for example,
        /// two rows selected with both flags false gives false. Only OnSelectedItemsChangedAction
        /// raises a change for it.
        /// </summary>
        public bool CanRunReport => CommitmentsListGrid?.SelectedItems.Any() == true &&
                                    (SendDeliveryToOwner || SendDeliveryToPrimaryTenant);

        /// <summary>
        /// Read callback for the grid: with no farm it returns an empty list, otherwise that farm's
        /// commitments newest first by CreatedDate; Data and Total come from the full list, so the
        /// request's paging is not applied here.
        /// </summary>
        public async Task ReadCommitmentItems(GridReadEventArgs args)
        {
            var items = FarmId.HasValue ? await _commitmentService.GetCommitments(FarmId.Value) : new List<CommitmentOutDto>();
            CommitmentItems = items
                .OrderByDescending(i => i.CreatedDate)
                .ToList();

            args.Data = CommitmentItems;
            args.Total = CommitmentItems.Count;
        }

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync(new InitializationOptions
            {
                InitializeProcessingDate = false,
                InitializeDepartments = true,
            });

            // Loads officers for whatever DepartmentId holds after base initialization; Reset
            // below may change the department and load them again.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

            // Restricts the security search to securities whose Type.Name equals "Grain".
            var filters = new List<QueryFilter>
            {
                new("Type.Name", "eq", "Grain"),
            };

            var request = new SearchRequest(0, 0, null, filters);
            var securityList = await _securityService.SearchAsync(request);
            // If the search returns null, Securities keeps its earlier value, initially an empty
            // list.
            IsLoading = false;
            if (securityList != null)
            {
                Securities = securityList.Items;
            }

            // Reset sets the user's own department last; if that differs from the current one, the
            // handler clears officer and account and reloads the officers.
            Reset();
        }

        /// <summary>
        /// The cases form a chain: a department change sets OfficerId to 0, which, if it was not
        /// already 0, runs the officer case and zeroes AccountId; both paths reach the account
        /// case, which clears FarmId, and that rebinds the grid.
        /// </summary>
        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                {
                    OfficerId = 0;
                    AccountId = 0;
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                }

                case nameof(OfficerId):
                {
                    AccountId = 0;
                    break;
                }

                case nameof(AccountId):
                {
                    FarmId = null;
                    break;
                }

                case nameof(FarmId):
                {
                    // The task is discarded, so the handler returns without waiting for the grid
                    // rebind.
                    _ = UpdateSalesCommitments();
                    break;
                }
            }
        }

        /// <summary>
        /// The argument is ignored; only CanRunReport is re-raised so the view can refresh its run
        /// control.
        /// </summary>
        public void OnSelectedItemsChangedAction(IEnumerable<CommitmentOutDto> _)
        {
            OnPropertyChanged(nameof(CanRunReport));
        }

        /// <summary>
        /// Zero is the "no account" value that the resets assign.
        /// </summary>
        public bool AccountSpecified => AccountId > 0;

        public override async Task RunReport()
        {
            var commitmentIds = CommitmentsListGrid.SelectedItems.Select(x => x.Id).ToArray();
            // Uses the farm field directly and passes 0 when no officer is set.
            await _grainSaleNoticeHelper.GenerateSaleNotices(commitmentIds, AccountId, _farmId.Value, SendDeliveryToOwner,
                SendDeliveryToPrimaryTenant, OfficerId ?? 0);

            // Clears the selection once the notices are generated.
            CommitmentsListGrid.SelectedItems = new List<CommitmentOutDto>();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // For any format this reports failure with no file name or data; this report's work
            // happens in RunReport.
            return Task.FromResult<(bool success, string fileName, byte[] data)>((false, null, null));
        }

        private async Task UpdateSalesCommitments()
        {
            if (CommitmentsListGrid != null)
            {
                // Clearing the selection before rebinding keeps rows from the previous farm from
                // staying selected.
                CommitmentsListGrid.SelectedItems = new List<CommitmentOutDto>();
                await CommitmentsListGrid.RebindAsync();
            }
        }

        private void Reset()
        {
            DepartmentId = _currentUser.Department.Id;
            AccountId = 0;
            FarmId = null;
            SendDeliveryToOwner = false;
            SendDeliveryToPrimaryTenant = false;
            // A new EditContext over this object restarts validation state for the fresh criteria.
            EditContext = new EditContext(this);
        }
    }
}
