/*
 * Defines the two tax ID kinds, each a lookup record with an id, a name, a one-letter code, the
 * "SYS" org-control value and an input mask. Business uses a 2-7 digit grouping and Personal a
 * 3-2-4 grouping.
 */
using LorvoVel.Domain.Entities.Base;

using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups
{
  public record TaxFlag : LookupEntityBase
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _mask;

    public TaxFlag(
      int id,
      string name,
      string mask,
      string code,
      string orgControlCode)
      : base(id, name, code, orgControlCode)
    {
      Mask = mask;
    }

    public string Mask
    {
      get => _mask;
      set => _mask = value;
    }

    static public readonly TaxFlag Business = new(1, "Business", "00-0000000", "B", "SYS");
    static public readonly TaxFlag Personal = new(2, "Personal", "000-00-0000", "P", "SYS");
  }
}
