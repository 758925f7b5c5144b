/*
 * Holds the choices for the asset trial report, which runs by security or by account depending on
 * the type selected on the parent dashboard, and turns them into a report request. InitializeAsync
 * must run first: it runs base initialization, loads the security type lookups, then calls Reset,
 * which clears the picks and builds a fresh EditContext. The class listens to its own
 * PropertyChanged event, so setting a property can clear the choices that depend on it. The
 * protected overrides build the request payload and the download file name that the base class
 * works with.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using FluentValidation;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class AssetTrialReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private readonly LookupService _lookupService;
        private int? _departmentId;
        /// <summary>
        /// Non-nullable, so zero stands for "no account"; IsActiveFilter and the reset cascade both
        /// rely on that.
        /// </summary>
        private int _accountId;
        private int? _securityTypeId;

        public List<LookupDto> SecurityTypes { get; } = new List<LookupDto>();

        public AssetTrialReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel              parent,
            IErrorHandlerAccessor                    errorHandlerAccessor,
            OrgService                               orgService,
            UsersService                             usersService,
            IReportService                           reportService,
            IBlazorDownloadFileService               blazorDownloadFileService,
            LookupService                            lookupService,
            ProcessingDateService                    processingDateService,
            ILoaderAccessor                          loaderAccessor)
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            _lookupService = lookupService;

            // Subscribing to its own event drives the cascade: setting DepartmentId clears
            // AccountId, and that change in turn clears SecurityId.
            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // Returning early on an unchanged value stops the event, and so the cascade, from
                // firing when a value is set again to itself.
                if (_departmentId == value) return;

                _departmentId = value;
                OnPropertyChanged();
            }
        }

        public int AccountId
        {
            get => _accountId;
            set
            {
                if (_accountId == value) return;

                _accountId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// For example, AccountId 12 gives true, while AccountId 0 gives null and no filter value
        /// is sent.
        /// </summary>
        public bool? IsActiveFilter => AccountId > 0 ? true : null;

        /// <summary>
        /// This is a plain auto-property, so setting it raises no PropertyChanged and never reaches
        /// the handler.
        /// </summary>
        public int? SecurityId { get; set; }

        public int? SecurityTypeId
        {
            get => _securityTypeId;
            set
            {
                if (_securityTypeId == value) return;

                _securityTypeId = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Choosing a security type disables the security picker, and choosing a security disables
        /// the type picker, so only one of them is normally set.
        /// </summary>
        public bool SecurityEnabled => !SecurityTypeId.HasValue;

        public bool SecurityTypeEnabled => !SecurityId.HasValue;

        /// <summary>
        /// If the parent has no selection, GetValueOrDefault falls back to the enum's default
        /// member.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();
        public override string Name => this.Type == ReportSelectionCriteriaType.AssetTrialBySecurity ? "Asset Trial by Security" : "Asset Trial by Account";
        /// <summary>
        /// A null placeholder is returned for the by-account report, so its department dropdown
        /// shows no "(All)" entry.
        /// </summary>
        public string DefaultDepartmentDropdownText => this.Type == ReportSelectionCriteriaType.AssetTrialBySecurity ? "(All)" : null;

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();
            _parent.SetHeight("550px");

            var lookups = await _lookupService.GetLookupsAsync();

            // Clearing before AddRange keeps a repeated initialization from duplicating entries.
            SecurityTypes.Clear();
            SecurityTypes.AddRange(lookups.SecurityTypes);

            // Reset runs last, so the EditContext is built only after the lookups are loaded.
            this.Reset();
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
            // All current selections are sent as they are, nulls included, together with the
            // processing date from the base class. The requested format travels in Options, the
            // report type picks the by-security or by-account call, and its tuple is returned unchanged.
            var report = new AssetTrialReport(
                new AssetTrialReportCondition(this.DepartmentId)
                {
                    AccountId = this.AccountId, SecurityId = this.SecurityId, SecurityTypeId = this.SecurityTypeId, IsActive = this.IsActiveFilter
                },
                this.CurrentProcessingDate,
                "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            };
            var reportData = this.Type == ReportSelectionCriteriaType.AssetTrialBySecurity
                ? await _reportService.GetAssetTrialBySecurityReport(report)
                : await _reportService.GetAssetTrialByAccountReport(report);

            return reportData;
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Uses the local date, so a name looks like "<yyyyMMdd>_Asset Trial by Account".
            var dateOfReport = DateTime.Now.ToString("yyyyMMdd");
            var filename = $"{dateOfReport}_{this.Name}";

            return filename;
        }


        private void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    this.AccountId = default;
                    break;
                case nameof(AccountId):
                    this.SecurityId = default(int?);
                    break;
                case nameof(SecurityTypeId):
                    // Only a non-null type clears the security; clearing the type leaves
                    // SecurityId as it is.
                    if (SecurityTypeId != null) SecurityId = default;
                    break;
            }
        }

        private void Reset()
        {
            // Department is not reset here. Each setter raises an event only when its value
            // actually changes.
            this.AccountId = default;
            this.SecurityId = default;
            this.SecurityTypeId = default;
            // A new EditContext over this instance discards any earlier validation state.
            this.EditContext = new EditContext(this);
        }
    }
}
