/*
 * Holds an application user: personal and organization names, contact details, group and
 * department membership, an optional link to a named party, and an enabled flag. Most identity
 * setters are private, so changes go through the constructor, Update, SetStatus, SetNamedPartyId
 * or UpdateNamedPartyRelatedInformation. UpdateNamedPartyRelatedInformation requires the link to
 * be set first. Name and the other name helpers choose between the display, personal and
 * organization names, and the audit interface reports the user under Name.
 */
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Ticklers;
using LorvoVel.Domain.Exceptions;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Users;

public class User : DepartmentEntityBase, IAuditableEntity
{
    private readonly ICollection<Tickler> _recievedTicklers = new HashSet<Tickler>();
    public ICollection<string> AdditionalTrackedProperties { get; }

    public User(string firstName, string lastName, string orgName, 
    string initials, string phone, string email, 
    int userGroupId, int departmentId, 
    int? namedPartyId, bool isEnabled, bool isClosedAccount = false)
    {
        FirstName = firstName;
        LastName = lastName;
        OrganizationName = orgName;
        Initials = initials;
        Phone = phone;
        Email = email;
        UserGroupId = userGroupId;
        DepartmentId = departmentId;
        NamedPartyId = namedPartyId;
        IsEnabled = isEnabled;
        IsClosedAccount = isClosedAccount;
    }

    private User()
    {
        // EF Constructor
    }

    public string FirstName { get; private set; }
    public string LastName { get; private set; }
    public string OrganizationName { get; set; }
    public string DisplayName { get; set; }

    /// <summary>
    /// Uses DisplayName if it is non-empty. Otherwise it returns "Last First" when OrganizationName
    /// is empty, and OrganizationName when it is not. Example: with no display name, no
    /// organization, First "Ann" and Last "Lee", the result is "Lee Ann". With only a first name,
    /// Trim removes the leading space.
    /// </summary>
    public string Name => !string.IsNullOrEmpty(DisplayName) ? DisplayName : string.IsNullOrEmpty(OrganizationName) ? $"{LastName} {FirstName}".Trim() : OrganizationName;

    public string PersonalName => $"{FirstName} {LastName}".Trim();

    /// <summary>
    /// Prefers "First Last". When both names are empty or blank, the trimmed text is empty, so
    /// OrganizationName is returned instead, and that may be null.
    /// </summary>
    public string GetPersonalOrOrganizationName()
    {
        var pn = $"{FirstName} {LastName}".Trim();
        return string.IsNullOrWhiteSpace(pn) ? OrganizationName : pn;
    }

    public string Email { get; private set; }
    public string Initials { get; private set; }
    public string Phone { get; private set; }
    public int UserGroupId { get; private set; }
    public virtual UserGroup UserGroup { get; }
    
    public int? NamedPartyId { get; private set; }
    public NamedParty NamedParty { get; }

    public bool IsClosedAccount { get; private set; }
    public DateTime? LastActiveDate { get; set; }

    public bool IsEnabled { get; private set; }

    /// <summary>
    /// Each read copies the backing set into a new read-only list. Callers get a snapshot and
    /// cannot add or remove ticklers through it.
    /// </summary>
    public IReadOnlyCollection<Tickler> RecievedTicklers => _recievedTicklers.ToList().AsReadOnly();

    public void SetStatus(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }

    /// <summary>
    /// Replaces the names, contact details, group, department, link and enabled state in one call.
    /// DisplayName, IsClosedAccount and LastActiveDate stay unchanged.
    /// </summary>
    public void Update(string firstName, string lastName, string orgName, string initials, string phone, string email, int userGroupId,
        int departmentId, int? namedPartyId, bool isEnabled)
    {
        FirstName = firstName;
        LastName = lastName;
        OrganizationName = orgName;
        Initials = initials;
        Phone = phone;
        Email = email;
        UserGroupId = userGroupId;
        DepartmentId = departmentId;
        NamedPartyId = namedPartyId;
        IsEnabled = isEnabled;
    }

    public void SetNamedPartyId(int? namedPartyId) => NamedPartyId = namedPartyId;

    /// <summary>
    /// Throws DomainException when NamedPartyId is null or points at a different party, because
    /// comparing a null int? with the id counts as not equal. Null names, email and mobile phone
    /// values become empty strings.
    /// </summary>
    public void UpdateNamedPartyRelatedInformation(NamedParty namedParty)
    {
        if (NamedPartyId != namedParty.Id) throw new DomainException("User has no or another link to Named Party");

        FirstName = namedParty.FirstName ?? string.Empty;
        LastName = namedParty.LastName ?? string.Empty;
        OrganizationName = namedParty.OrgName ?? string.Empty;
        Email = namedParty.Email ?? string.Empty;
        Phone = namedParty.MobilePhone ?? string.Empty;
    }

    /// <summary>
    /// Returns false when UserGroup is not loaded, because the null-conditional gives null. The
    /// name match is exact and case-sensitive.
    /// </summary>
    public bool IsCustomerPortalUser => UserGroup?.Name == "Customer";

    #region IAuditableEntity

    int? IAuditableEntity.AccountId => null;
    int? IAuditableEntity.FarmId => null;
    string IAuditableEntity.Name => "User";
    string IAuditableEntity.EntityName => Name;
    int? IAuditableEntity.GLAccountId => null;

    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

    #endregion
}
