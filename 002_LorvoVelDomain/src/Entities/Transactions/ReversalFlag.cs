/*
 * Defines the three reversal states as shared instances with the "SYS" control code; unlike the
 * other lookups here, each gives its own one-letter Code (N, Y or A) to the base.
 */
using LorvoVel.Domain.Entities.Base;

namespace LorvoVel.Domain.Entities.Transactions;

public record ReversalFlag(int Id, string Name, string Code, string OrgControlCode) : LookupEntityBase(Id, Name, Code, OrgControlCode), IEquatable<ReversalFlag>
{
    public static readonly ReversalFlag NotReversed = new ReversalFlag(1, "Not Reversed", "N", "SYS");
    public static readonly ReversalFlag Reversed = new ReversalFlag(2, "Reversed", "Y", "SYS");
    public static readonly ReversalFlag ReversedPriorYear = new ReversalFlag(3, "Reversed Prior Year", "A", "SYS");

    protected override Type EqualityContract => typeof(ReversalFlag);
}
