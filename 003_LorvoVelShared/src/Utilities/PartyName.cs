using LorvoVel.Shared.Dtos;

namespace LorvoVel.Shared.Utilities;

/// <summary>
/// The name of a named party, a person (first and last name), an organisation, or both, in the
/// forms the screens show.
/// </summary>
public class PartyName
{
    public PartyName(string firstName, string lastName, string orgName)
    {
        FirstName = firstName?.Trim();
        LastName = lastName?.Trim();
        OrgName = orgName?.Trim();
    }

    public PartyName(PartyDtoBase party) : this(party?.FirstName, party?.LastName, party?.OrgName)
    {
    }

    public string FirstName { get; }
    public string LastName { get; }
    public string OrgName { get; }

    /// <summary>
    /// "Last, First", or the one of the two that is given.
    /// </summary>
    public string NameWithComma => string.Join(", ", new[] { LastName, FirstName }.Where(n => !string.IsNullOrEmpty(n)));

    /// <summary>
    /// The organisation where there is one, else "Last, First".
    /// </summary>
    public string OrganizationOrNameWithComma => string.IsNullOrEmpty(OrgName) ? NameWithComma : OrgName;

    /// <summary>
    /// "Organisation (Last, First)" where both are given, else the one that is.
    /// </summary>
    public string OrganizationAndNameWithCommaInParentheses =>
        string.IsNullOrEmpty(OrgName) ? NameWithComma
        : NameWithComma.Length == 0 ? OrgName
        : $"{OrgName} ({NameWithComma})";

    /// <summary>
    /// "First Last", or the one of the two that is given.
    /// </summary>
    public string Name => string.Join(" ", new[] { FirstName, LastName }.Where(n => !string.IsNullOrEmpty(n)));

    /// <summary>
    /// The organisation where there is one, else "First Last".
    /// </summary>
    public string OrganizationOrName => string.IsNullOrEmpty(OrgName) ? Name : OrgName;

    /// <summary>
    /// "Organisation (First Last)" where both are given, else the one that is.
    /// </summary>
    public string OrganizationAndNameInParentheses =>
        string.IsNullOrEmpty(OrgName) ? Name : Name.Length == 0 ? OrgName : $"{OrgName} ({Name})";

    public override string ToString() => OrganizationAndNameWithCommaInParentheses;
}
