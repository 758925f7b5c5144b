/*
 * Defines eight predefined, enabled project lookups with ids 1 to 8, each able to hold a
 * collection of NamedParty contacts.
 */
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.NamedParties;
using System.Diagnostics;

namespace LorvoVel.Domain.Entities.Lookups;

public record Project : LookupEntityWithEnable, IAuditableEntity
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private ICollection<NamedParty> _parties;

    public static readonly Project Agi = new(1, "AGI");
    public static readonly Project Budget = new(2, "Budget");
    public static readonly Project ChristmasCard = new(3, "Christmas Card");
    public static readonly Project CropPlanMap = new(4, "Crop Plan/Map");
    public static readonly Project DistributionMethodInfo = new(5, "Distribution Method/Info");
    public static readonly Project FarmVisit = new(6, "Farm Visit");
    public static readonly Project HarvestReport = new(7, "Harvest Report");
    public static readonly Project PlotDay = new(8, "Plot Day");

    /// <summary>
    /// The constructor never assigns _parties, so Parties is null on the static instances until a
    /// caller sets it.
    /// </summary>
    public ICollection<NamedParty> Parties { get => _parties; set => _parties = value; }

    public Project(int Id, string Name, bool Enabled = true) : base(Id, Name, Enabled)
    {
    }

    /// <summary>
    /// Lets callers write var (id, name, enabled) = Project.Budget; for Budget this yields 2,
    /// "Budget" and true.
    /// </summary>
    public void Deconstruct(out int Id, out string Name, out bool Enabled)
    {
        Id = this.Id;
        Name = this.Name;
        Enabled = this.Enabled;
    }
}
