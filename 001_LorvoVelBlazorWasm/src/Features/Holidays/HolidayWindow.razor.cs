/*
 * Backs a modal holiday editor. Opening it shows a loader, fetches lookups and money-market
 * securities, then loads saved holidays for the selected type and security. Saved rows live in
 * _holidays and are replaced on every reload. Unsaved rows gather in _addedHolidays until Confirm
 * sends them in one create call, and Close resets everything. Both lists feed the table, filtered
 * by the current selection, and also the add form's disabled dates. Deleting a saved row calls the
 * service and reloads, while deleting a pending row only drops it from the list.
 */
using AutoMapper;

using LorvoVel.BlazorWasm.Features.Holidays.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Holidays;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Queries;

using Microsoft.AspNetCore.Components;

using System.Net.Http.Json;

namespace LorvoVel.BlazorWasm.Features.Holidays
{
    public partial class HolidayWindow
    {
        /// <summary>
        /// Saved holidays for the current filter. LoadHolidaysAsync reassigns this list wholesale,
        /// so pending entries have to be kept in a separate list.
        /// </summary>
        private List<HolidayViewModel> _holidays = new();
        /// <summary>
        /// Entries added in this session, all with Id 0. They survive filter changes until Confirm
        /// or Close.
        /// </summary>
        private List<HolidayViewModel> _addedHolidays = new();

        /// <summary>
        /// Zero means no type is chosen. LoadHolidaysAsync then fetches nothing and
        /// HolidayPredicate hides every row.
        /// </summary>
        private int _selectedTypeId;
        private int? _selectedSecurityId;

        [Inject]
        public HolidaysService HolidaysService { get; set; }

        [Inject]
        public IMapper Mapper { get; set; }

        [Inject]
        public LorvoVel.BlazorWasm.Utilities.LookupService LookupService { get; set; }

        [Inject]
        public SecurityService SecurityService { get; set; }

        public IEnumerable<LookupDto> HolidayTypes { get; private set; }
        public IEnumerable<SecurityOutDto> Securities { get; private set; }

        /// <summary>
        /// Pending entries appear only while their type and security match the selection. For
        /// example, a new bank holiday is hidden after switching to money market but is still sent
        /// on Confirm.
        /// </summary>
        public IEnumerable<HolidayViewModel> Holidays => _holidays.Concat(_addedHolidays).Where(HolidayPredicate).OrderBy(h => h.Date);
        public bool IsVisible { get; private set; } = false;
        public bool IsLoading { get; private set; }

        private void OnVisibleChanged(bool isVisible)
        {
            IsVisible = isVisible;
            this.StateHasChanged();
        }

        public async Task OpenAsync()
        {
            this.OnVisibleChanged(true);

            this.IsLoading = true;

            var lookups = await this.LookupService.GetLookupsAsync();
            this.HolidayTypes = lookups.HolidayTypes;
            await this.LoadSecuritiesAsync(lookups.SecurityTypes);

            await this.LoadHolidaysAsync();

            this.IsLoading = false;
            this.StateHasChanged();
        }

        private async Task LoadSecuritiesAsync(IEnumerable<LookupDto> types)
        {
            // First throws when no security type in the lookups has the money-market id, so
            // OpenAsync fails before any holidays load.
            var moneyMarketType = types.First(t => t.Id == SharedConstants.SecurityTypes.MoneyMarketInstrument);

            var queryFilter = new QueryFilter("Type.Name", "eq", moneyMarketType.Name);

            var queryFilters = new List<QueryFilter> { queryFilter };
            var result = await this.SecurityService.SearchAsync(new SearchRequest(filters: queryFilters));
            this.Securities = result?.Items ?? Enumerable.Empty<SecurityOutDto>();
        }

        public void Close()
        {
            this._holidays.Clear();
            this._addedHolidays.Clear();
            this._selectedTypeId = 0;
            this._selectedSecurityId = null;
            this.IsLoading = false;
            this.OnVisibleChanged(false);
        }

        public ConfirmationDialog DeleteDialog { get; set; }
        /// <summary>
        /// Enabled as soon as anything is pending, even when the current filter hides those pending
        /// rows.
        /// </summary>
        public bool IsConfirmButtonEnabled => this._addedHolidays.Any() && !this.IsLoading;

        private bool HolidayPredicate(HolidayViewModel holiday)
        {
            // A money-market row matches only once a security is chosen. With the type set but no
            // security, nothing is shown.
            if (this._selectedTypeId == SharedConstants.HolidayTypes.MoneyMarketHoliday && this._selectedSecurityId.HasValue)
            {
                return holiday.TypeId == this._selectedTypeId && holiday.SecurityId == this._selectedSecurityId;
            }

            if (this._selectedTypeId == SharedConstants.HolidayTypes.BankHoliday)
            {
                return holiday.TypeId == this._selectedTypeId;
            }

            return false;
        }

        private async Task Confirm()
        {
            var dtos = this.Mapper.Map<IEnumerable<HolidayDto>>(this._addedHolidays);
            await this.HolidaysService.CreateHolidaysAsync(dtos);
            this.Close();
        }

        private void HandleOnAdd(HolidayViewModel holiday)
        {
            this._addedHolidays.Add(holiday);
            this.StateHasChanged();
        }

        private void HandleOnDelete(HolidayViewModel holiday)
        {
            // The callback runs only after the user confirms. A pending row has no server record,
            // so it is just removed locally. A saved row is deleted on the server and the list is
            // then reloaded.
            this.DeleteDialog?.Show("Remove holiday?", "Are you sure you want to remove?", async () =>
            {
                if (holiday.IsNew)
                {
                    this._addedHolidays.Remove(holiday);
                }
                else
                {
                    await this.HolidaysService.DeleteAsync(holiday.Id);

                    await this.LoadHolidaysAsync();
                }

                this.StateHasChanged();
            }, "Delete", "Cancel")
                ;
        }

        private async Task HandleOnSearchPropertiesChanged(int typeId, int? securityId)
        {
            this._selectedTypeId = typeId;
            this._selectedSecurityId = securityId;
            await this.LoadHolidaysAsync();
            this.StateHasChanged();
        }

        private async Task LoadHolidaysAsync()
        {
            // With no type selected, the last loaded list is left untouched, and HolidayPredicate
            // hides it.
            if (this._selectedTypeId != 0)
            {
                var queryFilters = new List<QueryFilter>{
                    new QueryFilter(nameof(HolidayDto.TypeId), "eq", this._selectedTypeId)
                };

                if (this._selectedSecurityId.HasValue)
                {
                    // Narrows the query only when a security is chosen. For example, type money
                    // market with security 7 sends TypeId eq and SecurityId eq 7.
                    queryFilters.Add(new QueryFilter(nameof(HolidayDto.SecurityId), "eq", this._selectedSecurityId));
                }

                var result = await this.HolidaysService.SearchAsync(new SearchRequest(filters: queryFilters));

                // Replaces rather than merges, so holidays removed on the server also disappear
                // here.
                this._holidays = this.Mapper.Map<List<HolidayViewModel>>(result?.Items ?? new List<HolidayDto>());
            }
        }

        private IEnumerable<DateTime> GetHolidaysDisabledDates()
        {
            // Saved and pending dates are both blocked, so the same day can't be added twice for
            // one selection.
            var holidays = this._holidays.Concat(this._addedHolidays);

            if (this._selectedTypeId == SharedConstants.HolidayTypes.BankHoliday)
            {
                // Only the day part is returned, so any time of day on a stored date is ignored.
                return holidays.Where(h => h.TypeId == SharedConstants.HolidayTypes.BankHoliday).Select(h => h.Date.Date);
            }

            if (this._selectedTypeId == SharedConstants.HolidayTypes.MoneyMarketHoliday && this._selectedSecurityId.HasValue)
            {
                return holidays.Where(h => h.TypeId == this._selectedTypeId && h.SecurityId == this._selectedSecurityId).Select(h => h.Date.Date);
            }

            return Enumerable.Empty<DateTime>();
        }

        private string GetTableTitle()
        {
            if (this._selectedTypeId == SharedConstants.HolidayTypes.MoneyMarketHoliday && this._selectedSecurityId.HasValue)
            {
                // First throws if the selected id is not among the loaded Securities.
                var security = this.Securities.First(s => s.Id == this._selectedSecurityId.Value);
                return $"Money Market Holiday - {security.DisplayName}";
            }

            if (this._selectedTypeId == SharedConstants.HolidayTypes.BankHoliday)
            {
                return "Bank Holiday";
            }

            // An unmatched selection gives an empty heading.
            return string.Empty;
        }
    }
}
