/*
 * Output variant of the account record: its id, internal number, status and the records that
 * belong to it.
 */
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using LorvoVel.Shared.Dtos.Tickler;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.Shared.Dtos.AccountDtos;

/// <summary>
/// Adds the id, the internal number, expanded lookups and child records to the base fields. The
/// base's id properties stay alongside their expanded objects.
/// </summary>
public class AccountOutDto : AccountBaseDto
{
    public int Id { get; set; }
    public string InternalId { get; set; }
    public LookupDto AccountStatus { get; set; }
    /// <summary>
    /// Each child collection starts as an empty list and not null, so code can enumerate it without
    /// a null check when nothing is assigned.
    /// </summary>
    public ICollection<FarmOutDto> Farms { get; set; } = new List<FarmOutDto>();
    /// <summary>
    /// Draft is -1, before the first wizard step. After that the value is the step index, from 0
    /// for Details to 8 for Review. BasicInformation, Operators and TaxableAcreages are the same
    /// values as 0, 4 and 5, so they never add states.
    /// </summary>
    public AccountCreateState AccountCreateState { get; set; }
    /// <summary>
    /// This is not initialised, so it is null unless the producer sets it.
    /// </summary>
    public AccountCashBalanceDto CashBalance { get; set; }
    public BankDto Department { get; set; }
    public SecurityOutDto Security { get; set; }
    public ICollection<OwnerOutDto> Owners { get; set; } = new List<OwnerOutDto>();
    public ICollection<InterestedPartyOutDto> InterestedParties { get; set; } = new List<InterestedPartyOutDto>();
    public ICollection<TaxableAcreageOutDto> TaxableAcreages { get; set; } = new List<TaxableAcreageOutDto>();
    public ICollection<TicklerOutDto> Ticklers { get; set; } = new List<TicklerOutDto>();
    public UserOutDto AccountOfficer { get; set; }
    public LookupDto AccountType { get; set; }
    public LookupDto InvestmentPower { get; set; }
    public LookupDto InvestmentStatementType { get; set; }
    public decimal? FeeRate { get; set; }
    public LookupDto OpenReason { get; set; }
    public LookupDto CloseReason { get; set; }
}
