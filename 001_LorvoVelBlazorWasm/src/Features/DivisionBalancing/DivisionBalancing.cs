/*
 * Runs the division balancing page. On first render it checks the current user's permissions and,
 * only if both are present, loads the processing date, department statuses, division and bank
 * balances and lookups into four view models. Totals and button states are derived from those view
 * models each time they are read. SaveChanges, Confirm and Roll all call Save first, and Confirm
 * and Roll go on only when Save returns true. After each of these actions the page reloads all
 * state through LoadAsync, except when a roll does not end in Success.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos.DepartmentBalancing;
using LorvoVel.Shared.Dtos.DivisionBalancing;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Org;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using AutoMapper;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Features.DivisionBalancing
{
    [Authorize(Policy = "CydeNexUser")]
    [Route("/DivisionBalancing")]
    public partial class DivisionBalancing
    {
        /// <summary>
        /// LoadAsync replaces this value, so until the first load the derived button flags read a
        /// default instance.
        /// </summary>
        private ProcessingDateDto _processingDate = new ();

        [Inject]
        public LookupService LookupService { get; set; } = null!;

        [Inject]
        public UsersService UsersService { get; set; } = null!;

        [Inject]
        public ProcessingDateService ProcessingDateService { get; set; } = null!;

        [Inject]
        public DepartmentBalancingService DepartmentBalancingService { get; set; } = null!;

        [Inject]
        public DivisionBalancingService DivisionBalancingService { get; set; } = null!;

        [Inject]
        public CheckService CheckService { get; set; } = null!;

        [Inject]
        public IMapper Mapper { get; set; } = null!;

        [Inject]
        public ILoaderAccessor LoaderAccessor { get; set; } = null!;

        public bool IsRollButtonEnabled { get; set; }

        public bool IsLoading { get; set; } = false;

        /// <summary>
        /// Confirm needs an unconfirmed row, a balance date earlier than the current processing
        /// date, and a Difference of exactly zero. Example: bank 1000.00 against farm 999.99 gives
        /// 0.01, so the button stays disabled.
        /// </summary>
        public bool IsConfirmButtonEnabled =>
            CashBalance.DivisionBalances.Any(b => !b.IsConfirmed) &&
            this._processingDate.Current > ProcessingDate &&
            Difference == 0;

        /// <summary>
        /// All() is true on an empty list, so with no division balances this depends only on
        /// whether the day has been started.
        /// </summary>
        public bool IsStartDayButtonEnabled =>
            !this._processingDate.IsCurrentDayStarted &&
            CashBalance.DivisionBalances.All(b => b.ProcessingDate == this._processingDate.Current);

        public bool IsRetryEnabled { get; set; }

        public bool IsUserHavePermission { get; set; }

        public DivisionBalancingViewModel CashBalance { get; private set; } = new ();

        public DivisionFeeViewModel Fees { get; private set; } = new ();

        public DivisionBankBalanceViewModel BankBalance { get; private set; } = new ();

        public CashManagementDetailsViewModel CashManagement { get; private set; } = new ();

        /// <summary>
        /// With no division balances this is default(DateOnly), which is earlier than any real
        /// processing date.
        /// </summary>
        public DateOnly ProcessingDate => CashBalance.DivisionBalances.FirstOrDefault()?.ProcessingDate ?? default;

        public decimal FarmTotal => CashBalance.EndingCashBalanceTotal + Fees.EndingFeeBalanceTotal;

        /// <summary>
        /// Example: adjusted bank total 5000, ending cash 4200 and ending fees 800 give FarmTotal
        /// 5000 and Difference 0.
        /// </summary>
        public decimal Difference => BankBalance.AdjustedAccountTotal - FarmTotal;

        private async Task Roll()
        {
            await _Roll();
        }

        private async Task Retry()
        {
            await _Roll(retryLast: true);
        }

        protected override async Task OnInitializedAsync()
        {
            // IsLoading is cleared only when the checks and the load finish without throwing,
            // while the loader is hidden in every case.
            IsLoading = true;

            LoaderAccessor.Loader.Show("");
            try
            {
                this.IsUserHavePermission = await CheckPermissions();

                if (this.IsUserHavePermission)
                {
                    await LoadAsync();
                }

                IsLoading = false;
            }
            finally
            {
                LoaderAccessor.Loader.Hide();
            }
        }

        public async Task<bool> CheckPermissions()
        {
            var user = await this.UsersService.GetCurrentUser();
            // Both permission ids must be on the user's group, and a null user or a null
            // permission list yields false.
            return (
                user?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == 2801) is not null
                && user?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == 2302) is not null
            );
        }

        /// <summary>
        /// If Save fails, the roll stops before any workflow is started. retryLast picks RetryLast
        /// over a new roll, and both return the run id that is then polled.
        /// </summary>
        private async Task _Roll(bool retryLast = false)
        {
            LoaderAccessor.Loader.Show("Rolling the date...");
            if (!await Save())
            {
                LoaderAccessor.Loader.Hide();
                return;
            }

            string runId = retryLast
                ? await ProcessingDateService.RetryLast()
                :  await ProcessingDateService.RollProcessingDateAsync();

            // A null status is tolerated 10 times, one second apart, which gives the run about ten
            // seconds to appear before polling gives up.
            int startWorkflowRetries = 10;
            int startRetried = 0;

            int workflowStatusDelay = (int)TimeSpan.FromSeconds(1).TotalMilliseconds;
            EndOfDayStateDto? status;
            do
            {
                status = await ProcessingDateService.GetEodProcessStatus(runId);
                if (status == null)
                {
                    if (startRetried < startWorkflowRetries)
                    {
                        startRetried++;
                        await Task.Delay(workflowStatusDelay);
                        continue;
                    }

                    break;
                }

                if (!string.IsNullOrEmpty(status.LastExecutedStepName))
                {
                    LoaderAccessor.Loader.UpdateMessage(status.LastExecutedStepName);
                }

                // The delay comes before the status test, so even a finished run adds one more
                // second.
                await Task.Delay(workflowStatusDelay);

                // Any status other than InProcess ends polling. Only Success counts as done below.
                if (status.Status != WorkflowStatus.InProcess)
                {
                    break;
                }
            } while (true);

            if (status != null && status.Status == WorkflowStatus.Success)
            {
                await LoadAsync();
                LoaderAccessor.Loader.Hide();
            }
            else
            {
                // The loader is not hidden on this path, so the message stays over the page.
                LoaderAccessor.Loader.UpdateMessage("Rolling Date failed. Refresh the page and retry Last Run.");
            }
        }

        private async Task Confirm()
        {
            LoaderAccessor.Loader.Show("");
            try
            {
                // The early return still hides the loader through the finally block.
                if (!await Save())
                {
                    return;
                }
                await DivisionBalancingService.ConfirmAsync();
                await LoadAsync();
            }
            finally
            {
                LoaderAccessor.Loader.Hide();
            }
        }

        private async Task StartDay()
        {
            LoaderAccessor.Loader.Show("");
            try
            {
                await ProcessingDateService.StartDayAsync();
                await LoadAsync();
            }
            finally
            {
                LoaderAccessor.Loader.Hide();
            }
        }

        private async Task LoadAsync()
        {
            this._processingDate = await ProcessingDateService.GetProcessingDateAsync();
            var statuses = await DepartmentBalancingService.GetBalancingStatusesAsync();
            // The list is materialised because it is used twice, once for mapping and once for the
            // cash management details.
            var divisionBalances = (await DivisionBalancingService.GetDivisionBalancesAsync()).ToList();
            var bankBalances = await DivisionBalancingService.GetBankBalancesAsync();
            var bankAccounts = (await LookupService.GetLookupsAsync()).BankAccounts;


            // The same mapped list is passed to both CashBalance and Fees.
            var divisionBalanceItems = Mapper.Map<IList<DivisionBalanceItem>>(divisionBalances);
            var bankBalanceItems = Mapper.Map<IList<DivisionBankBalanceItem>>(bankBalances);

            CashBalance = new DivisionBalancingViewModel(divisionBalanceItems);
            Fees = new DivisionFeeViewModel(divisionBalanceItems);
            BankBalance = new DivisionBankBalanceViewModel(bankBalanceItems, bankAccounts);
            CashManagement = new CashManagementDetailsViewModel(divisionBalances.SelectMany(b => b.CashManagementDetails));

            // Roll is enabled only when every department status is submitted, and an empty status
            // list enables it.
            IsRollButtonEnabled = statuses.All(s => s.IsSubmitted);
            var lastEodProcess = await ProcessingDateService.GetLastEodProcessStatus();
            // Retry is offered only when the most recent end-of-day run failed.
            IsRetryEnabled = lastEodProcess != null && lastEodProcess.Status == WorkflowStatus.Failed;
            // Forces a render with the new view models right away instead of waiting for the
            // calling handler to finish.
            StateHasChanged();
        }

        private async Task SaveChanges()
        {
            LoaderAccessor.Loader.Show("");
            try
            {
                // Save's result is not checked, so the reload runs whether or not the save
                // succeeded.
                await Save();
                await LoadAsync();
            }
            finally
            {
                LoaderAccessor.Loader.Hide();
            }
        }

        private async Task<bool> Save()
        {
            // Outstanding check statuses are updated before the items are gathered.
            await CheckService.UpdateOutstandingStatusAsync();

            // Division balance items are read from Fees, which was built from the same list as
            // CashBalance.
            var divisionBalanceItems = Fees.GetAll();
            var bankBalanceItems = BankBalance.GetAll();

            // Rows that are both deleted and new were never stored, so they are dropped here
            // instead of being sent for deletion.
            var deletedDivisionBalanceIds = divisionBalanceItems
                .Where(b => b is { IsDeleted: true, IsNew: false })
                .Select(b => b.Id)
                .ToList();

            var deletedBankBalanceIds = bankBalanceItems
                .Where(b => b is { IsDeleted: true, IsNew: false })
                .Select(b => b.Id)
                .ToList();

            // A delete request is sent only when at least one stored row was deleted.
            if (deletedDivisionBalanceIds.Any() || deletedBankBalanceIds.Any())
            {
                var deleteDto = new DeleteBalancesDto
                {
                    DivisionBalanceIds = deletedDivisionBalanceIds,
                    BankBalanceIds = deletedBankBalanceIds
                };

                await DivisionBalancingService.DeleteAsync(deleteDto);
            }

            // Every deleted row is left out of the payload, new or not. The boolean result gates
            // Confirm and Roll.
            var saveDto = new SaveBalancesDto
            {
                DivisionBalances = Mapper.Map<IList<DivisionBalanceDto>>(divisionBalanceItems.Where(b => !b.IsDeleted)),
                BankBalances = Mapper.Map<IList<DivisionBankBalanceDto>>(bankBalanceItems.Where(b => !b.IsDeleted))
            };

            return await DivisionBalancingService.SaveAsync(saveDto);
        }

        public void OnBankAccountDropDownChange(object valueId)
        {
            // Forwards the selected value together with the names of the view model's selected-id
            // and account-list properties.
            BankBalance.OnDropDownChange(valueId, nameof(DivisionBankBalanceViewModel.SelectedBankAccountId),nameof(DivisionBankBalanceViewModel.BankAccounts));
        }
    }
}
