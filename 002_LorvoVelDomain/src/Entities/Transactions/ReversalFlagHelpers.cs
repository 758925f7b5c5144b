/*
 * Maps stored reversal flag ids to ReversalFlag; ids other than 2 and 3 mean NotReversed.
 */
namespace LorvoVel.Domain.Entities.Transactions;

public static class ReversalFlagHelpers
{
	public static ReversalFlag GetReversalFlag(int id)
	{
		return id switch
		{
			2 => ReversalFlag.Reversed,
			3 => ReversalFlag.ReversedPriorYear,
			_ => ReversalFlag.NotReversed,
		};
	}
}
