// Stand-in for the API server's grain endpoints: projected yields, actual inventory, sales
// commitments and the grain sales quick view computed from them, plus the pickers those screens use.
using System.Globalization;
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

public static class GrainApi
{
    private static int Int(JsonNode node, string path) => (int)Dec(node, path);
    private static decimal Dec(JsonNode node, string path) =>
        decimal.TryParse(EntityStore.Read(node, path)?.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out var value) ? value : 0;
    private static string Str(JsonNode node, string path) => EntityStore.Read(node, path)?.ToString();

    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        IEnumerable<JsonObject> Of(string entity, int farmId, int securityId) =>
            store.All(entity).Where(i => Int(i, "farmId") == farmId && Int(i, "securityId") == securityId);
        string PartyName(int id) => store.Get("namedparty", id) is { } p ? Str(p, "displayName") ?? Str(p, "orgName") ?? Str(p, "shortName") : null;
        decimal Projected(int farmId, int securityId) =>
            Of("yieldProjection", farmId, securityId).Sum(y => Dec(y, "acres") * Dec(y, "estimatedYield") * Dec(y, "ownerPercent") / 100);
        bool HasYield(JsonObject farm, int securityId) =>
            Of("yieldProjection", Int(farm, "id"), securityId).Any() || Of("inventory", Int(farm, "id"), securityId).Any();

        // Picker lists: ?input= narrows by text, ?id= picks one.
        IResult Pick(IEnumerable<JsonObject> rows, Func<JsonObject, string> text, HttpRequest request)
        {
            var input = (string)request.Query["input"] ?? "";
            var items = rows.Where(r => request.Query["id"].Count > 0 ? Int(r, "id") == int.Parse(request.Query["id"]!) : (text(r) ?? "").Contains(input, StringComparison.OrdinalIgnoreCase))
                .Select(r => new LorvoVel.Shared.Dtos.AutocompleteDtos.AutocompleteItemDto { Id = Int(r, "id"), Name = text(r), DisplayValue = text(r), FarmName = Str(r, "farmName") }).ToList();
            return Api.Ok(new ListResultDto<LorvoVel.Shared.Dtos.AutocompleteDtos.AutocompleteItemDto> { Items = items, TotalItemCount = items.Count });
        }
        int Q(HttpRequest r, string name) => int.TryParse(r.Query[name], out var v) ? v : 0;
        IEnumerable<JsonObject> Accounts(HttpRequest r) => store.All("account").Where(a => Q(r, "officerId") == 0 || Int(a, "accountOfficerId") == Q(r, "officerId"));
        IEnumerable<JsonObject> Farms(HttpRequest r) => store.All("farm").Where(f => Q(r, "accountId") == 0 || Int(f, "accountId") == Q(r, "accountId"));
        string AccountText(JsonObject a) => $"{Str(a, "shortName") ?? Str(a, "accountName")} ({Str(a, "internalId")})";
        string FarmText(JsonObject f) => $"{Str(f, "shortName") ?? Str(f, "farmName")} ({Str(f, "internalId")})";
        IEnumerable<JsonObject> Vendors(params int[] types) =>
            store.All("namedparty").Where(p => (p["vendorTypeIds"] as JsonArray)?.Any(t => types.Contains((int)t!)) == true);

        api.MapGet("/security/autocomplete", (HttpRequest r) => Pick(store.All("security").Where(s =>
            (Q(r, "securityType") == 0 || Int(s, "typeId") == Q(r, "securityType")) && (Q(r, "departmentId") == 0 || Int(s, "departmentId") == Q(r, "departmentId"))),
            s => Str(s, "displayName") ?? Str(s, "name"), r));
        api.MapGet("/account/autocomplete", (HttpRequest r) => Pick(Accounts(r), AccountText, r));
        api.MapGet("/account/with-yields/autocomplete", (HttpRequest r) => Pick(Accounts(r).Where(a =>
            store.All("farm").Any(f => Int(f, "accountId") == Int(a, "id") && HasYield(f, Q(r, "securityId")))), AccountText, r));
        api.MapGet("/account/with-commitments/autocomplete", (HttpRequest r) => Pick(Accounts(r).Where(a =>
            store.All("farm").Any(f => Int(f, "accountId") == Int(a, "id") && Of("commitment", Int(f, "id"), Q(r, "securityId")).Any())), AccountText, r));
        api.MapGet("/farm/withYields/autocomplete", (HttpRequest r) => Pick(Farms(r).Where(f => HasYield(f, Q(r, "securityId"))), FarmText, r));
        api.MapGet("/farm/withInventories/autocomplete", (HttpRequest r) => Pick(Farms(r).Where(f => Of("inventory", Int(f, "id"), Q(r, "securityId")).Any()), FarmText, r));
        api.MapGet("/farm/withCommitments/autocomplete", (HttpRequest r) => Pick(Farms(r).Where(f => Of("commitment", Int(f, "id"), Q(r, "securityId")).Any()), FarmText, r));
        api.MapGet("/namedParty/locationVendors/autocomplete", (HttpRequest r) => Pick(Vendors(1, 2), p => PartyName(Int(p, "id")), r));
        api.MapGet("/namedParty/elevatorVendors/autocomplete", (HttpRequest r) => Pick(Vendors(2), p => PartyName(Int(p, "id")), r));
        api.MapGet("/namedparty/locations", () => Api.Ok(Vendors(1, 2).Select(p => new LocationDto { Id = Int(p, "id"), NamedPartyId = Int(p, "id"), Name = PartyName(Int(p, "id")) }).ToList()));

        // The processing date the commitment screens start their sale date from (today until one is stored).
        api.MapGet("/processing-date", () =>
        {
            var current = DateOnly.FromDateTime(store.All("processingdate").Select(d => (DateTime?)DateTime.Parse(Str(d, "current"))).FirstOrDefault() ?? DateTime.Today);
            return Api.Ok(new ProcessingDateDto { Previous = current.AddDays(-1), Current = current, Next = current.AddDays(1),
                IsCurrentDayStarted = store.All("processingdate").Any(d => Str(d, "isCurrentDayStarted") == "true") });
        });

        // Projected yields: every farm of the account with its projection for the security (Id 0 where none).
        api.MapGet("/yieldProjection/farms", (int accountId, int securityId) => Api.Ok(store.All("farm").Where(f => Int(f, "accountId") == accountId).Select(f =>
        {
            var y = Of("yieldProjection", Int(f, "id"), securityId).FirstOrDefault();
            return new JsonObject
            {
                ["id"] = y is null ? 0 : Int(y, "id"), ["accountId"] = accountId, ["farmId"] = Int(f, "id"), ["securityId"] = securityId,
                ["acres"] = y is null ? 0 : Dec(y, "acres"), ["estimatedYield"] = y is null ? 0 : Dec(y, "estimatedYield"),
                ["ownerPercent"] = y is null ? 0 : Dec(y, "ownerPercent"), ["farmName"] = Str(f, "farmName") ?? Str(f, "shortName"), ["farmInternalId"] = Str(f, "internalId")
            };
        }).ToList()));
        api.MapPost("/yieldProjection", (JsonArray rows) =>
        {
            foreach (var row in rows.OfType<JsonObject>())
                if (Int(row, "id") > 0) store.Update("yieldProjection", Int(row, "id"), row); else store.Add("yieldProjection", row.DeepClone().AsObject());
            return Api.Ok(true);
        });

        // Actual inventory: one row per location (its bushels, what is committed from it and what is left unpriced).
        api.MapPost("/inventory", (JsonArray rows) =>
        {
            foreach (var row in rows.OfType<JsonObject>()) store.Add("inventory", row.DeepClone().AsObject());
            return Api.Ok(true);
        });
        api.MapPost("/inventory/adjust", (JsonArray rows) =>
        {
            foreach (var row in rows.OfType<JsonObject>())
                if (store.Get("inventory", Int(row, "assetId")) is { } inv) store.Update("inventory", Int(inv, "id"), new JsonObject { ["bushels"] = Dec(inv, "bushels") + Dec(row, "adjustment") });
            return Api.Ok(true);
        });
        api.MapGet("/inventory/list", (int accountId, int securityId, int farmId) => Api.Ok(Of("inventory", farmId, securityId).Select(i =>
        {
            var commitments = Of("commitment", farmId, securityId).Where(c => Int(c, "locationId") == Int(i, "locationId")).ToList();
            var committed = commitments.Sum(c => Dec(c, "bushels"));
            return new JsonObject
            {
                ["id"] = Int(i, "id"), ["locationId"] = Int(i, "locationId"), ["location"] = PartyName(Int(i, "locationId")), ["beginningInventory"] = Dec(i, "bushels"),
                ["currentInventory"] = Dec(i, "bushels"), ["committed"] = committed, ["unpriced"] = Dec(i, "bushels") - committed,
                ["settled"] = commitments.Where(c => c["settledSequence"] != null).Sum(c => Dec(c, "bushels"))
            };
        }).ToList()));

        // Sales commitments.
        JsonObject CommitmentOut(JsonObject c)
        {
            var o = c.DeepClone().AsObject();
            o["elevatorName"] = PartyName(Int(c, "elevatorId"));
            o["locationName"] = PartyName(Int(c, "locationId"));
            return o;
        }
        api.MapPost("/commitment", (JsonArray rows) => Api.Ok(rows.OfType<JsonObject>()
            .Select(row => { var c = row.DeepClone().AsObject(); c["createdDate"] = DateTime.Now; return CommitmentOut(store.Add("commitment", c)); }).ToList()));
        // The open commitments: a grain sale settlement marks those it settles with its sequence.
        api.MapGet("/commitment", (HttpRequest r) => Api.Ok(store.All("commitment").Where(c => c["settledSequence"] == null &&
            (Q(r, "farmId") == 0 || Int(c, "farmId") == Q(r, "farmId")) && (Q(r, "securityId") == 0 || Int(c, "securityId") == Q(r, "securityId"))
            && (Q(r, "accountId") == 0 || Int(store.Get("farm", Int(c, "farmId")), "accountId") == Q(r, "accountId"))).Select(CommitmentOut).ToList()));
        api.MapGet("/commitment/farms", (int accountId, int securityId) => Api.Ok(store.All("farm")
            .Where(f => Int(f, "accountId") == accountId && HasYield(f, securityId)).Select(f =>
            {
                var actual = Of("inventory", Int(f, "id"), securityId).ToList();
                var current = actual.Any() ? actual.Sum(i => Dec(i, "bushels")) : Projected(Int(f, "id"), securityId);
                var committed = Of("commitment", Int(f, "id"), securityId).Sum(c => Dec(c, "bushels"));
                return new JsonObject
                {
                    ["farmId"] = Int(f, "id"), ["farmName"] = Str(f, "farmName") ?? Str(f, "shortName"), ["isProjected"] = !actual.Any(),
                    ["current"] = current, ["commited"] = committed, ["unpriced"] = current - committed
                };
            }).ToList()));

        // Grain sales quick view: one row per farm and grain security with a projection or inventory.
        List<JsonObject> GrainSales()
        {
            var types = new[] { new JsonObject { ["id"] = 1, ["name"] = "Actual" }, new JsonObject { ["id"] = 2, ["name"] = "Projected" } };
            return store.All("farm").SelectMany(f => store.All("security").Where(s => HasYield(f, Int(s, "id"))).Select(s =>
            {
                var account = store.Get("account", Int(f, "accountId")) ?? new JsonObject();
                var actual = Of("inventory", Int(f, "id"), Int(s, "id")).ToList();
                var beginning = actual.Any() ? actual.Sum(i => Dec(i, "bushels")) : Projected(Int(f, "id"), Int(s, "id"));
                var commitments = Of("commitment", Int(f, "id"), Int(s, "id")).ToList();
                var sold = commitments.Sum(c => Dec(c, "bushels"));
                var gross = commitments.Sum(c => Dec(c, "bushels") * Dec(c, "price"));
                // Parsed back from text, as the store's search compares JSON elements.
                return JsonNode.Parse(new JsonObject
                {
                    ["departmentId"] = Int(account, "departmentId"), ["accountId"] = Int(account, "id"), ["accountShortName"] = Str(account, "shortName"),
                    ["accountInternalId"] = Str(account, "internalId"), ["farmId"] = Int(f, "id"), ["farmShortName"] = Str(f, "shortName"),
                    ["farmInternalId"] = Str(f, "internalId"), ["securityId"] = Int(s, "id"), ["officerId"] = Int(account, "accountOfficerId"),
                    ["beginningInventory"] = beginning, ["typeId"] = actual.Any() ? 1 : 2, ["type"] = types[actual.Any() ? 0 : 1].DeepClone(),
                    ["bushelsSold"] = sold, ["grossSold"] = gross, ["avgPrice"] = sold == 0 ? 0 : Math.Round(gross / sold, 4),
                    ["percentageSold"] = beginning == 0 ? 0 : Math.Round(sold * 100 / beginning, 2), ["freeBushels"] = beginning - sold,
                    ["account"] = account.DeepClone(), ["farm"] = f.DeepClone(), ["security"] = s.DeepClone()
                }.ToJsonString())!.AsObject();
            })).ToList();
        }
        api.MapPost("/grainsale/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(GrainSales(), Without(search, "TargetPercentage"));
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        api.MapPost("/grainsale/summary", (SearchRequest search) =>
        {
            var (rows, _) = store.Search(GrainSales(), Without(search, "TargetPercentage"));
            decimal Sum(string field) => rows.Sum(r => Dec(r, field));
            var sold = Sum("bushelsSold");
            return Api.Ok(new { Items = new object[]
            {
                new { Label = "Beginning Inventory", Value = Sum("beginningInventory") }, new { Label = "Bushels Sold", Value = sold },
                new { Label = "Gross Sold", Value = Sum("grossSold") }, new { Label = "Avg Price", Value = sold == 0 ? 0 : Math.Round(Sum("grossSold") / sold, 4) },
                new { Label = "Free Bushels", Value = Sum("freeBushels") }
            } });
        });
    }

    // The target percentage only computes bushels to sell on the client; it filters no rows.
    private static SearchRequest Without(SearchRequest search, string field)
    {
        search.Filters?.RemoveAll(f => f.Field == field);
        return search;
    }
}
