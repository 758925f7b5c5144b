/*
 * Drives the criteria form for the interest/dividends posted report and its DISC IRS variant, then
 * builds the report request and the download file name from the chosen values. InitializeAsync
 * runs the base setup, loads officers for the current department and then calls Reset for the
 * default dates and a fresh EditContext. The model listens to its own PropertyChanged event, so a
 * department change clears the officer and reloads the officer list. GenerateReport and
 * GetDownloadedFileNameAsync both read the same department, officer and IsDiscReport values.
 */
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Services.Report;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using BlazorDownloadFile;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.Blazor.Components;
using static LorvoVel.Domain.Extensions.TypeExtensions;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class InterestDividendsPostedSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase,
        INotifyPropertyChanged, IHaveOfficers
    {
        private int? _departmentId;
        private int? _officerId;
        private readonly IReportService _reportService;
        private readonly IReportingDashboardViewModel _parent;

        public InterestDividendsPostedSelectionCriteriaViewModel(ReportingDashboardViewModel parent,
                                                                  IErrorHandlerAccessor errorHandlerAccessor,
                                                                  OrgService orgService,
                                                                  UsersService usersService,
                                                                  IReportService reportService,
                                                                  IBlazorDownloadFileService blazorDownloadFileService,
                                                                  ProcessingDateService processingDateService,
                                                                  ILoaderAccessor loaderAccessor) :
            base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
        {
            _parent = parent;
            _reportService = reportService;
            // Subscribing to its own event keeps the department-to-officer dependency inside the
            // model, so any setter of DepartmentId triggers the reset, not only the form.
            PropertyChanged += PropertyChangedHandler;
        }

        public override int? DepartmentId
        {
            get => _departmentId;
            set
            {
                // Returning early on an equal value means choosing the same department again
                // raises no event, so the chosen officer is kept.
                if (_departmentId == value) return;
                _departmentId = value;
                OnPropertyChanged();
            }
        }

        public int? OfficerId
        {
            get => _officerId;
            set
            {
                if (_officerId == value) return;
                _officerId = value;
                OnPropertyChanged();
            }
        }
        public ObservableCollection<UserOutDto> Officers { get; } = new ObservableCollection<UserOutDto>();

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        // Filter Options
        public List<InterestDividendsReportOption> ReportOptions = new List<InterestDividendsReportOption>()
        {
            new()
            {
                // Value false pairs with the posted report and true with DISC IRS, the same
                // meaning IsDiscReport has when the file name is built.
                Text = "Interest/Dividends Posted Report",
                Value = false
            },
            new()
            {
                Text = "DISC IRS Report",
                Value = true
            }
        };
        public ObservableCollection<AccountOutDto> Accounts { get; } = new ObservableCollection<AccountOutDto>();
        public ObservableCollection<FarmOutDto> Farms { get; } = new ObservableCollection<FarmOutDto>();

        public bool IsDiscReport { get; set; }

        /// <summary>
        /// Equal dates pass, so a single day is a valid range; a StartDate one day after EndDate
        /// disables the run.
        /// </summary>
        public override bool CanRun => EndDate >= StartDate;

        /// <summary>
        /// GetValueOrDefault returns the enum's default value when the parent dashboard has no
        /// selected type.
        /// </summary>
        public override ReportSelectionCriteriaType Type => _parent.SelectedReportSelectionCriteriaType.GetValueOrDefault();

        public override string Name => "Interest/Dividends Reports";

        public async Task InitializeAsync ()
        {
            IsLoading = true;
            await base.InitializeAsync();
            // The null-forgiving operator asserts that _currentUser is set once
            // base.InitializeAsync has finished.
            await OfficerListHelper.UpdateOfficersList(this, _currentUser!, DepartmentId, _usersService);
            IsLoading = false;
            // Reset runs after loading ends, so the default dates use the CurrentProcessingDate
            // that is current at that point.
            Reset();
        }

        public event PropertyChangedEventHandler? PropertyChanged;

        public void Cancel()
        {
            // Closing is left to the parent dashboard, which owns the selected criteria screen.
            _parent.Cancel();
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected override async Task<(bool, string, byte[])> GenerateReport(string format)
        {
            // The condition copies the property values at call time, so edits made after a run has
            // started do not change that request.
            var condition = new InterestDividendsPostedReportCondition(DepartmentId, OfficerId, StartDate, EndDate,
                            IsDiscReport);
            return await _reportService.GetInterestDividendsPostedReport(
                new InterestDividendsPostedReport(condition, CurrentProcessingDate, "MM/dd/yyyy")
                {
                    Options = new ReportsOptions(format)
                });
        }

        protected override Task<string> GetDownloadedFileNameAsync()
        {
            // Parts are joined with "." in a fixed order: the report kind, then the department and
            // then the officer; department 5 gives the part "Dept-5".
            return Task.FromResult(
                new[]
                    {
                        IsDiscReport ? "DISC IRS" : "Interest Dividends Posted",
                        DepartmentId.ReturnN(id => $"Dept-{id}"),
                        OfficerId.ReturnN(id => $"Ofc-{id}")
                    }
                    .Concatenate(".", true)
            );
        }

        private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
        {
            // Only DepartmentId is handled, so clearing OfficerId below raises an OfficerId change
            // that this handler ignores, and there is no loop.
            if (args.PropertyName == nameof(DepartmentId))
            {
                OfficerId = null;
                await OfficerListHelper.UpdateOfficersList(this, _currentUser, DepartmentId, _usersService);
            }
        }

        private void Reset()
        {
            // StartDate is January 1 of the processing date's year while EndDate is the processing
            // date, so the default range is always valid.
            StartDate = new DateTime(CurrentProcessingDate.Year, 1, 1);
            EndDate = CurrentProcessingDate;
            IsDiscReport = false;
            // A new EditContext over this instance replaces the previous one, so validation state
            // from earlier edits starts fresh.
            EditContext = new EditContext(this);
        }
    }
}
