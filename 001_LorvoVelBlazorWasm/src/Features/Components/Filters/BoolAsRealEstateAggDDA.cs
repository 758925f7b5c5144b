/*
 * A choice of the check register's account type filter: true is a real estate account, false an
 * agricultural DDA account.
 */
using LorvoVel.BlazorWasm.Shared.Components.Filters;

namespace LorvoVel.BlazorWasm.Features.Components.Filters;

public class BoolAsRealEstateAggDDA : BoolAsYesNo
{
    public BoolAsRealEstateAggDDA(bool value) : base(value) { }

    public override string ToString() => Value == true ? "Real Estate" : "Agg DDA";
}
