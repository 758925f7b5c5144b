// Stand-in API endpoints that the report criteria screens and the customer portal call: the
// signed-in customer's accounts and owners (through the named party the user is linked to), and an
// account's owners and interested parties as a pick list. Each answers from the entity store.
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;

namespace LorvoVel.Backend;

public static class ReportsCriteriaApi
{
    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        int? Id(JsonNode node, string path) => int.TryParse(EntityStore.Read(node, path)?.ToString(), out var id) ? id : null;
        string PartyName(JsonObject p) => (string)p?["displayName"] ?? (string)p?["orgName"] ?? $"{p?["firstName"]} {p?["lastName"]}".Trim();

        // The owners of the accounts the signed-in user's named party owns or is an interested party of.
        IEnumerable<JsonObject> UserOwners(HttpRequest request)
        {
            var partyId = Id(signIn.CurrentUser(request, store), "namedPartyId");
            var accountIds = store.All("owner").Where(o => partyId != null && Id(o, "ownerPartyId") == partyId).Select(o => Id(o, "accountId"))
                .Concat(store.All("interestedparty").Where(i => partyId != null && Id(i, "namedPartyId") == partyId).Select(i => Id(i, "accountId"))).ToHashSet();
            return store.All("owner").Where(o => accountIds.Contains(Id(o, "accountId")));
        }

        api.MapGet("/account/userAccounts", (HttpRequest request) =>
        {
            var accounts = UserOwners(request).Select(o => Id(o, "accountId")).Distinct().Select(id => store.Get("account", id ?? 0)).Where(a => a != null).ToList();
            return Api.Ok(new ListResultDto<JsonObject> { Items = accounts, TotalItemCount = accounts.Count });
        });
        api.MapGet("/owner/user-related-owners", (HttpRequest request, int? accountId) => Api.Ok(UserOwners(request)
            .Where(o => accountId == null || Id(o, "accountId") == accountId).Select(o =>
            {
                var owner = o.DeepClone().AsObject();
                owner["ownerParty"] = store.Get("namedparty", Id(o, "ownerPartyId") ?? 0)?.DeepClone();
                return owner;
            }).ToList()));
        api.MapGet("/account/{id:int}/getAccountInterestedPartiesOwners", (int id) => Api.Ok(store.All("owner").Where(o => Id(o, "accountId") == id).Select(o => Id(o, "ownerPartyId"))
            .Concat(store.All("interestedparty").Where(i => Id(i, "accountId") == id).Select(i => Id(i, "namedPartyId")))
            .Distinct().Select(pid => store.Get("namedparty", pid ?? 0)).Where(p => p != null)
            .Select(p => new AutocompleteItemDto { Id = (int)p["id"], Name = PartyName(p), DisplayValue = PartyName(p) }).ToList()));
    }
}
