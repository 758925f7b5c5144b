/*
 * Models a party (a person or an organization) together with its contact data, status and the
 * roles it plays. Private hash sets back every role collection, and the public properties hand out
 * read-only copies of them. Party types are kept in step with the vendor-type, owner,
 * interested-party and farm-operator collections: the Add, Assign, Remove and UnAssign methods add
 * a party type when its first member arrives and drop it when its last member leaves. Status
 * changes go through the public _statusId field. The explicit IAuditableEntity members supply
 * audit names and details.
 */
namespace LorvoVel.Domain.Entities.NamedParties;

public class NamedParty : DomainEtlEntityBase, IHasInternalId, IAuditableEntity
{
    private readonly ICollection<NamedPartyVendorType> _vendorTypes = new HashSet<NamedPartyVendorType>();
    private readonly ICollection<NamedPartyType> _partyTypes = new HashSet<NamedPartyType>();
    private readonly ICollection<Owner> _owners = new HashSet<Owner>();
    private readonly ICollection<TaxableAcreage> _taxableAcreages = new HashSet<TaxableAcreage>();
    private readonly ICollection<InterestedParty> _interestedParties = new HashSet<InterestedParty>();
    private readonly ICollection<FarmOperator> _farmOperators = new HashSet<FarmOperator>();
    private readonly ICollection<OFACAccountInfo> _ofacAccountInfos = new HashSet<OFACAccountInfo>();

    private readonly ICollection<Tickler> _ticklers = new HashSet<Tickler>();

    /// <summary>
    /// Public field that holds the status id. The Set*Status methods and UpdateLastUsedDate change
    /// this field, not the Status navigation.
    /// </summary>
    public int? _statusId;

    /// <summary>
    /// Keeps only the digit characters, so "(555) 123-4567" becomes "5551234567". A null phone
    /// gives an empty string.
    /// </summary>
    private string MobilePhoneOnlyDigits => MobilePhone != null ? new string(MobilePhone.Where(char.IsDigit).ToArray()) : "";

    public List<Project> Projects { get; set; } = new();

    [StringLength(20)]
    public string FirstName { get; set; }

    [StringLength(20)]
    public string LastName { get; set; }

    [StringLength(40)]
    public string OrgName { get; set; }

    [StringLength(18)]
    public string ShortName { get; set; }

    [StringLength(40)]
    public string Name2 { get; set; }

    [StringLength(40)]
    public string Name3 { get; set; }

    [StringLength(40)]
    public string Name4 { get; set; }

    /// <summary>
    /// Uses OrgName when it has non-whitespace text. Otherwise it joins the first and last names
    /// with a space, which leaves a stray space if either name is null.
    /// </summary>
    public string FullName => !string.IsNullOrWhiteSpace(OrgName) ? OrgName : FirstName + " " + LastName;

    [StringLength(100)]
    public string Email { get; set; }

    public int? TaxFlagId { get; set; }

    public TaxFlag TaxFlag { get; set; }

    [StringLength(11)]
    public string TaxId { get; set; }

    public bool M1099 { get; set; }

    public Address Address { get; set; }

    [StringLength(20)]
    public string MobilePhone { get; set; }

    [StringLength(20)]
    public string BusinessPhone { get; set; }

    [StringLength(20)]
    public string HomePhone { get; set; }

    [StringLength(20)]
    public string FaxNumber { get; set; }

    public DateTimeOffset? DateOfBirth { get; set; }

    public DateTimeOffset? DateDeceased { get; private set; }

    [StringLength(60)]
    public string Notes { get; set; }

    public int? OperatorId { get; set; }

    public Operator Operator { get; set; }

    public int? CustomerPortalUserId { get; set; }

    public User CustomerPortalUser { get; init; }

    /// <summary>
    /// Each read copies the set into a new read-only list, so callers cannot change the backing
    /// collection through it.
    /// </summary>
    public IReadOnlyCollection<NamedPartyVendorType> VendorTypes => _vendorTypes.ToList().AsReadOnly();

    public PartyStatus Status { get; private set; }

    public DateTimeOffset? LastUsedDate { get; private set; }

    public PartyName PartyName => new(FirstName, LastName, OrgName);

    /// <summary>
    /// Tries three sources in order: EtlEntityId without its first two characters (e.g. "XY123"
    /// gives "123"), then InternalId, then the numeric Id.
    /// </summary>
    public string GetPartyId() =>
        !string.IsNullOrWhiteSpace(EtlEntityId) ? EtlEntityId.Substring(2) : !string.IsNullOrWhiteSpace(InternalId) ? InternalId : Id.ToString();

    /// <summary>
    /// Splits OrgControlCode on ';' and cuts the last two characters off each piece before joining
    /// with ", ". For example, "AB01;CD02" gives "AB, CD". Every piece needs at least two
    /// characters.
    /// </summary>
    public string GetVendorId() => !string.IsNullOrWhiteSpace(OrgControlCode)
        ? string.Join(", ", OrgControlCode.Split(";").Select(x => x[..^2]))
        : string.Empty;

    /// <summary>
    /// Used for lookup controls (we want to look up parties by name and mobile phone)
    /// </summary>
    public string PartyContactSearchValue
    {
        get
        {
            // Rebuilds the value from the current names on every read.
            var partyName = new PartyName(FirstName, LastName, OrgName);

            return partyName.OrganizationAndNameWithCommaInParentheses + " " + MobilePhone;
        }
        set => _partyContactSearchValue = value;
    }

    private string _partyContactSearchValue;

    public IReadOnlyCollection<NamedPartyType> PartyTypes => _partyTypes.ToList().AsReadOnly();

    public IReadOnlyCollection<Owner> Owners => _owners.ToList().AsReadOnly();

    public IReadOnlyCollection<InterestedParty> InterestedParties => _interestedParties.ToList().AsReadOnly();

    public IReadOnlyCollection<TaxableAcreage> TaxableAcreages => _taxableAcreages.ToList().AsReadOnly();

    public IReadOnlyCollection<FarmOperator> FarmOperators => _farmOperators.ToList().AsReadOnly();

    public IReadOnlyCollection<OFACAccountInfo> OFACAccountInfos => _ofacAccountInfos.ToList().AsReadOnly();
    
    public IReadOnlyCollection<Tickler> Ticklers => _ticklers.ToList().AsReadOnly();

    /// <summary>
    /// Stamps the current UTC time. It reactivates the party only when it is inactive, so a
    /// deceased status stays as it is.
    /// </summary>
    public void UpdateLastUsedDate()
    {
        LastUsedDate = DateTimeOffset.UtcNow;

        if (this._statusId == PartyStatus.InActive.Id)
            SetActiveStatus();
    }

    public void SetActiveStatus() =>
        _statusId = PartyStatus.Active.Id;

    public void SetInactiveStatus() =>
        _statusId = PartyStatus.InActive.Id;

    public void SetDeceasedStatus() => _statusId = PartyStatus.Deceased.Id;

    /// <summary>
    /// Sets the status only when the date goes from null to a value (deceased) or from a value to
    /// null (active). Replacing one date with another leaves the status unchanged. The check reads
    /// the old DateDeceased, so it must run before the assignment.
    /// </summary>
    public void SetDateDeceased(DateTimeOffset? dt)
    {
        if (DateDeceased == null && dt != null)
            SetDeceasedStatus();

        if (DateDeceased != null && dt == null)
            SetActiveStatus();
            
        DateDeceased = dt;
    }
    
    /// <summary>
    /// The first vendor type also adds the generic Vendor party type. After that, the vendor type's
    /// own mapped party type is added unless an entry with that id already exists.
    /// </summary>
    public void AddVendorType(VendorType vendorType)
    {
        if (!_vendorTypes.Any())
            _partyTypes.Add(new NamedPartyType(PartyType.Vendor));
        
        _vendorTypes.Add(new NamedPartyVendorType(vendorType));

        var partyType = PartyType.GetFrom(vendorType);
        
        if (_partyTypes.All(p => p.PartyTypeId != partyType.Id))
            _partyTypes.Add(new NamedPartyType(partyType));
    }
    
    public void AddVendorTypeRange(ICollection<VendorType> collection)
    {
        // Copies the input first, so the loop never enumerates a collection that might change
        // while it runs.
        var items = collection.ToList();
        foreach (var item in items) AddVendorType(item);
    }
    
    /// <summary>
    /// Returns false without changing anything when either the vendor-type entry or its mapped
    /// party-type entry is missing.
    /// </summary>
    public bool RemoveVendorType(VendorType vendorType)
    {
        var type = _vendorTypes.FirstOrDefault(vt => vt.VendorTypeId == vendorType.Id);
        var pType = _partyTypes.FirstOrDefault(pt => pt.PartyTypeId == PartyType.GetFrom(vendorType).Id);

        if (type == null || pType == null)
            return false;

        _vendorTypes.Remove(type);

        // Vendor types with ids above 3 share their mapped party type. It is removed only once no
        // vendor type above 3 is left. For example, with ids 4 and 5 present, removing 5 keeps the
        // party type and removing 4 afterwards drops it. Ids 3 and below remove their party type
        // right away.
        if (vendorType.Id > 3)
        {
            if (!_vendorTypes.Any(v => v.VendorTypeId > 3))
                _partyTypes.Remove(pType);
        }
        else
        {
            _partyTypes.Remove(pType);
        }

        // Once no vendor types remain, the generic Vendor party type goes too.
        if (!_vendorTypes.Any())
            _partyTypes.RemoveIfExists(x => x.PartyTypeId == PartyType.Vendor.Id);

        return true;
    }

    public void RemoveVendorTypeRange(ICollection<VendorType> collection)
    {
        var items = collection.ToList();
        foreach (var item in items) RemoveVendorType(item);
    }

    public void ClearVendors()
    {
        _vendorTypes.Clear();
        // Removes the vendor-related party types only; Owner, Interested Party and Operator follow
        // their own collections.
        foreach (var pt in LookupEntityBase.GetAllStatic<PartyType>().Except(new[] { PartyType.Owner, PartyType.InterestedParty, PartyType.Operator }))
        {
            _partyTypes.RemoveIfExists(x => x.PartyTypeId == pt.Id);
        }
    }
    
    /// <summary>
    /// Adds the party type only if no entry with the same id exists, so repeated calls leave one
    /// entry.
    /// </summary>
    public void AddPartyType(PartyType partyType) =>
        _partyTypes.AddIfMissing(new NamedPartyType(partyType), x =>
            x.PartyTypeId == partyType.Id);

    /// <summary>
    /// Makes sure the Owner party type exists, then records the owner. AssignInterestedParty and
    /// AssignFarmOperator follow the same steps for their own roles.
    /// </summary>
    public void AssignOwner(Owner owner)
    {
        _partyTypes.AddIfMissing(new NamedPartyType(PartyType.Owner), x =>
            x.PartyTypeId == PartyType.Owner.Id);

        _owners.Add(owner);
    }

    /// <summary>
    /// The Owner party type is dropped only when the last owner is removed. The UnAssign methods
    /// for interested parties and farm operators follow the same rule.
    /// </summary>
    public void UnAssignOwner(Owner owner)
    {
        _owners.Remove(owner);

        if (!_owners.Any())
        {
            _partyTypes.RemoveIfExists(x => x.PartyTypeId == PartyType.Owner.Id);
        }
    }
    
    public void AssignInterestedParty(InterestedParty interestedParty)
    {
        _partyTypes.AddIfMissing(new NamedPartyType(PartyType.InterestedParty), x =>
            x.PartyTypeId == PartyType.InterestedParty.Id);

        _interestedParties.Add(interestedParty);
    }

    public void UnAssignInterestedParty(InterestedParty interestedParty)
    {
        _interestedParties.Remove(interestedParty);

        if (!_interestedParties.Any())
        {
            _partyTypes.RemoveIfExists(x => x.PartyTypeId == PartyType.InterestedParty.Id);
        }
    }

    public void AssignFarmOperator(FarmOperator farmOperator)
    {
        _partyTypes.AddIfMissing(new NamedPartyType(PartyType.Operator), x =>
            x.PartyTypeId == PartyType.Operator.Id);

        _farmOperators.Add(farmOperator);
    }

    public void UnAssignFarmOperator(FarmOperator farmOperator)
    {
        _farmOperators.Remove(farmOperator);

        if (!_farmOperators.Any())
        {
            _partyTypes.RemoveIfExists(x => x.PartyTypeId == PartyType.Operator.Id);
        }
    }

    #region IAuditableEntity
    string IAuditableEntity.Name => "Party";

    /// <summary>
    /// Labels audit entries with the internal id and short name, separated by a space.
    /// </summary>
    string IAuditableEntity.EntityName => InternalId + " " + ShortName;

    int? IAuditableEntity.AccountId => null;

    int? IAuditableEntity.FarmId => null;

    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, object> IAuditableEntity.GetDetails()
    {
        // Starts from the primitive properties, then joins in the details of the Address owned
        // type under the name "Address".
        var d = this.GetPrimitiveProperties();
        AuditLogHelper.JoinOwnedTypeDetails(d, nameof(Address), Address);

        return d;
    }
    #endregion

    public ICollection<string> AdditionalTrackedProperties { get; } = null;
}
