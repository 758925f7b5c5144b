/*
 * Models one grain inventory movement for a security on an account and farm, built through static
 * factories that pick the inventory switch for the kind of movement. ForAddActual and ForAdjust
 * start from an Asset and a caller-supplied sequence and leave Amount and Price at zero. ForSettle
 * copies money, dates and quantities from a ledger Transaction and its Commitment. Reverse changes
 * an existing row in place, and the audit members expose account and farm but never a GL account.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Assets;
using LorvoVel.Domain.Entities.Base;
using LorvoVel.Domain.Entities.Commitment;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Org;
using LorvoVel.Domain.Entities.Securities;
using LorvoVel.Shared.Extensions;
using LorvoVel.Domain.Extensions;

namespace LorvoVel.Domain.Entities.Transactions;

#nullable enable

    public class InventoryTransaction : DepartmentEntityBase, IHasAccountEntity, IHasFarmEntity, IAuditableEntity
    {
        public ICollection<string>? AdditionalTrackedProperties { get; } = null!;
        /// <summary>
        /// Public construction always requires a department id; the parameterless constructor is
        /// private, so other code cannot create a row without one.
        /// </summary>
        public InventoryTransaction(int departmentId) => DepartmentId = departmentId;
        private InventoryTransaction()
        {

        }

        public int Sequence { get; set; }

        public int SecurityId { get; set; }

        public int? CommitmentId { get; set; }
        public Commitment.Commitment? Commitment { get; set; }

        /// <summary>
        /// Security, Account and Farm have no setter, so code outside this class can only link them
        /// through the id properties.
        /// </summary>
        public Security? Security { get; }

        public int AccountId { get; set; }

        public Account? Account { get; }
        public int FarmId { get; set; }

        public Farm? Farm { get; }

        /// <summary>
        /// Initialized to null! so the compiler accepts it; every factory assigns it, and ForSettle
        /// turns a null source description into an empty string.
        /// </summary>
        public string Description { get; set; } = null!;
        public decimal Amount { get; set; }

        public int? VendorId { get; set; }

        public NamedParty? Vendor { get; set; }

        public int? ElevatorId { get; set; }

        public NamedParty? Elevator { get; set; }

        public int? LocationId { get; set; }

        public NamedParty? Location { get; set; }

        public int? DeliveryLocationId { get; set; }

        public NamedParty? DeliveryLocation { get; set; }

        public decimal Discount { get; set; }
        
        public string DiscountDescription { get; set; } = null!;
        
        public decimal Premium { get; set; }

        public string PremiumDescription { get; set; } = null!;

        public string GrossSaleDescription { get; set; } = null!;

        public int InventorySwitchId { get; set; }

        public InventorySwitch InventorySwitch { get; set; } = null!;

        public bool Statement { get; set; }

        public int UserId { get; set; }

        public decimal Price { get; set; }

        public decimal Units { get; set; }

        public DateTime? PostDate { get; set; }

        public DateTime EffectiveDate { get; set; }

        public DateTime? DeliveryDate { get; set; }

        public DateTime? SaleDate { get; set; }

        public DateTime? PayDay { get; set; }

        string IAuditableEntity.Name => "InventoryTransaction";

        int? IAuditableEntity.AccountId => AccountId;

        int? IAuditableEntity.FarmId => FarmId;

        int? IAuditableEntity.GLAccountId => default;

        /// <summary>
        /// Audit details are the primitive property values of this row, gathered by an extension
        /// method.
        /// </summary>
        IDictionary<string, object?> IAuditableEntity.GetDetails() => this.GetPrimitiveProperties();

        /// <summary>
        /// Records bushels counted into inventory for an asset. Units takes the bushel count as
        /// given, and FarmId is read through Required().Value.
        /// </summary>
        public static InventoryTransaction ForAddActual(int departmentId, Asset asset, decimal bushels, int sequence)
        {
            var transaction = new InventoryTransaction(departmentId)
            {
                AccountId = asset.AccountId,
                Amount = decimal.Zero,
                Description = "GRAIN INVENTORY ENTRY",
                Sequence = sequence,
                FarmId =  asset.FarmId.Required().Value,
                InventorySwitchId = InventorySwitch.Added.Id,
                LocationId = asset.LocationId,
                Price = decimal.Zero,
                SecurityId = asset.SecurityId,
                Statement = true,
                Units = bushels,
            };

            return transaction;
        }

        public static InventoryTransaction ForAdjust(int departmentId, Asset asset, decimal adjustment, string? description, int sequence)
        {
            // A positive adjustment is an Increase; zero or negative is a Decrease, so a zero
            // adjustment becomes a Decrease of zero units.
            var inventorySwitch = adjustment > decimal.Zero ? InventorySwitch.Increase.Id : InventorySwitch.Decrease.Id;
            // The caller's text follows a fixed prefix, and a null description leaves the prefix
            // followed by a space. For example, adjustment -12.5 with "shrink" gives Decrease,
            // description "GRAIN INVENTORY DECREASE shrink" and Units 12.5.
            description = inventorySwitch == InventorySwitch.Increase.Id ? $"GRAIN INVENTORY INCREASE {description}" : $"GRAIN INVENTORY DECREASE {description}";

            _ = asset.FarmId.Required();

            // Units stores only the magnitude and the direction lives in InventorySwitchId, so
            // readers must combine the two to get a signed quantity.
            var transaction = new InventoryTransaction(departmentId)
            {
                AccountId = asset.AccountId,
                Amount = decimal.Zero,
                Description = description,
                InventorySwitchId = inventorySwitch,
                Sequence = sequence,
                FarmId = asset.FarmId.Required().Value,
                LocationId = asset.LocationId,
                Price = decimal.Zero,
                SecurityId = asset.SecurityId,
                Statement = true,
                Units = Math.Abs(adjustment),
            };

            return transaction;
        }

        /// <summary>
        /// Builds the Sale row for a settled commitment. Account, description, amount, sequence and
        /// effective date come from the ledger transaction; security, farm, locations, elevator,
        /// bushels, price and dates come from the commitment. Discount, premium and gross sale text
        /// are passed in.
        /// </summary>
        public static InventoryTransaction ForSettle(Transaction transaction, Commitment.Commitment commitment, decimal discount, string discountDescription, decimal premium, string premiumDescription, string grossSaleDescription)
        {
            // transaction.DepartmentId must have a value, since .Value is read directly.
            var result = new InventoryTransaction(transaction.DepartmentId.Value)
            {
                AccountId = transaction.AccountId,
                Description = transaction.Description ?? string.Empty,
                InventorySwitchId = InventorySwitch.Sale.Id,
                VendorId = commitment.DeliveryLocationId,
                Amount = transaction.Amount,
                Sequence = transaction.Sequence,
                SecurityId = commitment.SecurityId,
                FarmId = commitment.FarmId,
                LocationId = commitment.LocationId,
                DeliveryLocationId = commitment.DeliveryLocationId,
                Discount = discount,
                DiscountDescription = discountDescription,
                Premium = premium,
                PremiumDescription = premiumDescription,
                GrossSaleDescription = grossSaleDescription,
                PayDay = commitment.PayDate,
                Units = commitment.Bushels,
                Price = commitment.Price,
                EffectiveDate = transaction.EffectiveDate,
                SaleDate = commitment.SaleDate,
                DeliveryDate = commitment.DeliveryMonth,
                CommitmentId = commitment.Id,
                ElevatorId = commitment.ElevatorId,
                Statement = true
            };

            return result;
        }

        /// <summary>
        /// Marks this existing row as a reversal in place and clears Statement; no offsetting row
        /// is created, and quantities, amounts and dates stay unchanged.
        /// </summary>
        public void Reverse()
        {
            InventorySwitchId = InventorySwitch.Reversal.Id;
            Statement = false;
        }
    }
