/*
 * Holds the Balance DDA report selection (an optional department and a posting date) and binds it
 * to a form through an EditContext. InitializeAsync runs the base initialization first and then
 * resets the date and the form. GenerateReport and GetDownloadedFileNameAsync both read the same
 * DepartmentId and PostingDate, so the request and the file name always describe the same
 * selection.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class BalanceDdaReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        private int? _departmentId;

        public BalanceDdaReportSelectionCriteriaViewModel(
            ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor) : base(processingDateService
            , usersService
            , orgService
            , blazorDownloadFileService
            , errorHandlerAccessor
            , loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// PropertyChanged is raised only when the value actually changes, so assigning the same
        /// department twice sends no notification.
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

        public DateTime PostingDate { get; set; }

        /// <summary>
        /// Follows the report type currently selected on the parent dashboard, and falls back to
        /// the enum's default value when none is selected.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default;

        public override string Name => "Balance DDA";

        public async Task InitializeAsync()
        {
            await base.InitializeAsync();
            Reset();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void Cancel() => _parent.Cancel();

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // A null DepartmentId is passed through unchanged, and the parent's processing date
            // and the requested output format are added to the user's choices.
            var reportCondition = new BalanceDdaReportCondition(DepartmentId, PostingDate);
            return await _reportService.GetBalanceDdaReport(new BalanceDdaReport(reportCondition, CurrentProcessingDate, "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Joins the non-empty parts with dots. With department 12 this gives "Balance
            // DDA.Dept-12.<MM-dd-yyyy>". With no department the middle part is null, gets filtered
            // out, and the name becomes "Balance DDA.<MM-dd-yyyy>".
            return string.Join('.', new[]
            {
                Name
                , DepartmentId.HasValue ? $"Dept-{DepartmentId}" : null!
                , PostingDate.ToString("MM-dd-yyyy")
            }.Where(s => !string.IsNullOrEmpty(s)));
        }

        private static void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
        }

        private void Reset()
        {
            // Today's date with its kind cleared to Unspecified, so it carries no local or UTC
            // meaning into the request.
            PostingDate = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            // The context is created after the date is set, so the form starts from the reset
            // values with no validation state left over from earlier input.
            EditContext = new EditContext(this);
        }
    }
}
