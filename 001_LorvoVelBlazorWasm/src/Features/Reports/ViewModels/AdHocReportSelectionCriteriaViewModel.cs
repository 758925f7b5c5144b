/*
 * Collects the selection criteria for the Ad Hoc Statements report, which can include several
 * statement types, and requests them from the report service. InitializeAsync loads the base data,
 * the officers and the processing date, then Reset sets defaults and builds a new EditContext. A
 * PropertyChanged handler clears dependent choices as department, officer and account change. A
 * version counter makes sure only the newest recipient lookup fills ExternalRecipients.
 * GenerateReport casts the chosen type ids to AdHocReportTypes and sends one request with the
 * recipients and the chosen format.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;

using Blazored.FluentValidation;

using BlazorDownloadFile;

using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class AdHocReportSelectionCriteriaViewModel : AccountBasedReportSelectionCriteriaViewModelBase, IHaveOfficers
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;
        /// <summary>
        /// InitializeAsync fills this from the current processing date, and Reset uses it as the
        /// default EndDate.
        /// </summary>
        public DateTime MaxEndDate;

        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public List<int> SelectedReportTypes { get; set; } = new List<int>();

        public ObservableCollection<AutocompleteItemDto> ExternalRecipients { get; private set; } = new ObservableCollection<AutocompleteItemDto>();

        public List<int> SelectedRecipients { get; set; } = new List<int>();

        public AdHocReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent, 
            IErrorHandlerAccessor errorHandlerAccessor, OrgService orgService, UsersService usersService,
            IReportService reportService, IBlazorDownloadFileService blazorDownloadFileService, ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor, AccountService accountService)
            : base(processingDateService, usersService ,orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor, accountService)
        {
            _parent = parent;
            _reportService = reportService;

            PropertyChanged += PropertyChangedHandler;

            // GenerateReport casts these ids to AdHocReportTypes, so each id here has to match a
            // member of that enum. The list has no id 6.
            ReportTypes = new List<LookupDto>
            {
                new LookupDto(1, "Cash Statement"),
                new LookupDto(2, "Farm Transaction Details"),
                new LookupDto(3, "Grain Sale Position Report"),
                new LookupDto(4, "Schedule of Assets and Liabilities"),
                new LookupDto(5, "Tax Worksheet"),
                new LookupDto(7, "Farm Business Analysis")
            };
        }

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

        public int? FarmId { get; set; }

        public bool FarmsEnabled => AccountId.HasValue();

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public IEnumerable<LookupDto>? ReportTypes { get; }

        public bool ExternalRecipientsIsEnabled => AccountId != 0;

        /// <summary>
        /// The report needs a department, both dates in order and at least one ticked report type.
        /// Officer, account, farm and recipients are optional. For example, a department with valid
        /// dates but no report type ticked keeps the report disabled.
        /// </summary>
        public override bool CanRun => DepartmentId != null && StartDate != null && EndDate != null && EndDate >= StartDate && SelectedReportTypes?.Any() == true;

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Ad Hoc Statements";

        public async Task InitializeAsync()
        {
            IsLoading = true;

            await base.InitializeAsync();

            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

            ProcessingDateDto processingDate = await _processingDateService.GetProcessingDateAsync();
            // The current processing date becomes the upper bound and the default end date.
            MaxEndDate = processingDate.Current.ToDateTime(default);

            IsLoading = false;
            // Reset is synchronous here, so the defaults are in place before InitializeAsync
            // returns.
            Reset();
        }

        public void Cancel()
        {
            _parent.Cancel();
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            List<AdHocReportTypes> reportTypes = SelectedReportTypes.Select(x => (AdHocReportTypes)x).ToList();
            // A missing department or officer is sent as 0, and a null recipient list is sent as
            // an empty one.
            var condition = new AdHocReportCondition(DepartmentId.GetValueOrDefault(), OfficerId.GetValueOrDefault(), AccountId.ToNullable(), FarmId, StartDate, EndDate, reportTypes, SelectedRecipients?.ToList() ?? new List<int>());
            return await _reportService.GetAdHocReports(new AdHocReport(condition, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
        }

        protected override async Task<string> GetFileNameAsync()
        {
            // With no account selected the download name gets a .zip suffix. Otherwise the adapted
            // name is used as it is.
            return AdoptFileName(await GetDownloadedFileNameAsync()) + (AccountId > 0 ? string.Empty : ".zip");
        }

        /// <summary>
        /// The chain runs top-down: a department change clears the officer, account, farm and
        /// recipients and then reloads the officers. An officer change clears the account, farm and
        /// recipients. An account change clears the farm and fetches the recipients again.
        /// </summary>
        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    OfficerId = null;
                    AccountId = 0;
                    FarmId = null;
                    ResetRecipientsLists();
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(OfficerId):
                    AccountId = 0;
                    FarmId = null;
                    ResetRecipientsLists();
                    break;
                case nameof(AccountId):
                    FarmId = null;
                    await UpdateRecipientsList();
                    break;
            }
        }

        private void Reset()
        {
            AccountId = 0;
            FarmId = null;
            SelectedReportTypes = new List<int>();
            ResetRecipientsLists();
            StartDate = new DateTime(DateTime.Today.Year, 1, 1);
            EndDate = MaxEndDate;

            EditContext = new Microsoft.AspNetCore.Components.Forms.EditContext(this);
        }

        /// <summary>
        /// Counts how many times the recipient lists have been reset. UpdateRecipientsList compares
        /// it after its await to see whether a newer reset happened in the meantime.
        /// </summary>
        private int _recipientsRequestVersion;

        private void ResetRecipientsLists()
        {
            // Raising the version makes the result of any recipient lookup still in progress out
            // of date.
            _recipientsRequestVersion++;
            SelectedRecipients?.Clear();
            ExternalRecipients.Clear();
        }

        private async Task UpdateRecipientsList()
        {
            ResetRecipientsLists();
            // The version is captured after this call's own reset, so that increment does not look
            // like a newer request.
            int version = _recipientsRequestVersion;
            if (AccountId == 0)
            {
                return;
            }

            List<AutocompleteItemDto> ownerInterestedParties = await _accountService.GetAccountOwnersInterestedParties(AccountId);
            // For example, account A starts a lookup at version 5. The user then picks account B,
            // which raises the version to 6. When A's parties arrive, 5 no longer equals 6, so
            // they are dropped.
            if (version != _recipientsRequestVersion)
            {
                return;
            }

            // The parties are added to the existing collection, so anything bound to
            // ExternalRecipients keeps the same instance.
            ExternalRecipients!.AddRange(ownerInterestedParties);
        }
    }
}
