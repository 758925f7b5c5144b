/*
 * Result of screening a named party against the sanctions (OFAC) list for an account. A failed
 * screening blocks the party until someone overrides it with a reason; owners and farm operators
 * point to the screening that cleared them.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.NamedParties;

namespace LorvoVel.Domain.Entities.Accounts;

public class OFACAccountInfo : DomainEntityBase
{
    private OFACAccountInfo() { } // EF

    public OFACAccountInfo(int namedPartyId, int? accountId, bool isError, string errorMessage, string details, bool isForCheck = false)
    {
        NamedPartyId = namedPartyId;
        AccountId = accountId;
        IsError = isError;
        ErrorMessage = errorMessage;
        Details = details;
        IsForCheck = isForCheck;
    }

    public int NamedPartyId { get; private set; }
    public NamedParty NamedParty { get; private set; }
    public int? AccountId { get; private set; }
    public bool IsError { get; private set; }
    public string ErrorMessage { get; private set; }
    public string Details { get; private set; }

    /// <summary>
    /// Set when the screening was run for a check payee rather than for an account party.
    /// </summary>
    public bool IsForCheck { get; private set; }

    public bool IsOverridden { get; private set; }
    public string OverrideMessage { get; private set; }

    /// <summary>
    /// Clears a failed screening for use, keeping the reason; the error itself stays recorded.
    /// </summary>
    public void Override(string overrideMessage)
    {
        IsOverridden = true;
        OverrideMessage = overrideMessage;
    }
}
