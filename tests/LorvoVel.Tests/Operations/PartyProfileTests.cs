/*
 * Renders the profile of one party made through the API, linked as owner of an account, and waits
 * until the markup shows the account's short name, the party as last name, first name, and an
 * owner count of one.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Bunit;
using LorvoVel.BlazorWasm.Features.Parties;
using LorvoVel.Tests.App;

namespace LorvoVel.Tests.Operations;

public class PartyProfileTests : IClassFixture<BackendHost>
{
    private readonly BackendHost _backend;

    public PartyProfileTests(BackendHost backend) => _backend = backend;

    [Fact]
    public async Task Profile_shows_the_party_and_its_owner_role()
    {
        var party = await Screen.AddAsync(_backend, "namedparty", new { firstName = "Ivo", lastName = "Marsh", shortName = "MARSH", statusId = 1, address = new { city = "Ames" } });
        var account = await Screen.AddAsync(_backend, "account", new { shortName = "MARSH TRUST", internalId = "A-77", departmentId = 1 });
        await Screen.AddAsync(_backend, "owner", new { accountId = account, ownerPartyId = party, typeId = 1, managementCapacityId = 1, ownership = 100 });

        using var ctx = new AppTestContext(_backend);
        // The party id goes in as the PartyId parameter; the profile loads its data after the
        // first render, hence the Wait.
        var screen = Screen.Render<PartyProfile>(ctx, p => p.Add(x => x.PartyId, party));
        screen.Wait(() =>
        {
            Assert.Contains("MARSH TRUST", screen.Page.Markup);
            Assert.Contains("Marsh, Ivo", screen.Page.Markup);
            Assert.Contains("Owner (1)", screen.Page.Markup);
        });
    }
}
