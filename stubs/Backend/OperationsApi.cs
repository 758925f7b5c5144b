// Stand-in API endpoints of the operations screens (parties, farms, securities, taxable acreage,
// ticklers, tax bills, land and investment values): each answers from the entity store and adds
// the nested records (lookups, related entities) that the Out DTOs carry, as the server would.
using System.Text.Json;
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.InvestDto;
using LorvoVel.Shared.Dtos.LandDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.Backend;

public static class OperationsApi
{
    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        var env = ((IEndpointRouteBuilder)api).ServiceProvider.GetRequiredService<IWebHostEnvironment>();
        var lookups = JsonNode.Parse(File.ReadAllText(Path.Combine(env.ContentRootPath, "seed.json")))!["lookups"]!.AsObject();
        JsonNode Lookup(string list, JsonNode id) =>
            (lookups[list] as JsonArray ?? new JsonArray()).FirstOrDefault(l => id != null && (int?)l["id"] == (int?)id)?.DeepClone();
        JsonNode Entity(string entity, JsonNode id) => id is JsonValue v && v.TryGetValue<int>(out var i) ? store.Get(entity, i)?.DeepClone() : null;
        List<int> IdsOf(string entity, string field, int id) =>
            store.All(entity).Where(r => (int?)EntityStore.Read(r, field) == id).Select(r => (int)r["id"]).ToList();

        // A party's types: 1 is every named party, the others are its vendor types (id + 1).
        var partyTypes = new JsonArray(new JsonObject { ["id"] = 1, ["name"] = "Named Party" });
        foreach (var vendorType in lookups["vendorTypes"]!.AsArray())
            partyTypes.Add(new JsonObject { ["id"] = (int)vendorType["id"] + 1, ["name"] = vendorType["name"]!.DeepClone() });
        JsonObject Party(JsonObject stored)
        {
            var party = stored.DeepClone().AsObject();
            var id = (int)party["id"];
            var vendorTypeIds = (party["vendorTypeIds"] as JsonArray ?? new JsonArray()).Select(v => (int)v + 1).ToList();
            party["internalId"] = $"P{id:00000}";
            party["displayName"] = (string)party["orgName"] is { Length: > 0 } org ? org : $"{party["lastName"]}, {party["firstName"]}".Trim(',', ' ');
            // The texts the name and address column filters search, as 002's NamedParty and Address build them.
            party["partyContactSearchValue"] = $"{new PartyName((string)party["firstName"], (string)party["lastName"], (string)party["orgName"]).OrganizationAndNameWithCommaInParentheses} {party["mobilePhone"]}";
            party["status"] = Lookup("partyStatuses", party["statusId"]);
            party["types"] = new JsonArray(partyTypes.Where(t => (int)t["id"] == 1 || vendorTypeIds.Contains((int)t["id"])).Select(t => t.DeepClone()).ToArray());
            party["ownersIds"] = new JsonArray(IdsOf("owner", "ownerPartyId", id).Select(i => (JsonNode)i).ToArray());
            party["interestedPartiesIds"] = new JsonArray(IdsOf("interestedparty", "namedPartyId", id).Select(i => (JsonNode)i).ToArray());
            party["farmOperatorsIds"] = new JsonArray(IdsOf("farmOperator", "partyId", id).Select(i => (JsonNode)i).ToArray());
            if (party["address"] is JsonObject address)
            {
                address["state"] = Lookup("states", address["stateId"]);
                address["country"] = Lookup("countries", address["countryId"]);
                var line2 = (string)address["addressLine2"] is { } l2 ? l2 + " " : "";
                address["gridCellSearchValue"] = $"{address["addressLine1"]} {line2}{address["city"]}, {address["country"]?["name"]} " +
                    $"{(string)address["state"]?["code"] ?? (string)address["province"]} {(string)address["zipCode"] ?? (string)address["postalCode"]} {address["addressLine3"]}";
            }
            return party;
        }

        // A party's roles, with their account, party and farm (the profile's grids).
        JsonObject Role(JsonObject stored)
        {
            var role = stored.DeepClone().AsObject();
            role["account"] = Account(role["accountId"]);
            foreach (var (key, list) in new[] { ("type", "ownerTypes"), ("managementCapacity", "managementCapacities"), ("arrangementCode", "arrangementCodes") })
                if (role[key + "Id"] != null) role[key] = Lookup(list, role[key + "Id"]);
            if (role["typeId"] != null && role["namedPartyId"] != null) role["type"] = Lookup("interestedPartyTypes", role["typeId"]);
            foreach (var key in new[] { "ownerParty", "namedParty", "party" })
                if (Entity("namedparty", role[key + "Id"]) is JsonObject party) role[key] = Party(party);
            if (Entity("farm", role["farmId"]) is JsonObject farm) role["farm"] = Farm(farm);
            // An owner's or farm operator's latest OFAC check.
            foreach (var (partyKey, key) in new[] { ("ownerPartyId", "ownerId"), ("partyId", "farmOperatorId") })
                if (role[partyKey] != null) role["ofacAccountInfo"] = store.All("ofacaccountinfo").LastOrDefault(o => (int?)o[key] == (int)role["id"])?.DeepClone();
            return role;
        }
        foreach (var entity in new[] { "owner", "interestedparty", "farmOperator" })
            api.MapPost($"/{entity}/search", (SearchRequest search) =>
            {
                var (items, total) = store.Search(store.All(entity).Select(Role), search);
                return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
            });

        JsonObject Account(JsonNode id)
        {
            if (Entity("account", id) is not JsonObject account) return null;
            account["department"] = Entity("department", account["departmentId"]);
            return account;
        }
        JsonObject Farm(JsonObject stored)
        {
            var farm = stored.DeepClone().AsObject();
            farm["account"] = Account(farm["accountId"]);
            farm["farmManager"] = Entity("user", farm["farmManagerId"]);
            foreach (var (key, list) in new[] { ("state", "states"), ("status", "accountStatuses"), ("farmClass", "farmClasses"), ("openReason", "openReasons"), ("closeReason", "closeReasons") })
                farm[key] = Lookup(list, farm[key + "Id"]);
            farm["farmFeatures"] = new JsonArray((farm["farmFeatures"] as JsonArray ?? new JsonArray()).Select(f => f is JsonObject ? f.DeepClone() : Lookup("farmFeatures", f)).ToArray());
            var acres = (decimal?)farm["totalAcres"] ?? 0;
            farm["valuePerAcre"] = acres == 0 ? 0 : ((decimal?)farm["totalValue"] ?? 0) / acres;
            var operators = store.All("farmOperator").Where(o => (int?)o["farmId"] == (int)farm["id"]).Select(o =>
            {
                var op = o.DeepClone().AsObject();
                op["party"] = Entity("namedparty", op["partyId"]) is JsonObject party ? Party(party) : null;
                op["arrangementCode"] = Lookup("arrangementCodes", op["arrangementCodeId"]);
                return op;
            }).ToList();
            farm["farmOperators"] = new JsonArray(operators.Select(o => o.DeepClone()).ToArray());
            farm["primaryOperator"] = operators.FirstOrDefault(o => (bool?)o["primaryOperator"] == true)?.DeepClone();
            farm["hasPrimaryOperator"] = farm["primaryOperator"] != null;
            return farm;
        }
        api.MapGet("/farm/{id:int}", (int id) => store.Get("farm", id) is { } f ? Api.Ok(Farm(f)) : Api.Error($"Farm {id} not found", 404));
        api.MapPost("/farm/search", (SearchRequest search) =>
        {
            // The page's officer filter is the farm's manager.
            foreach (var filter in search.Filters?.Where(f => f.Field == "Officer") ?? []) filter.Field = "FarmManagerId";
            var (items, total) = store.Search(store.All("farm").Select(Farm), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        JsonObject Security(JsonObject stored)
        {
            var security = stored.DeepClone().AsObject();
            security["department"] = Entity("department", security["departmentId"]);
            security["type"] = Lookup("securityTypes", security["typeId"]);
            security["glAccount"] = Entity("glAccount", security["glAccountId"]);
            security["incomeGLAccount"] = Entity("glAccount", security["incomeGLAccountId"]);
            security["displayName"] = security["name"]?.DeepClone();
            security["shortName"] ??= security["name"]?.DeepClone();
            return security;
        }
        AccountsApi.Security = Security;
        api.MapGet("/security/{id:int}", (int id) => store.Get("security", id) is { } s ? Api.Ok(Security(s)) : Api.Error($"Security {id} not found", 404));
        api.MapPost("/security/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("security").Select(Security), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        JsonObject Acreage(JsonObject stored)
        {
            var acreage = stored.DeepClone().AsObject();
            acreage["account"] = Account(acreage["accountId"]);
            acreage["farm"] = store.Get("farm", (int?)acreage["farmId"] ?? 0) is { } farm ? Farm(farm) : null;
            acreage["countyParty"] = store.Get("namedparty", (int?)acreage["countyPartyId"] ?? 0) is { } county ? Party(county) : null;
            acreage["state"] = Lookup("states", acreage["stateId"]);
            return acreage;
        }
        api.MapGet("/taxableacreage/{id:int}", (int id) => store.Get("taxableacreage", id) is { } t ? Api.Ok(Acreage(t)) : Api.Error($"Taxable acreage {id} not found", 404));
        api.MapPost("/taxableacreage/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("taxableacreage").Select(Acreage), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        // The states the account's (or, for 0, all) taxable acreage lies in.
        api.MapGet("/taxableacreage/{accountId:int}/states", (int accountId) => Api.Ok(store.All("taxableacreage")
            .Where(t => accountId == 0 || (int?)t["accountId"] == accountId).Select(t => (int?)t["stateId"]).Distinct()
            .Select(id => Lookup("states", id)).Where(l => l != null).ToList()));
        api.MapGet("/user/closedAccount", () => Api.Ok(store.All("user").FirstOrDefault(u => (string)u["name"] == "Closed Account")));

        api.MapGet("/banks", () => Api.Ok(store.All("department")));
        api.MapGet("/user/list", (int? departmentId, string userRole, bool? includeDisabled) => Api.Ok(store.All("user").Where(u =>
            (departmentId == null || (int?)u["departmentId"] == departmentId)
            && (userRole == null || (string)EntityStore.Read(u, "userGroup.name") == userRole)
            && (includeDisabled == true || (bool?)u["isEnabled"] != false))));

        api.MapGet("/namedparty/types", () => Api.Ok(partyTypes));
        api.MapGet("/namedparty/{id:int}", (int id) => store.Get("namedparty", id) is { } p ? Api.Ok(Party(p)) : Api.Error($"Party {id} not found", 404));
        api.MapPost("/namedparty/search", (SearchRequest search) =>
        {
            // The page-level filters name the accounts a party belongs to (through its roles) and its projects.
            var global = search.Filters?.Where(f => f.Field is "DepartmentId" or "OfficerId" or "AccountId" or "ProjectId").ToList() ?? new();
            search.Filters?.RemoveAll(global.Contains);
            var parties = store.All("namedparty").Select(Party).Where(p => global.All(f =>
            {
                var wanted = Convert.ToInt32(f.Value?.ToString());
                if (f.Field == "ProjectId") return (p["projectIds"] as JsonArray)?.Any(v => (int)v == wanted) == true;
                var accounts = ((JsonArray)p["ownersIds"]).Select(i => EntityStore.Read(Entity("owner", i), "accountId"))
                    .Concat(((JsonArray)p["interestedPartiesIds"]).Select(i => EntityStore.Read(Entity("interestedparty", i), "accountId")))
                    .Select(a => Entity("account", a)).Where(a => a != null).ToList();
                if (f.Field == "AccountId") return accounts.Any(a => (int)a["id"] == wanted);
                var field = f.Field == "DepartmentId" ? "departmentId" : "officerId";
                return accounts.Count == 0 || accounts.Any(a => (int?)EntityStore.Read(a, field) == wanted);
            }));
            var (items, total) = store.Search(parties, search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });

        // The owners and interested parties of an account, as the choices of an autocomplete.
        string PartyName(JsonNode p) => (string)p["orgName"] ?? $"{(string)p["lastName"]}, {(string)p["firstName"]}";
        api.MapGet("/account/{id:int}/getAccountInterestedPartiesOwners", (int id) => Api.Ok(
            IdsOf("owner", "accountId", id).Select(o => EntityStore.Read(store.Get("owner", o), "ownerPartyId"))
                .Concat(IdsOf("interestedparty", "accountId", id).Select(i => EntityStore.Read(store.Get("interestedparty", i), "namedPartyId")))
                .Select(p => Entity("namedparty", p)).Where(p => p != null).DistinctBy(p => (int)p["id"])
                .Select(p => new JsonObject { ["id"] = (int)p["id"], ["name"] = PartyName(p), ["displayValue"] = PartyName(p) }).ToList()));

        // Ticklers with their account, farm, recipients and lookups; the pending transaction is kept as sent.
        JsonObject Tickler(JsonObject stored)
        {
            var tickler = stored.DeepClone().AsObject();
            JsonArray Many(string key, Func<JsonNode, JsonNode> find) =>
                new((stored[key] as JsonArray ?? new JsonArray()).Select(find).Where(x => x != null).ToArray());
            tickler["account"] = Account(tickler["accountId"]);
            tickler["farm"] = Entity("farm", tickler["farmId"]) is JsonObject farm ? Farm(farm) : null;
            tickler["recipients"] = Many("recipients", id => Entity("user", id));
            tickler["recipientsString"] = string.Join(", ", ((JsonArray)tickler["recipients"]).Select(u => (string)u["name"]));
            tickler["recipientGroups"] = Many("recipientGroups", id => Entity("usergroup", id));
            tickler["reportTypes"] = Many("reportTypes", id => Lookup("reportType", id));
            tickler["reportTypesString"] = string.Join(", ", ((JsonArray)tickler["reportTypes"]).Select(r => (string)r["name"]));
            tickler["externalRecipients"] = Many("externalRecipients", id => Entity("namedparty", id) is JsonObject p ? Party(p) : null);
            tickler["termFrequencyLookupDto"] = Lookup("termFrequency", tickler["termFrequencyId"]);
            tickler["ticklerType"] = Lookup("ticklerTypes", tickler["ticklerTypeId"]);
            tickler["ticklerPendingTransactionDto"] = tickler["pendingTransactionDto"]?.DeepClone();
            return tickler;
        }
        AccountsApi.Holdings = id =>
        {
            JsonArray Of(string entity, Func<JsonObject, JsonObject> shape) =>
                new(store.All(entity).Where(e => (int?)e["accountId"] == id).Select(e => (JsonNode)shape(e)).ToArray());
            return new JsonObject
            {
                ["owners"] = Of("owner", Role), ["interestedParties"] = Of("interestedparty", Role), ["farms"] = Of("farm", Farm),
                ["taxableAcreages"] = Of("taxableacreage", Acreage), ["ticklers"] = Of("tickler", Tickler)
            };
        };
        api.MapGet("/tickler/{id:int}", (int id) => store.Get("tickler", id) is { } t ? Api.Ok(Tickler(t)) : Api.Error($"Tickler {id} not found", 404));
        api.MapPost("/tickler/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("tickler").Select(Tickler), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        // A pending transaction tickler's debit (type 1) and credit (type 2) transactions.
        api.MapGet("/tickler/{id:int}/getPendingTransactionsData", (int id) =>
        {
            if (store.Get("tickler", id) is not { } t || (int?)t["ticklerTypeId"] != 1 || t["pendingTransactionDto"] is not JsonObject p) return Api.Ok(new JsonArray());
            JsonObject Ref(string key) => p[key] is JsonValue v ? new JsonObject { ["id"] = v.DeepClone() } : null;
            var debit = p.DeepClone().AsObject();
            debit["transactionType"] = new JsonObject { ["id"] = 1 };
            debit["glAccount"] = Ref("debitGLAccountId");
            foreach (var key in new[] { "vendor", "transactionSubType", "security" }) debit[key] = Ref(key + "Id");
            var credit = new JsonObject { ["transactionType"] = new JsonObject { ["id"] = 2 }, ["amount"] = p["amount"]?.DeepClone(), ["glAccount"] = Ref("creditGLAccountId") };
            return Api.Ok(new JsonArray(debit, credit));
        });

        // Tax bills: created unpaid in their acreage's department; answered with the acreage.
        JsonObject TaxBill(JsonObject stored)
        {
            var bill = stored.DeepClone().AsObject();
            bill["taxableAcreage"] = Entity("taxableacreage", bill["taxableAcreageId"]) is JsonObject acreage ? Acreage(acreage) : null;
            bill["department"] = Entity("department", bill["departmentId"]);
            return bill;
        }
        api.MapPost("/taxbill", (JsonObject bill) =>
        {
            var account = Account(EntityStore.Read(Entity("taxableacreage", bill["taxableAcreageId"]), "accountId"));
            if (account == null) return Api.Error("The taxable acreage has no account");
            bill["departmentId"] = account["departmentId"]?.DeepClone();
            bill["taxBillStatusId"] = 1;
            return Api.Ok(store.Add("taxbill", bill));
        });
        api.MapGet("/taxbill/{id:int}", (int id) => store.Get("taxbill", id) is { } b ? Api.Ok(TaxBill(b)) : Api.Error($"Tax bill {id} not found", 404));

        // Land value: the farms of the department in the chosen farm classes change by the percent.
        api.MapPost("/invests/update-land-value", (LandInDto land) =>
        {
            var farms = store.All("farm").Where(f => land.FarmClassIds.Contains((int?)f["farmClassId"] ?? 0)
                && (int?)EntityStore.Read(Account(f["accountId"]), "departmentId") == land.DepartmentId).ToList();
            foreach (var farm in farms)
                store.Update("farm", (int)farm["id"], new JsonObject { ["totalValue"] = ((decimal?)farm["totalValue"] ?? 0) * (1 + (decimal)land.PercentChangeInValue / 100) });
            return Api.Ok(farms.Count);
        });
        // Investment values, one record a farm; its percent is kept as a fraction (the form sends whole percents).
        api.MapPost("/invests", (InvestInDto invest) =>
        {
            var record = JsonSerializer.SerializeToNode(invest, JsonSerializerOptions.Web)!.AsObject();
            record["percentChangeInValue"] = invest.PercentChangeInValue / 100;
            var stored = store.All("invest").FirstOrDefault(i => (int?)i["farmId"] == invest.FarmId);
            return stored == null ? Api.Ok(store.Add("invest", record)) : Api.Ok(store.Update("invest", (int)stored["id"], record));
        });
        // A farm without a record starts from its total value (unchanged at the end), per acre too.
        api.MapGet("/invests/{farmId:int}", (int farmId) =>
        {
            if (store.Get("farm", farmId) is not { } farm) return Api.Error($"Farm {farmId} not found", 404);
            var (value, acres) = ((decimal?)farm["totalValue"] ?? 0, (decimal?)farm["totalAcres"] ?? 0);
            var invest = store.All("invest").FirstOrDefault(i => (int?)i["farmId"] == farmId)?.DeepClone().AsObject()
                ?? new JsonObject { ["farmId"] = farmId, ["beginValueYear1"] = value, ["endValue"] = value,
                    ["currentBeginValuePerAcre"] = acres == 0 ? 0 : value / acres, ["currentEndValuePerAcre"] = acres == 0 ? 0 : value / acres };
            invest["totalAcres"] = farm["totalAcres"]?.DeepClone() ?? 0;
            invest["totalValue"] = farm["totalValue"]?.DeepClone() ?? 0;
            return Api.Ok(invest);
        });
    }
}
