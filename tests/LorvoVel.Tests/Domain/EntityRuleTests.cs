/*
 * Unit checks of domain entities with no host or database: each test builds an entity in memory,
 * calls its rule methods and asserts on the resulting state, the domain events it raises or the
 * DomainException it throws. Events pile up in DomainEvents across calls, so later asserts pick
 * the newest one with Last or OfType rather than Single.
 */
using LorvoVel.Domain.Entities.Accounts;
using LorvoVel.Domain.Entities.Farms;
using LorvoVel.Domain.Entities.Lookups;
using LorvoVel.Domain.Entities.NamedParties;
using LorvoVel.Domain.Entities.Transactions;
using LorvoVel.Domain.Events.Accounts;
using LorvoVel.Domain.Events.Farms;
using LorvoVel.Domain.Exceptions;
using LorvoVel.Shared.Dtos.AccountDtos;

namespace LorvoVel.Tests.Domain;

public class EntityRuleTests
{
    /// <summary>
    /// Builds a farm through its full constructor with the short name "NF", which the short-name
    /// test compares against; constructing it raises the FarmCreatedEvent that test expects as the
    /// only event.
    /// </summary>
    private static Farm NewFarm() => new(1, "North Farm", "NF", "Story", 16, 100, 80, 1, 50000, DateTime.Today, null, "A1",
        3, null, new List<FarmFeature>(), null, null, DateTime.Today, 1, null, null, null, null, "", null, null, 7);

    [Fact]
    public void Account_creation_and_update_raise_their_events_with_the_state_before_the_change()
    {
        // Creating from the DTO opens the account and raises exactly one AccountCreatedEvent that
        // carries the same account instance.
        var account = Account.Create(new AccountCreateDto { DepartmentId = 1, AccountName = "Smith Trust", ShortName = "SMITH" });
        Assert.Equal(AccountStatus.Open.Id, account.StatusId);
        Assert.Same(account, Assert.IsType<AccountCreatedEvent>(Assert.Single(account.DomainEvents)).Account);

        // Update appends an AccountUpdatedEvent whose Original still holds the name before the
        // change, while the account itself takes the new name and status.
        account.Update(new AccountInDto { DepartmentId = 1, AccountName = "Smith Family Trust", ShortName = "SMITH", StatusId = AccountStatus.Frozen.Id });
        var updated = Assert.IsType<AccountUpdatedEvent>(account.DomainEvents.Last());
        Assert.Equal("Smith Trust", updated.Original.AccountName);
        Assert.Equal("Smith Family Trust", account.AccountName);
        Assert.Equal(AccountStatus.Frozen.Id, account.StatusId);
    }

    [Fact]
    public void Farm_raises_short_name_change_only_when_the_short_name_changes()
    {
        var farm = NewFarm();
        Assert.IsType<FarmCreatedEvent>(Assert.Single(farm.DomainEvents));

        void Update(string shortName) => farm.Update("North Farm", shortName, "Story", null, 100, 80, null, 50000, DateTime.Today, null, "A1", 3,
            null, new List<FarmFeature>(), null, null, DateTime.Today, null, null, null, null, null, "", null, null, null, null, null);

        // Same short name: a FarmUpdatedEvent is raised, but no FarmShortNameChangedEvent.
        Update("NF");
        Assert.DoesNotContain(farm.DomainEvents, e => e is FarmShortNameChangedEvent);
        Assert.Equal("NF", Assert.IsType<FarmUpdatedEvent>(farm.DomainEvents.Last()).Original.ShortName);

        // A different short name adds exactly one FarmShortNameChangedEvent carrying "NF2", and
        // the newest update event's Original still reports the old "NF".
        Update("NF2");
        Assert.Equal("NF2", Assert.Single(farm.DomainEvents.OfType<FarmShortNameChangedEvent>()).NewName);
        Assert.Equal("NF", farm.DomainEvents.OfType<FarmUpdatedEvent>().Last().Original.ShortName);
    }

    [Fact]
    public void Clearing_a_party_s_vendors_keeps_its_other_roles()
    {
        var party = new NamedParty();
        party.AddPartyType(PartyType.Owner);
        party.AddVendorType(new VendorType(2, "Elevator Storage"));
        // One owner role and one vendor type leave three party-type entries on the party.
        Assert.Equal(3, party.PartyTypes.Count);

        // Clearing vendors empties the vendor types and leaves only the owner entry among the
        // party types.
        party.ClearVendors();
        Assert.Empty(party.VendorTypes);
        Assert.Equal(PartyType.Owner.Id, Assert.Single(party.PartyTypes).PartyTypeId);
    }

    [Fact]
    public void Transaction_reversal_swaps_the_type_and_flags_both_by_year()
    {
        var posted = new Transaction { Sequence = 41, TransactionTypeId = TransactionType.Debit.Id, PostDate = new DateTime(2023, 12, 31), Amount = 10 };

        // Reversing a debit yields a new, unsaved (Id 0) credit whose description cites the
        // original sequence 41; dated in the post year, its flag is 2.
        var sameYear = posted.ReverseTransaction(new DateOnly(2023, 12, 31));
        Assert.Equal(TransactionType.Credit.Id, sameYear.TransactionTypeId);
        Assert.Equal(0, sameYear.Id);
        Assert.Equal(2, sameYear.ReversalFlagId);
        Assert.Equal("Reversal of transaction sequence 41", sameYear.Description);

        // Dated in the following year, the reversal's flag is 3, and the original transaction's
        // flag also reads 3 after this call.
        var nextYear = posted.ReverseTransaction(new DateOnly(2024, 1, 1));
        Assert.Equal(3, nextYear.ReversalFlagId);
        Assert.Equal(3, posted.ReversalFlagId);
    }

    [Fact]
    public void Transaction_update_keeps_its_types_and_sequence()
    {
        var transaction = new Transaction { Sequence = 5, OperationTypeId = 1, TransactionTypeId = 1 };
        // A differing transaction type is refused even though the operation types match.
        Assert.Equal("Operation and Transaction types must be the same",
            Assert.Throws<DomainException>(() => transaction.UpdateWith(new Transaction { OperationTypeId = 1, TransactionTypeId = 2 })).Message);
        Assert.Equal("Transaction Sequence Number cannot be changed",
            Assert.Throws<DomainException>(() => transaction.UpdateWith(new Transaction { Sequence = 6, OperationTypeId = 1, TransactionTypeId = 1 })).Message);

        // An incoming sequence of 0 does not count as a change, so this update passes and copies
        // the amount of 25.
        transaction.UpdateWith(new Transaction { Sequence = 0, OperationTypeId = 1, TransactionTypeId = 1, Amount = 25 });
        Assert.Equal(25, transaction.Amount);
    }
}
