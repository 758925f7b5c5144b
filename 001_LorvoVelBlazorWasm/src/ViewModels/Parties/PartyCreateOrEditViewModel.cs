/*
 * Holds the editable state of a party form and copies it to and from the shared party DTOs.
 * UpdateFrom loads a PartyOutDto into the properties and normalizes some values along the way.
 * UpdateTo writes the properties into a PartyDtoBase and resolves the country and state ids
 * against the Countries and States lookup lists. Reset clears the form by loading an empty
 * PartyOutDto, while derived classes supply the title, button visibility, OFAC results and
 * SaveAsync. Some setters keep related state in step: TaxFlagId refreshes TaxMask, and switching
 * AssignAsVendor off empties VendorTypeIds.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.ViewModels.Parties
{
    public abstract class PartyCreateOrEditViewModel
    {
        private bool _assignAsVendor = false;
        private int? _taxFlagId;
        private string _shortName;

        public abstract string Title { get; }
        public abstract bool IsSaveAndAnotherButtonHidden { get; }
        public abstract bool IsPartyIdHidden { get; }
        public abstract OFACResultsViewModel OFACResultsViewModel { get; set; }

        protected NamedPartyService NamedPartyService { get; init; }
        public Action OnOFACResultsUpdated { get; set; }

        public int Id { get; set; }
        public string InternalId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Name2 { get; set; }
        public string Name3 { get; set; }
        public string Name4 { get; set; }
        public string OrgName { get; set; }
        public string ShortName
        {
            get { return _shortName; }
            // The value is stored upper-cased with the invariant culture, so "abc" becomes "ABC",
            // and null stays null.
            set { _shortName = value?.ToUpperInvariant(); }
        }
        public string Email { get; set; }
        public IEnumerable<TaxFlagDto> TaxFlags { get; set; }
        public int? TaxFlagId
        {
            get { return _taxFlagId; }
            set
            {
                _taxFlagId = value;
                // TaxFlags must already be assigned, because Enumerable.FirstOrDefault throws on a
                // null source. TaxMask becomes null when the value is null or no flag has that id.
                TaxMask = TaxFlags.FirstOrDefault(i => i.Id == _taxFlagId)?.Mask;
            }
        }
        public string TaxId { get; set; }
        public string TaxMask { get; set; }
        public bool M1099 { get; set; }
        // Address
        public AddressViewModel Address { get; set; } = new AddressViewModel();
        public string ZipCode
        {
            get { return Address.ZipCode; }
            // Non-empty values are trimmed, so " 12345 " becomes "12345", while null and "" pass
            // through unchanged.
            set { Address.ZipCode = string.IsNullOrEmpty(value) ? value : value.Trim(); }
        }
        public List<LookupDto> Countries { get; set; }
        public List<LookupDto> States { get; set; }
        public string MobilePhone { get; set; }
        public string BusinessPhone { get; set; }
        public string HomePhone { get; set; }
        public string FaxNumber { get; set; }
        public DateTime? DateOfBirthDate { get; set; }
        public DateTime? DateDeceasedDate { get; set; }
        public IEnumerable<LookupWithEnableDto> AllProjects { get; set; }
        public List<int> ProjectIds { get; set; }
        public string Notes { get; set; }
        //Vendor Types
        public bool AssignAsVendor
        {
            get { return _assignAsVendor; }
            set
            {
                _assignAsVendor = value;
                // Turning vendor assignment off swaps in a new empty list, so UpdateTo then sends
                // no vendor types. Turning it on leaves the existing list untouched.
                if (!_assignAsVendor)
                {
                    VendorTypeIds = new();
                }
            }
        }
        public IEnumerable<LookupWithEnableDto> AllVendorTypes { get; set; }
        public List<int> VendorTypeIds { get; set; }
        // Operator
        public OperatorViewModel Operator { get; set; }
        // Record Status
        public int StatusId { get; set; }
        // Date Format
        public string DateFormat { get; set; }

        //Constructor
        protected PartyCreateOrEditViewModel(NamedPartyService namedPartyService)
        {
            // The lists and Operator are created here so form bindings have objects to work with
            // before UpdateFrom runs.
            NamedPartyService = namedPartyService;
            ProjectIds = new();
            VendorTypeIds = new();
            Operator = new();
        }

        public virtual void Reset()
        {
            // Clearing reuses the same loading path as editing, so every field goes back to
            // whatever a default PartyOutDto holds.
            UpdateFrom(new PartyOutDto());
        }

        public void UpdateFrom(PartyOutDto partyOutDto)
        {
            Id = partyOutDto.Id;
            InternalId = partyOutDto.InternalId;
            FirstName = partyOutDto.FirstName;
            LastName = partyOutDto.LastName;
            OrgName = partyOutDto.OrgName;
            ShortName = partyOutDto.ShortName;
            Email = partyOutDto.Email;
            // This goes through the TaxFlagId setter, so TaxFlags must be loaded before any call
            // to UpdateFrom, including one made through Reset.
            TaxFlagId = partyOutDto.TaxFlagId;
            TaxId = partyOutDto.TaxId;
            M1099 = partyOutDto.M1099;
            Name2 = partyOutDto.Name2;
            Name3 = partyOutDto.Name3;
            Name4 = partyOutDto.Name4;

            // When the DTO has no address, each of these lines yields null, which clears the
            // address fields.
            Address.CountryId = partyOutDto.Address?.Country?.Id;
            Address.AddressLine1 = partyOutDto.Address?.AddressLine1;
            Address.AddressLine2 = partyOutDto.Address?.AddressLine2;
            Address.AddressLine3 = partyOutDto.Address?.AddressLine3;
            Address.City = partyOutDto.Address?.City;
            Address.StateId = partyOutDto.Address?.State?.Id;
            // This writes to Address directly rather than through the ZipCode property, so a
            // loaded zip code is not trimmed.
            Address.ZipCode = partyOutDto.Address?.ZipCode;
            Address.Province = partyOutDto.Address?.Province;
            Address.PostalCode = partyOutDto.Address?.PostalCode;

            // Only the mobile number is normalized: hyphens are removed and the result is trimmed,
            // so "555-123-4567 " becomes "5551234567".
            MobilePhone = partyOutDto.MobilePhone?.Replace("-", "").Trim();
            BusinessPhone = partyOutDto.BusinessPhone;
            HomePhone = partyOutDto.HomePhone;
            FaxNumber = partyOutDto.FaxNumber;
            // The DTO's list object itself is assigned, so the form and the DTO share the same
            // list.
            ProjectIds = partyOutDto.ProjectIds;
            Notes = partyOutDto.Notes;
            VendorTypeIds = partyOutDto.VendorTypeIds;
            // This must run after VendorTypeIds is assigned. For an empty list the setter gets
            // false and replaces the list with a fresh empty one, and for a non-empty list the
            // loaded ids are kept.
            AssignAsVendor = partyOutDto.VendorTypeIds.Any();
            StatusId = partyOutDto.StatusId;
            DateOfBirthDate = ToDateTime(partyOutDto.DateOfBirth);
            DateDeceasedDate = ToDateTime(partyOutDto.DateDeceased);

            var partyOperator = partyOutDto.Operator;

            // When the DTO has an operator, its values are copied into the existing Operator
            // object. Otherwise the object is replaced, which clears anything left over from a
            // previously loaded party.
            if (partyOperator != null)
            {
                Operator.Nickname = partyOperator.Nickname;
                Operator.SpousesName = partyOperator.SpousesName;
                Operator.FinancialStatementDate = ToDateTime(partyOperator.FinancialStatementDate);
                Operator.HomeCounty = partyOperator.HomeCounty;
                Operator.HomeTownship = partyOperator.HomeTownship;
                Operator.HomeSection = partyOperator.HomeSection;
            }
            else
            {
                Operator = new();
            }
        }

        /// <summary>
        /// Derived classes call this from SaveAsync to fill the DTO they send.
        /// </summary>
        protected void UpdateTo(PartyDtoBase party)
        {
            party.FirstName = FirstName;
            party.LastName = LastName;
            party.OrgName = OrgName;
            party.ShortName = ShortName;
            party.Email = Email;
            party.TaxFlagId = TaxFlagId;
            party.TaxId = TaxId;
            party.M1099 = M1099;
            // Any existing Address on the target is reused rather than replaced.
            party.Address ??= new();
            // First throws InvalidOperationException when the selected id is missing, so Countries
            // must contain any chosen country.
            party.Address.Country = Address.CountryId.HasValue ? Countries.First(c => c.Id == Address.CountryId) : null;
            party.Address.CountryId = Address.CountryId;
            party.Address.AddressLine1 = Address.AddressLine1;
            party.Address.AddressLine2 = Address.AddressLine2;
            party.Address.AddressLine3 = Address.AddressLine3;
            party.Address.City = Address.City;
            // The same rule applies here: States must contain any chosen state id.
            party.Address.State = Address.StateId.HasValue ? States.First(s => s.Id == Address.StateId) : null;
            party.Address.StateId = Address.StateId;
            party.Address.ZipCode = Address.ZipCode;
            party.Address.Province = Address.Province;
            party.Address.PostalCode = Address.PostalCode;
            party.MobilePhone = MobilePhone;
            party.BusinessPhone = BusinessPhone;
            party.HomePhone = HomePhone;
            party.FaxNumber = FaxNumber;
            party.DateOfBirth = ToDateTimeOffset(DateOfBirthDate);
            party.DateDeceased = ToDateTimeOffset(DateDeceasedDate);
            party.ProjectIds = ProjectIds;
            party.Notes = Notes;
            party.VendorTypeIds = VendorTypeIds;
            party.StatusId = StatusId;
            party.Name2 = Name2;
            party.Name3 = Name3;
            party.Name4 = Name4;

            // When Operator.HasValue is false, the operator is sent as null rather than as an
            // empty object.
            if (!Operator.HasValue)
            {
                party.Operator = null;
            }
            else
            {
                party.Operator ??= new();
                party.Operator.Nickname = Operator.Nickname;
                party.Operator.SpousesName = Operator.SpousesName;
                party.Operator.FinancialStatementDate = ToDateTimeOffset(Operator.FinancialStatementDate);
                party.Operator.HomeCounty = Operator.HomeCounty;
                party.Operator.HomeTownship = Operator.HomeTownship;
                party.Operator.HomeSection = Operator.HomeSection;
            }
        }

        public abstract Task<bool> SaveAsync();

        private DateTime? ToDateTime(DateTimeOffset? date)
        {
            // The offset value is converted to the local clock time, which is what the date inputs
            // show.
            return date?.LocalDateTime;
        }

        private DateTimeOffset? ToDateTimeOffset(DateTime? date)
        {
            // The date is marked Local, so the implicit conversion gives it the local zone's
            // offset; for example, an Unspecified date gains the local offset rather than UTC.
            return date.HasValue ? DateTime.SpecifyKind(date.Value, DateTimeKind.Local) : null;
        }
    }
}
