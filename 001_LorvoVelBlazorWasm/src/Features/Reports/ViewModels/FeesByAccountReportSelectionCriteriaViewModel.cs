/*
 * Holds the criteria for the fees-by-account report and turns them into a report request and a
 * download name. The property setters raise PropertyChanged only when the value actually changes.
 * The constructor subscribes the class to its own event, so a department change clears the chosen
 * officer and reloads Officers. InitializeAsync runs the base setup, then loads officers for the
 * current DepartmentId, then calls Reset to set default dates and build the EditContext. The base
 * class calls GenerateReport with the chosen format and GetDownloadedFileNameAsync to name the
 * file.
 */
using LorvoVel.Shared.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Blazored.FluentValidation;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using Microsoft.AspNetCore.Components.Forms;
using IErrorHandlerAccessor = LorvoVel.BlazorWasm.Shared.IErrorHandlerAccessor;
using ILoaderAccessor = LorvoVel.BlazorWasm.Shared.ILoaderAccessor;
using OfficerListHelper = LorvoVel.BlazorWasm.Shared.OfficerListHelper;
using LorvoVel.Domain.Extensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class FeesByAccountReportSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, IHaveOfficers, INotifyPropertyChanged
    {
        private readonly IReportService _reportService;
        /// <summary>
        /// Supplies the selected criteria Type and receives Cancel calls.
        /// </summary>
        private readonly IReportingDashboardViewModel _parent;
        private int? _departmentId;
        private int? _officerId;

        /// <summary>
        /// Filled by OfficerListHelper through the IHaveOfficers interface, and reloaded on every
        /// department change.
        /// </summary>
        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public FeesByAccountReportSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
            IErrorHandlerAccessor errorHandlerAccessor,
            OrgService orgService,
            UsersService usersService,
            IReportService reportService,
            IBlazorDownloadFileService blazorDownloadFileService,
            ProcessingDateService processingDateService,
            ILoaderAccessor loaderAccessor
            ) : base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            // The class listens to its own event, so only DepartmentId changes made through the
            // setter start the officer reload.
            PropertyChanged += PropertyChangedHandler!;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // Choosing the same department again raises no event, so the chosen officer and
                // the loaded list stay as they are.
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

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// The comparison is strict, so a range whose start equals its end cannot be run.
        /// </summary>
        public override bool CanRun => EndDate > StartDate;
        /// <summary>
        /// Falls back to the enum default when the parent has no selection.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType ?? default(ReportSelectionCriteriaType);
        public override string Name => "Fees by Account";

        public async Task InitializeAsync()
        {
            IsLoading = true;
            await base.InitializeAsync(null);
            // Officers load for whatever DepartmentId holds at this point, and Reset runs only
            // afterwards.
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

        protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
        {
            var condition = new FeesByAccountCondition(DepartmentId, OfficerId, StartDate, EndDate);
            // The processing date and the "MM/dd/yyyy" pattern go into the request together, and
            // each call wraps the requested format in new ReportsOptions.
            return await _reportService.GetFeesByAccountReport(new FeesByAccountReport(condition, CurrentProcessingDate, "MM/dd/yyyy") { Options = new ReportsOptions(format) });
        }

        protected override async Task<string> GetDownloadedFileNameAsync()
        {
            // Parts are joined with "."; for DepartmentId 4 and OfficerId 7 the name ends with
            // Dept-4 and Ofc-7.
            return PartsOfDownloadedFileName().Concatenate(".", true)!;
        }

        private IEnumerable<string> PartsOfDownloadedFileName()
        {
            yield return Name;
            yield return StartDate.ToShortDateString();
            yield return EndDate.ToShortDateString();
            yield return DepartmentId.ReturnN(id => $"Dept-{id}")!;
            yield return OfficerId.ReturnN(id => $"Ofc-{id}")!;
        }

        private async void PropertyChangedHandler(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(DepartmentId))
            {
                // Clears an officer that may not belong to the new department; this raises an
                // OfficerId event, which the check above ignores.
                OfficerId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            }
        }

        private void Reset()
        {
            // Start defaults to the first day of the current month on the local clock, and end to
            // the processing date, so CanRun is false when the processing date is not after that
            // day.
            var today = DateTime.Today;
            StartDate = new DateTime(today.Year, today.Month, 1);
            EndDate = CurrentProcessingDate;
            // A new EditContext over this instance makes the form track the reset values.
            EditContext = new EditContext(this);
        }
    }
}
