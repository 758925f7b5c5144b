/*
 * Statement detail levels each carry a one-letter code and the system owner code. Both (id 3, "B")
 * is a separate entry rather than a mix of Detail and Summary, so checks for either must match it
 * explicitly.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Lookups;

/// <summary>
/// This class is used to  describe the type of activity that occurred on the account such as payment of interest
/// or if there is only a ending balance.
/// </summary>

public record InvestmentStatementType(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode), IEquatable<InvestmentStatementType>
{
    public static readonly InvestmentStatementType Detail = new(1, "Detail", "D", Const.SYS);
    public static readonly InvestmentStatementType Summary = new(2, "Summary", "S", Const.SYS);
    public static readonly InvestmentStatementType Both = new(3, "Both", "B", Const.SYS);
}
