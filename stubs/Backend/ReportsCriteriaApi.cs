// Stand-in API endpoints that the report criteria screens and the customer portal call: the
// signed-in customer's accounts and owners (through the named party the user is linked to), the
// owners a grain sale notice goes to, and what a run of the End-of-Month statements records (a
// notice to the officer, the officer's ticklers marked processed). Each answers from the entity store.
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;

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
        api.MapGet("/owner/owner-party-ids/{accountId:int}", (int accountId) => Api.Ok(store.All("owner").Where(o => Id(o, "accountId") == accountId)
            .Select(o => store.Get("namedparty", Id(o, "ownerPartyId") ?? 0)).Where(p => p != null).DistinctBy(p => (int)p["id"]).ToDictionary(p => (int)p["id"], PartyName)));

        // End of Month: the officer is told the statements of the department were run; the officer's ticklers there are processed.
        api.MapPost("/notification/endOfMonth", (JsonObject condition) =>
        {
            var department = store.Get("department", Id(condition, "departmentId") ?? 0);
            store.Add("notification", new JsonObject
            {
                ["receiverId"] = Id(condition, "officerId"), ["departmentId"] = Id(condition, "departmentId"), ["sentDate"] = DateTime.Now, ["notificationTypeId"] = 3,
                ["description"] = $"End-of-Month statements were run for {department?["name"]}.", ["isRead"] = false
            });
            return Api.Ok(true);
        });
        api.MapPost("/tickler/set-processed", (int departmentId, int officerId) =>
        {
            var accounts = store.All("account").Where(a => Id(a, "departmentId") == departmentId && Id(a, "accountOfficerId") == officerId).Select(a => Id(a, "id")).ToHashSet();
            foreach (var tickler in store.All("tickler").Where(t => accounts.Contains(Id(t, "accountId"))).ToList())
                store.Update("tickler", Id(tickler, "id") ?? 0, new JsonObject { ["processedDate"] = DateTime.Now });
            return Api.Ok(true);
        });
    }
}
