/*
 * Feeds a grid of 1099 export rows filtered by department, date range and amount range.
 * InitializeAsync loads the banks list and then calls Reset, which defaults the filters to the
 * current user's department and the year to date. ApplySettings moves the grid to page 1 and
 * rebinds it. That rebind makes the grid call ReadItems, which fetches every matching named party,
 * maps each one to an export row and pages the results in memory.
 */
using LorvoVel.BlazorWasm.Features.Components.Grids;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Domain.Extensions;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Queries;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using LorvoVel.BlazorWasm.Utilities;

namespace LorvoVel.BlazorWasm.Features.Export1099.ViewModels
{
    public class Export1099ViewModel
    {
        public IEnumerable<BankDto> Departments { get; private set; } = new List<BankDto>();
        private readonly UsersService _usersService;
        private readonly NamedPartyService _namedPartService;
        private readonly OrgService _orgService;
        /// <summary>
        /// Reset sets this, so it is null until Reset or InitializeAsync has run.
        /// </summary>
        private UserOutDto _currentUser;

        public Export1099ViewModel(OrgService orgService, UsersService usersService, NamedPartyService namedPartService)
        {
            _usersService = usersService;
            _namedPartService = namedPartService;
            _orgService = orgService;
        }

        public NorroLin<Export1099Item> Grid { get; set; }
        /// <summary>
        /// Hands the private ReadItems to the grid as its read handler.
        /// </summary>
        public Func<GridReadEventArgs, Task> ReadItemsAction => ReadItems;
        public Action StateHasChanged { get; set; }

        public async Task Reset()
        {
            _currentUser = await _usersService.GetCurrentUser();
            DepartmentId = _currentUser.Department.Id;
            var today = DateTime.Today;
            StartDate = new DateTime(today.Year, 1, 1);
            // DateTime.Today has Local kind, so it is switched to Unspecified to match StartDate,
            // which the constructor builds as Unspecified.
            EndDate = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Unspecified);
            ToAmount = FromAmount = null;

            // Grid can still be null here if the component has not bound it yet.
            Grid?.ClearAllFilters();
        }

        public async Task ApplySettings()
        {
            if (Grid != null)
            {
                // Returning to page 1 keeps a smaller result set from leaving the grid on a page
                // past its end.
                Grid.CurrentPage = 1;
                await Grid.RebindAsync();
            }
        }
        #region Filters

        public int DepartmentId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public decimal? FromAmount { get; set; }
        public decimal? ToAmount { get; set; }

        #endregion
        private async Task ReadItems(GridReadEventArgs args)
        {
            var options = args.Request.ToSearchRequest();
            var items = await GetItems();
            // For example, CurrentPage 2 with PageSize 20 skips 40 rows and takes the next 20. A
            // PageSize of 0 or less returns every row.
            args.Data = (options.PageSize > 0 ? items
                .Skip(options.CurrentPage * options.PageSize)
                .Take(options.PageSize) : items) as System.Collections.IEnumerable;
            // Total is always the full count before paging, so the pager can show every page.
            args.Total = items.Count;

            StateHasChanged?.Invoke();
        }

        private async Task<IList<Export1099Item>> GetItems()
        {
            // A start date later than the end date is swapped for this query only. StartDate and
            // EndDate keep their values.
            var dates = new[] { StartDate, EndDate };
            var fromDate = dates.Min();
            var toDate = dates.Max();
            if (FromAmount.HasValue && ToAmount.HasValue)
            {
                // Unlike the dates, reversed amounts are written back to the properties. For
                // example, From 500 and To 100 become From 100 and To 500. This happens only when
                // both bounds are set.
                var amounts = new[] { FromAmount.Value, ToAmount.Value };
                FromAmount = amounts.Min();
                ToAmount = amounts.Max();
            }
            // For rows with a business tax code, the trimmed entity name comes first and the name
            // is passed as GetNonEmptyOrDefault's alternative. Other rows use the same call with
            // the two fields reversed.
            return (await _namedPartService.GetNamedPartiesFor1099Export(fromDate, toDate, DepartmentId.ToNullable(), FromAmount, ToAmount))
                .Select(d => new Export1099Item(
                    d.TaxId.AsSsn(d.IsBusinessTaxCode),
                    (d.IsBusinessTaxCode ? d.EntityName?.Trim().GetNonEmptyOrDefault(d.Name) : d.Name?.Trim().GetNonEmptyOrDefault(d.EntityName)),
                    d.AddressLine1?.Trim(),
                    d.AddressLine2?.Trim(),
                    d.City.Return(v => v.Trim()),
                    d.State,
                    d.Zip.Return(v => v.Trim().AsZip()),
                    d.Country.Return(v => v.Trim()),
                    d.AccountNo.Return(v => v.Trim()),
                    d.Amount
                ))
                .ToArray();
        }

        public async Task InitializeAsync()
        {
            // If the call returns null, the current list is kept, which starts out empty.
            Departments = await _orgService.GetBanksAsync() ?? Departments;
            // This has to run after the services are set up, because Reset reads the current
            // user's department.
            await Reset();
        }
    }
}
