/*
 * A Blazor form model for adding or editing a security, bound to an EditContext built over the
 * model itself. The constructor sets empty lists and no-op callbacks, resets the fields from a
 * blank SecurityOutDto through AutoMapper, and then creates the EditContext. Both save paths
 * validate first, then delegate to the subclass's SaveAsync. On success they await Rebind and then
 * either Close or Reset. The host assigns Close and Rebind after construction, and subclasses call
 * PrepareForSave on their outgoing DTO before sending it.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Securities.ViewModels
{
    public abstract class SecurityAddOrEditViewModelBase
    {
        private readonly LookupService _lookupService;

        protected SecurityAddOrEditViewModelBase(SecurityService securityService, GLAccountService glAccountService,
            LookupService lookupService, IMapper mapper)
        {
            SecurityService = securityService;
            Mapper = mapper;
            _lookupService = lookupService;
            GLAccountService = glAccountService;
            SecurityTypes = new List<LookupWithEnableDto>();
            Departments = new List<BankDto>();

            // No-op defaults let the save methods call Close and Rebind without null checks when
            // the host never assigns them.
            Close = () => { };
            Rebind = () => Task.CompletedTask;

            // Reset uses Mapper, so it must run after Mapper is assigned above.
            Reset();

            // The EditContext wraps this object, so field identifiers and validation refer to this
            // model's own properties.
            EditContext = new EditContext(this);
            EditContext.OnFieldChanged += EditContextOnOnFieldChanged;
        }

        public abstract string Title { get; }
        public abstract FormType FormType { get; }
        public bool IsEdit => FormType == FormType.Edit;

        protected SecurityService SecurityService { get; }
        protected IMapper Mapper { get; }
        protected GLAccountService GLAccountService { get; }

        public Action Close { get; set; }
        public Func<Task> Rebind { get; set; }

        // View-bound Properties
        public int? DepartmentId { get; set; }
        public int Id { get; set; }
        public string Name { get; set; }
        public string InternalId { get; set; }
        public int? TypeId { get; set; }
        public int GLAccountId { get; set; }
        public int? IncomeGLAccountId { get; set; }
        public short? CropYear { get; set; }
        public decimal UnitPrice { get; set; }
        public DateTime? MaturityDate { get; set; }
        public string SecurityDescription { get; set; }
        public string UnitDescription { get; set; }
        public decimal MaxPrice { get; set; }
        public GLAccountOutDto GLAccount { get; set; }
        public GLAccountOutDto IncomeGLAccount { get; set; }
        public IEnumerable<LookupWithEnableDto> SecurityTypes { get; set; }
        public IEnumerable<BankDto> Departments { get; set; }
        public EditContext EditContext { get; }

        /// <summary>
        /// Handles a department change when a name is already entered. It sets the "Name_forced"
        /// flag in the context's shared property bag and re-notifies Name so that Name is processed
        /// again. Re-notifying Name fires this handler again, but the field name then does not
        /// match, so it does not loop.
        /// </summary>
        private void EditContextOnOnFieldChanged(object sender, FieldChangedEventArgs args)
        {
            var fieldName = args.FieldIdentifier.FieldName;

            if (fieldName == nameof(DepartmentId) && !string.IsNullOrEmpty(Name))
            {
                EditContext.Properties["Name_forced"] = true;
                EditContext.NotifyFieldChanged(EditContext.Field(nameof(Name)));
            }
        }

        /// <summary>
        /// An invalid form saves nothing. If SaveAsync returns false, the form stays open with the
        /// entered values. Rebind is awaited before Close.
        /// </summary>
        public async Task SaveAndCloseAsync()
        {
            if (EditContext.Validate())
            {
                var saved = await SaveAsync();

                if (saved)
                {
                    await Rebind();
                    Close();
                }
            }
        }

        /// <summary>
        /// Same flow as SaveAndCloseAsync, but on success the fields are blanked for another entry
        /// instead of closing.
        /// </summary>
        public async Task SaveAndAnotherAsync()
        {
            if (EditContext.Validate())
            {
                var saved = await SaveAsync();

                if (saved)
                {
                    await Rebind();
                    Reset();
                }
            }
        }

        public abstract Task<bool> SaveAsync();

        /// <summary>
        /// Mapping a freshly constructed SecurityOutDto onto this model sets every mapped property
        /// to that DTO's default values.
        /// </summary>
        public void Reset()
        {
            var addressBook = CreateDefaultSecurity();
            UpdateFrom(addressBook);
        }

        /// <summary>
        /// Copies onto this existing instance rather than creating a new one, so the EditContext
        /// and callbacks stay attached.
        /// </summary>
        public void UpdateFrom(SecurityOutDto security)
        {
            Mapper.Map(security, this);
        }

        /// <summary>
        /// Reads lookups that were already loaded and fetches nothing, so
        /// LookupService.LoadLookupsAsync must have completed beforehand.
        /// </summary>
        public async Task LoadAsync()
        {
            var lookups = _lookupService.LoadedLookups;
            SecurityTypes = lookups.SecurityTypes;
        }

        private SecurityOutDto CreateDefaultSecurity()
        {
            var security = new SecurityOutDto();
            return security;
        }

        /// <summary>
        /// Upper-cases the entry and checks its check digit. When the digit is invalid, a
        /// 9-character id has its last character replaced by a computed check digit, and a shorter
        /// one gets a digit appended; for example, "abc1234" becomes "ABC1234" plus one digit. Ids
        /// longer than 9 are left alone. InternalId is assigned only in those two branches. Null
        /// input returns without notifying, and a non-string input fails the cast.
        /// </summary>
        public void FixInternalIdIfEntered(object input)
        {
            if (input == null) return;
            var id = (string) input;
            id = id.ToUpper();
            if (!CheckDigit.HasValidCheckDigit(id))
            {
                if (id.Length == 9)
                {
                    var internalId = id.Substring(0, id.Length - 1);
                    InternalId = CheckDigit.AppendCheckDigit(internalId);
                }
                else if (id.Length < 9)
                {
                    InternalId = CheckDigit.AppendCheckDigit(id);
                }
            }

            // Every non-null input re-notifies InternalId, so that field is processed again even
            // when its value did not change.
            EditContext.NotifyFieldChanged(EditContext.Field(nameof(InternalId)));
        }

        protected void PrepareForSave(SecurityBaseDto dto)
        {
            dto.IsActive = true;
            // Only the date part of MaturityDate is kept, and it is passed through ToUtcDate. A
            // missing date stays null.
            if (dto.MaturityDate.HasValue) dto.MaturityDate = dto.MaturityDate.Value.Date.ToUtcDate();
        }
    }
}
