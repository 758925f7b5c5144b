/*
 * Represents a holding of units in a security, with its total cost, owning account, optional farm
 * and location, and purchase date. It reports these to auditing through IAuditableEntity, and
 * SellUnits reduces cost and units together.
 */
using System.Text.Json.Serialization;

using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Securities;

using LorvoVel.Shared.Converters;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.Domain.Entities.Assets;

public class Asset : DomainEntityBase, IAuditableEntity
{
    public int DepartmentId { get; set; }

    public int AccountId { get; set; }
    public Account Account { get; set; } = null!;

    public decimal Cost { get; set; }

    public int? FarmId { get; set; }
    public Farm? Farm { get; set; }

    public int? LocationId { get; set; }
    public NamedParty? Location { get; set; }

    public decimal NumberOfUnits { get; set; }

    [JsonConverter(typeof(DateOnlyJsonConverter))]
    public DateOnly PurchaseDate { get; set; }

    public int SecurityId { get; set; }
    public Security Security { get; set; } = null!;

    public int? TransactionSequence { get; set; }

    /// <summary>
    /// Removes units at the average cost per unit and returns the cost taken off. For example, a
    /// Cost of 100 over 4 units gives 25 per unit, so selling 1 unit returns 25 and leaves a Cost
    /// of 75 and 3 units. A NumberOfUnits of zero makes the decimal division throw
    /// DivideByZeroException.
    /// </summary>
    public decimal SellUnits(decimal unitsToSell)
    {
        decimal unitCost = Cost / NumberOfUnits;
        decimal amountToRemove = unitCost * unitsToSell;

        Cost -= amountToRemove;
        NumberOfUnits -= unitsToSell;

        return amountToRemove;
    }

    #region Implementation of IAuditableEntity
    string IAuditableEntity.Name => "Asset";
    int? IAuditableEntity.AccountId => AccountId;
    int? IAuditableEntity.FarmId => FarmId;
    int? IAuditableEntity.DepartmentId => DepartmentId;
    /// <summary>
    /// An asset has no GL account, so the audit view reports none.
    /// </summary>
    int? IAuditableEntity.GLAccountId => null;
    IDictionary<string, object> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();
    public ICollection<string>? AdditionalTrackedProperties { get; } = null;
    #endregion
}
