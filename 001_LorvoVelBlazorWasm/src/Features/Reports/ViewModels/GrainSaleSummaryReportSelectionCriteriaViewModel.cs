/*
 * Holds the user's choices for the grain sale summary report and turns them into a report request
 * and a download file name. The department, officer and report type setters raise PropertyChanged
 * only when the value really changes. The view model listens to its own event: a new department or
 * report type clears the chosen officer and, for every type except StatusDetail, rebuilds Officers
 * through OfficerListHelper. GenerateReport copies the current criteria into a
 * GrainSaleSummaryReportCondition and asks the report service for the file. The download name is
 * made of the non-empty criteria tokens joined by dots.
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
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public partial class GrainSaleSummaryReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        private int? _departmentId;
        private int? _officerId;
        private GrainSaleSummaryReportType _reportType;

        /// <summary>
        /// Filled by OfficerListHelper through the IHaveOfficers contract. It is cleared and
        /// refilled in place, so the instance never changes.
        /// </summary>
        public ObservableCollection<UserOutDto> Officers { get; } = new();

        public GrainSaleSummaryReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService, 
            IReportService reportService, 
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;

            // Subscribing to its own event lets the setters stay simple, while the dependent
            // resets live in PropertyChangedHandler.
            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // Nullable comparison treats null == null as equal, so assigning the same
                // department twice raises no event and triggers no officer reload.
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged();
                }
            }
        }

        public int? SecurityId { get; set; } // there is no reason to control it, default value suits perfectly

        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId != value)
                {
                    _officerId = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Display names, not enum member names, so the UI list matches what SelectedReportType
        /// reads and writes.
        /// </summary>
        public ICollection<string> ReportTypes => EnumHelpers<GrainSaleSummaryReportType>.GetDisplayNames().Cast<string>().ToArray();

        public string SelectedReportType
        {
            get => EnumHelpers<GrainSaleSummaryReportType>.GetDisplayName(ReportType);
            // Writes through ReportType rather than the field, so choosing a type in the UI still
            // raises the change that resets officer data.
            set => ReportType = EnumHelpers<GrainSaleSummaryReportType>.ParseByDisplayName(value);
        }

        public GrainSaleSummaryReportType ReportType
        {
            get => _reportType;
            set
            {
                if (value == _reportType ) 
                    return;
                
                _reportType = value;
                OnPropertyChanged();
            } 
        }

        public decimal? PercentageToSell { get; set; }

        /// <summary>
        /// Falls back to the enum's default value when the parent dashboard has no criteria type
        /// selected.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        #region Helpers for Controlling fields activity

        public bool IsReportTypeOfficerOrLocation
        {
            get
            {
                // True only for ByOfficer and ByLocation; every other report type gives false.
                var result = ReportType switch
                {
                    GrainSaleSummaryReportType.ByOfficer or GrainSaleSummaryReportType.ByLocation => true,
                    _ => false
                };
                return result;
            }
        }
        #endregion

        public override string Name => "Grain Sale Summary";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync(null);
            // Fills the officer list for the starting report type once the base has loaded its
            // data.
            await ResetDataOnReportTypeSwitch();
            IsLoading = false;
            // Runs last, so the new EditContext wraps this instance with SecurityId already
            // cleared.
            Reset();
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

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            var condition = new GrainSaleSummaryReportCondition
            {
                DepartmentId = DepartmentId,
                SecurityId = SecurityId,
                OfficerId = OfficerId,
                PercentageToSell = PercentageToSell,
                Type = ReportType
            };
            // The processing date is sent with a fixed month/day/year pattern; the requested
            // format travels inside ReportsOptions.
            return await _reportService.GetGrainSaleSummaryReport(
                new GrainSaleSummaryReport(condition, CurrentProcessingDate, "MM/dd/yyyy", new ReportsOptions(format)));
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Null tokens are dropped before joining. For example, ByOfficer with department 3 and
            // officer 7, and no security or percentage, gives "Grain Sale
            // Summary.ByOfficer.Dept-3.Ofc-7".
            return string.Join('.', GetFileNameTokens().Where(s => !string.IsNullOrEmpty(s)));
        }

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    // A department change invalidates both the officer list and the security
                    // choice. SecurityId is cleared first, then the officer reset runs.
                    LoadSecurities();
                    await ResetDataOnReportTypeSwitch();
                    break;
                case nameof(ReportType):
                    await ResetDataOnReportTypeSwitch();
                    break;
            }
        }
        
        private void Reset()
        {
            SecurityId = null;
            EditContext = new EditContext(this);
        }

        private Task LoadSecurities()
        {
            SecurityId = null;
            return Task.CompletedTask;
        }

        private async Task ResetDataOnReportTypeSwitch()
        {
            // StatusDetail uses neither an officer nor a percentage, so both are cleared and no
            // officer list is fetched.
            switch (ReportType)
            {
                case GrainSaleSummaryReportType.StatusDetail:
                    OfficerId = null;
                    PercentageToSell = null;
                    break;
                
                default:
                    OfficerId = null;
                    // Reloads officers for the current DepartmentId. Setting OfficerId to null
                    // first means a previous officer can't outlive a department or type change.
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId, _usersService);
                    break;
            }
        }

        IEnumerable<string> GetFileNameTokens()
        {
            yield return Name;
            // String interpolation of the enum gives its member name, for example ByOfficer, not
            // its display name.
            yield return $"{ReportType}";
            yield return DepartmentId.HasValue ? $"Dept-{DepartmentId}" : null;
            yield return SecurityId.HasValue ? $"Sec-{SecurityId}" : null;
            yield return OfficerId.HasValue ? $"Ofc-{OfficerId}" : null;
            // The decimal is written with the current culture's formatting, so the separator in
            // the file name follows that culture.
            yield return PercentageToSell.HasValue ? $"Perc-{PercentageToSell}" : null;
        }
    }
}
