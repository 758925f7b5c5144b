/*
 * Holds the state of the GL account add/edit form and the actions behind its buttons, while
 * derived classes supply the title, form type and the actual save call. AutoMapper copies field
 * values in from a GL account DTO, either a default one via Reset or an existing one via
 * UpdateFrom. LoadAsync fills the dropdown lists from the org and lookup services. The owner sets
 * Close and Rebind so that a successful save refreshes its grid and then hides or clears the form.
 */
using AutoMapper;
using Microsoft.AspNetCore.Components.Forms;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels
{
    public abstract class GLAccountAddOrEditViewModel
    {
        private readonly LookupService _lookupService;
        private readonly OrgService _orgService;

        /// <summary>Ctor.</summary>
        protected GLAccountAddOrEditViewModel(GLAccountService gLAccountService,
            OrgService orgService, LookupService lookupService, IMapper mapper)
        {
            // Mapper is assigned first because Reset, called below, maps through it.
            Mapper = mapper;
            _lookupService = lookupService;
            _orgService = orgService;
            GLAccountService = gLAccountService;
            // The lists start empty so bound dropdowns have a non-null source before LoadAsync
            // runs.
            GLAccountTypes = new List<LookupDto>();
            StatementLines = new List<LookupDto>();
            TaxWorksheets = new List<LookupDto>();
            NonFarmLevels = new List<LookupDto>();
            Departments = new List<BankDto>();
            // Close and Rebind do nothing until the owner replaces them.
            Close = () => { };
            Rebind = () => Task.CompletedTask;
            Reset();
            // The context is created after Reset, so it wraps this instance already holding
            // default values, and Validate on it checks these properties.
            EditContext = new EditContext(this);
        }

        public bool IsEdit => FormType == FormType.Edit;
        public abstract string Title { get; }
        public abstract FormType FormType { get; }

        public Action Close { get; set; }
        public Func<Task> Rebind { get; set; }

        protected IMapper Mapper { get; }
        protected GLAccountService GLAccountService { get; }

        #region Properties
        public EditContext EditContext { get; }
        public int Id { get; set; }
        public string? Name { get; set; }
        public int? Number { get; set; }
        public int? TypeId { get; set; }
        public int? StatementLineId { get; set; }
        public bool Inventory { get; set; }
        public int? NonFarmLevelId { get; set; }
        public bool Summarize { get; set; }
        public bool OperatingAccount { get; set; }
        public bool Taxable { get; set; }
        public int? TaxWorksheetId { get; set; }
        public bool BudgetSummary { get; set; }
        public decimal FeeRate { get; set; }
        public bool Misc1099 { get; set; }
        #endregion

        #region Lookups
        public GLAccountOutDto GLAccount { get; set; }
        public IEnumerable<LookupDto> GLAccountTypes { get; set; }
        public IEnumerable<LookupDto> StatementLines { get; set; }
        public IEnumerable<LookupDto> TaxWorksheets { get; set; }
        public IEnumerable<LookupDto> NonFarmLevels { get; set; }
        public IEnumerable<BankDto> Departments { get; set; }
        #endregion

        #region Form Actions

        /// <summary>
        /// Runs validate, save, rebind and close in that order. If validation fails or SaveAsync
        /// returns false, the form stays open with its values.
        /// </summary>
        public async Task SaveAndCloseAsync()
        {
            if (EditContext.Validate()) {
                if (await SaveAsync()) {
                    await Rebind();
                    Close();
                }
            }
        }

        public async Task SaveAndAnotherAsync()
        {
            if (EditContext.Validate()) {
                if (await SaveAsync()) {
                    await Rebind();
                    // Calling Reset instead of Close clears the fields for the next entry while
                    // keeping the same EditContext.
                    Reset();
                }
            }
        }

        /// <summary />
        public abstract Task<bool> SaveAsync();

        public void Reset()
        {
            var glAccount = CreateDefaultGlAccount();
            UpdateFrom(glAccount);
        }

        public void UpdateFrom(GLAccountOutDto glAccount)
        {
            // Maps onto this existing instance rather than creating a new one, so the EditContext
            // and bindings stay attached.
            Mapper.Map(glAccount, this);
        }

        public async Task LoadAsync()
        {
            // Load Departments
            var depts = await _orgService.GetBanksAsync();
            // A null result keeps the previous list, which is empty by default.
            Departments = depts ?? Departments;

            // Lookups
            var l = await _lookupService.GetLookupsAsync();
            GLAccountTypes = l.GLAccountTypes;
            StatementLines = l.StatementLines;
            TaxWorksheets = l.TaxWorksheets;
            NonFarmLevels = l.NonFarmLevels;
        }
        #endregion

        #region Utility Methods

        private GLAccountOutDto CreateDefaultGlAccount()
        {
            // A new account starts with DepartmentId 1, and its other fields keep the DTO's
            // defaults.
            return new GLAccountOutDto {
                DepartmentId = 1
            };
        }

        #endregion
    }
}
