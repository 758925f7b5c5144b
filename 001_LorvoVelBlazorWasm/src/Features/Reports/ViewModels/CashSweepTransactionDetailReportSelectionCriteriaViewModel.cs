/*
 * Holds the Cash Sweep Transaction Detail report selection (an optional department and a posting
 * date) and binds it to a form through an EditContext. InitializeAsync runs the base
 * initialization first and then resets the date and the form. GenerateReport builds the report
 * request from DepartmentId, PostingDate and the parent's processing date.
 * GetDownloadedFileNameAsync builds the download name from the same values, so the file matches
 * what was requested.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class CashSweepTransactionDetailReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase
        , INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;

        public CashSweepTransactionDetailReportSelectionCriteriaViewModel(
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
            // Departments starts as an empty list rather than null.
            Departments = new List<BankDto>();
            PropertyChanged += PropertyChangedHandler;
        }

        /// <summary>
        /// Notifies only on an actual change, so setting the current department again raises no
        /// event.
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
        /// Reports the type selected on the parent dashboard, or the enum's default value when the
        /// parent has no selection.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default;

        public override string Name => "Cash Sweep Transaction Detail";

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
            // DepartmentId may be null, in which case no department is passed in the condition.
            var reportCondition = new CashSweepTransactionDetailReportCondition(DepartmentId, PostingDate);
            return await _reportService.GetCashSweepTransactionDetailReport(new CashSweepTransactionDetailReport(reportCondition, CurrentProcessingDate, "MM/dd/yyyy")
            {
                Options = new ReportsOptions(format)
            });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Parts that are null or empty are dropped before joining with dots. Department 7
            // gives "Cash Sweep Transaction Detail.Dept-7.<MM-dd-yyyy>", and no department gives
            // "Cash Sweep Transaction Detail.<MM-dd-yyyy>".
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
            // The posting date defaults to today, with its kind set to Unspecified so it carries
            // no time-zone meaning.
            PostingDate = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            // Built after PostingDate is set, so the new form context starts from the reset date.
            EditContext = new EditContext(this);
        }
    }
}
