/*
 * Holds the editable form state for one owner and copies it to and from owner DTOs. UpdateFrom
 * loads an OwnerOutDto into the properties, and Reset reuses it with an empty OwnerOutDto.
 * Subclasses supply Title and SaveAsync, and each builds its own DTO and fills it through
 * UpdateTo. UpdateFrom takes its defaults from the Types and ManagementCapacities lookup lists, so
 * those lists should be filled before UpdateFrom or Reset runs. Dates are DateTimeOffset in the
 * DTOs and DateTime in the form.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using System.Linq;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.Owners
{
    public abstract class OwnerAddOrEditViewModel
    {
        public int Id { get; set; }
        public string InternalId { get; set; }
        /// <summary>
        /// An Id of zero or below marks an owner that has not been saved yet.
        /// </summary>
        public bool IsNotNew => Id > 0;
        public AccountBaseDto Account { get; set; }
        public string AccountSummary { get; set; }
        public int AccountId { get; set; }
        public int OwnerPartyId { get; set; }
        public decimal OwnershipPercentage { get; set; }
        public LookupWithEnableDto Type { get; set; }
        public int TypeId { get; set; }
        public DateTime? DateW9Recorded { get; set; }
        public ManagementCapacityDto ManagementCapacity { get; set; }
        public int ManagementCapacityId { get; set; }
        public bool GrainSaleReport { get; set; }
        public bool DepositDistributions { get; set; }
        public string BankVendorNumber { get; set; }
        public int? BankAccountTypeId { get; set; }
        public string AccountNumber { get; set; }

        protected OwnerService OwnerService { get; init; }
        public IEnumerable<LookupWithEnableDto> Types { get; set; }
        public IEnumerable<ManagementCapacityDto> ManagementCapacities { get; set; }
        public IEnumerable<LookupWithEnableDto> BankAccountTypes { get; set; }
        public string DateFormat { get; set; }

        /// <summary>
        /// The lookup lists start empty, so UpdateFrom's FirstOrDefault calls find no items instead
        /// of working on a null list.
        /// </summary>
        protected OwnerAddOrEditViewModel(OwnerService ownerService)
        {
            OwnerService = ownerService;
            Types = new List<LookupWithEnableDto>();
            ManagementCapacities = new List<ManagementCapacityDto>();
            BankAccountTypes = new List<LookupWithEnableDto>();
        }

        public virtual void Reset()
        {
            UpdateFrom(new OwnerOutDto());
        }

        public void UpdateFrom(OwnerOutDto owner)
        {
            Id = owner.Id;
            InternalId = owner.InternalId;
            AccountId = owner.AccountId;
            OwnerPartyId = owner.OwnerPartyId;
            OwnershipPercentage = owner.Ownership;
            // A zero TypeId falls back to the first loaded type, or to 0 when Types is empty. For
            // example, TypeId 0 with Types ids [7, 9] gives 7, while TypeId 3 stays 3.
            TypeId = owner.TypeId == 0 ? Types.FirstOrDefault()?.Id ?? 0 : owner.TypeId;
            DateW9Recorded = ToDateTime(owner.DateW9Recorded);
            // This uses the same zero fallback as TypeId, taking the first management capacity.
            ManagementCapacityId = owner.ManagementCapacityId == 0 ? ManagementCapacities.FirstOrDefault()?.Id ?? 0 : owner.ManagementCapacityId;
            GrainSaleReport = owner.GrainSaleReport;
            DepositDistributions = owner.DepositDistributions;
            BankVendorNumber = owner.BankVendorNumber;
            BankAccountTypeId = owner.BankAccountTypeId;
            AccountNumber = owner.AccountNumber;
        }

        /// <summary>
        /// Copies the form values onto an outgoing DTO. The navigation objects are cleared, so the
        /// related records are given by their id fields alone.
        /// </summary>
        protected void UpdateTo<T>(OwnerDtoBase<T> owner) where T : PartyDtoBase
        {
            owner.Id = Id;
            owner.AccountId = AccountId;
            owner.OwnerParty = default;
            owner.OwnerPartyId = OwnerPartyId;
            owner.Ownership = OwnershipPercentage;
            owner.Type = null;
            owner.TypeId = TypeId;
            owner.DateW9Recorded = ToDateTimeOffset(DateW9Recorded);
            owner.ManagementCapacity = null;
            owner.ManagementCapacityId = ManagementCapacityId;
            owner.GrainSaleReport = GrainSaleReport;
            owner.DepositDistributions = DepositDistributions;
            owner.BankVendorNumber = BankVendorNumber;
            owner.BankAccountType = null;
            owner.BankAccountTypeId = BankAccountTypeId;
            owner.AccountNumber = AccountNumber;
        }

        private DateTime? ToDateTime(DateTimeOffset? date)
        {
            // DateTimeOffset.DateTime keeps the clock time and drops the offset.
            return date != null ? date.Value.DateTime : null;
        }

        private DateTimeOffset? ToDateTimeOffset(DateTime? date)
        {
            // Labels the form's date as UTC without shifting its clock value, so 14:00 becomes
            // 14:00 with a zero offset.
            return date != null ? DateTime.SpecifyKind(date.Value, DateTimeKind.Utc) : null;
        }

        public abstract string Title { get; }

        /// <summary>
        /// Each subclass returns whether the service accepted the save.
        /// </summary>
        public abstract Task<bool> SaveAsync();
    }
}
