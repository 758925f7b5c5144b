/*
 * A positional record in which each constructor parameter becomes a read-only property.
 */
namespace LorvoVel.BlazorWasm.Features.Export1099.ViewModels;

public record Export1099Item(string RcpTin, string Name, string AddressLine1, string AddressLine2, string City, string State, string Zip, string Country, string RcpAccount, decimal Amount)
{
    /// <summary>
    /// Computed on each read, so it has no backing field and no effect on record equality.
    /// </summary>
    public string Blank => string.Empty;
};
