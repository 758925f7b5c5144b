/*
 * Collects a department, an officer and a list of security and estimated-price rows for the
 * estimated accrued fees report. Setting DepartmentId or OfficerId to a new value raises
 * PropertyChanged, and this object handles that event itself. A department change clears the
 * officer, reloads the officer list and resets the rows, while an officer change only resets the
 * rows. The filled rows are joined into one string that gates CanRun and is sent in the report
 * condition. The download name is built from the report name and any chosen department and
 * officer.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using static System.String;
using static LorvoVel.Domain.Extensions.StringExtensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class EstimatedAccruedFeesSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        /// <summary>
        /// This is the number of blank security rows shown after every reset, and AddSecurityLine
        /// can append more.
        /// </summary>
        private const int SecurityInputDefaultCount = 3;

        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;

        public ObservableCollection<UserOutDto> Officers { get; } = new();
        public List<EstimatedSecurityItem> EstimatedSecurityItems { get; } = new();

        public EstimatedAccruedFeesSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService, 
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService, ILoaderAccessor loaderAccessor) 
            : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;

            // Because the view model subscribes to its own event, the setters start the dependent
            // resets in PropertyChangedHandler without the page having to call them.
            PropertyChanged += PropertyChangedHandler;
        }
        
        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // The equality check stops a re-set of the same department from clearing the
                // officer and the security rows.
                if (_departmentId != value)
                {
                    _departmentId = value;
                    OnPropertyChanged();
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
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Having rows is not enough: at least one row needs both a security id and a price before
        /// the joined string has any text and the report can run.
        /// </summary>
        public override bool CanRun => EstimatedSecurityItems.Any() && BuildSecuritiesString().IsNotEmpty();

        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Estimated Accrued Fees";

        public async Task InitializeAsync()
        {
            // IsLoading stays true through the base setup and the officer list load, and Reset
            // runs only after the flag is cleared.
            IsLoading = true;
            
            await base.InitializeAsync();
            await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);

            IsLoading = false;
            Reset();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void Cancel()
        {
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public void AddSecurityLine()
        {
            EstimatedSecurityItems.Add(new EstimatedSecurityItem());
        }

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            var securities = BuildSecuritiesString();

            // A missing department or officer is sent as 0 through GetValueOrDefault.
            var condition = new EstimatedAccruedFeesReportCondition(DepartmentId.GetValueOrDefault(), OfficerId.GetValueOrDefault(), securities!);
            var report = new EstimatedAccruedFeesReport(condition, CurrentProcessingDate, "MM/dd/yyyy", new ReportsOptions(format));

            return await _reportService.GetEstimatedAccruedFeesReport(report);
        }

        protected override Task<string?> GetDownloadedFileNameAsync()
        {
            // With department 4 and officer 12 the name becomes "Estimated Accrued
            // Fees.Dept-4.Ofc-12". Parts left null are filtered out before the dots are added.
            string?[] fileNameParts = 
            {
                Name,
                DepartmentId.HasValue ? $"Dept-{DepartmentId}" : null,
                OfficerId.HasValue ? $"Ofc-{OfficerId}" : null,
            };

            return Task.FromResult(fileNameParts
                .Where(s => s.IsNotEmpty())
                .Concatenate("."));
        }

        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DepartmentId):
                    // When an officer was set, clearing it re-enters this handler under OfficerId,
                    // so the rows are reset there as well as below.
                    OfficerId = null;
                    ResetSecurityInput();
                    await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
                    break;
                case nameof(OfficerId):
                    ResetSecurityInput();
                    break;
            }
        }

        private void Reset()
        {
            ResetSecurityInput();
            EditContext = new EditContext(this);
        }

        private void ResetSecurityInput()
        {
            EstimatedSecurityItems.Clear();
            // The list is rebuilt with SecurityInputDefaultCount new empty items, which also
            // discards any extra rows added by AddSecurityLine.
            EstimatedSecurityItems.AddRange(Enumerable.Range(0, SecurityInputDefaultCount)
                .Select(_ => new EstimatedSecurityItem()));
        }

        private string? BuildSecuritiesString()
        {
            // Rows missing either the security id or the price are skipped. Rows ABC at 101.5 and
            // XYZ at 99 give "ABC-101.5|XYZ-99".
            return EstimatedSecurityItems
                .Where(x => x.SecurityId.HasValue() && x.EstimatedPrice.HasValue)
                .Select(x => $"{x.SecurityId}-{x.EstimatedPrice}")
                .ToList()
                .Concatenate("|");
        }
    }
}
