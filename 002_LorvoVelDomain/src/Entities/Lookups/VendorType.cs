/*
 * Defines the storage vendor kinds as lookup records that can be enabled or disabled and that
 * expose a collection of named parties. The constructor never sets that collection, so Parties is
 * null on the static instances until assigned.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.NamedParties;

using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups
{
  public record VendorType : LookupEntityWithEnable, IAuditableEntity
  {
    public VendorType(int Id, string Name, bool Enabled = true)
      : base(Id, Name, Enabled, DefaultCode, "SYS")
    {
    }

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICollection<NamedParty> _namedParties;

    public ICollection<NamedParty> Parties
    {
      get => _namedParties;
      set => _namedParties = value;
    }

    /// <summary>
    /// Unpacks the id, name and enabled flag; for example, OnSiteStorage gives 1, "On-Site Storage"
    /// and true.
    /// </summary>
    public void Deconstruct(out int Id, out string Name, out bool Enabled)
    {
      Id = this.Id;
      Name = this.Name;
      Enabled = this.Enabled;
    }

    static public readonly VendorType OnSiteStorage = new(1, "On-Site Storage", true);
    static public readonly VendorType ElevatorStorage = new(2, "Elevator Storage", true);
    static public readonly VendorType DummyType = new(3, "Dummy Type", true);
  }
}
