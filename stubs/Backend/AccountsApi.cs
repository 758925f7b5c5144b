// Stand-in API endpoints of the accounts screens (account list, account wizard) and of the OFAC
// check: each answers from the entity store and adds the nested records (lookups, department,
// officer, security) that AccountOutDto carries, as the server would. The OFAC check flags a party
// whose name contains one of the names configured under Ofac:Names (the stand-in's sanctions list).
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

/// <summary>
/// Serves the account, farm-operator, party-picker and OFAC endpoints by copying stored rows with
/// DeepClone before nesting department, officer, security and lookup records, so stored rows keep
/// only their ids. Holdings and Security are read on each request, so whatever replaces them takes
/// effect even after Map has run. An OFAC check adds one ofacaccountinfo row and one audit entry
/// per party, flagged when the party's name contains a configured name, ignoring case. Results and
/// Override then find those rows by the ownerId, farmOperatorId or namedPartyId column. The check
/// endpoints screen the vendors of unprinted checks, counting each vendor once.
/// </summary>
public static class AccountsApi
{
    // The records an account holds (owners, interested parties, farms with their operators, taxable acreages,
    // ticklers), shaped by OperationsApi, which sets this; the single account's answer carries them (Review step).
    public static Func<int, JsonObject> Holdings { get; set; } = _ => new JsonObject();
    // A security with its display name and nested records, shaped by OperationsApi, which sets this.
    public static Func<JsonObject, JsonObject> Security { get; set; } = security => security;

    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        var services = ((IEndpointRouteBuilder)api).ServiceProvider;
        var env = services.GetRequiredService<IWebHostEnvironment>();
        var sanctioned = services.GetRequiredService<IConfiguration>().GetSection("Ofac:Names").Get<string[]>() ?? [];
        var lookups = JsonNode.Parse(File.ReadAllText(Path.Combine(env.ContentRootPath, "seed.json")))!["lookups"]!.AsObject();
        JsonNode Lookup(string list, JsonNode id) =>
            (lookups[list] as JsonArray ?? new JsonArray()).FirstOrDefault(l => id != null && (int?)l["id"] == (int?)id)?.DeepClone();
        JsonNode Entity(string entity, JsonNode id) => id is JsonValue v && v.TryGetValue<int>(out var i) ? store.Get(entity, i)?.DeepClone() : null;

        JsonObject Account(JsonObject stored)
        {
            var account = stored.DeepClone().AsObject();
            account["department"] = Entity("department", account["departmentId"]);
            account["accountOfficer"] = Entity("user", account["accountOfficerId"]);
            account["security"] = Entity("security", account["moneyMarketSecurityId"]) is JsonObject security ? Security(security) : null;
            account["accountStatus"] = Lookup("accountStatuses", account["statusId"]);
            account["accountType"] = Lookup("accountTypes", account["accountTypeId"]);
            account["investmentPower"] = Lookup("investmentPowers", account["investmentPowerTypeId"]);
            account["investmentStatementType"] = Lookup("investmentStatementTypes", account["inventoryStatementId"]);
            account["openReason"] = Lookup("openReasons", account["accountOpenReasonId"]);
            account["closeReason"] = Lookup("closeReasons", account["closeReasonId"]);
            return account;
        }
        IResult Found(int id)
        {
            if (store.Get("account", id) is not { } stored) return Api.Error($"Account {id} not found", 404);
            var account = Account(stored);
            foreach (var (key, records) in Holdings(id).ToList()) account[key] = records?.DeepClone();
            return Api.Ok(account);
        }

        // A new account starts as a draft; the wizard moves its create state on step by step.
        api.MapPost("/account", (JsonObject item) =>
        {
            item["accountCreateState"] = -1;
            return Api.Ok(Account(Api.Numbered("account", store.Add("account", item))));
        });
        api.MapGet("/account/{id:int}", Found);
        api.MapPost("/account/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("account").Select(Account), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        api.MapPut("/account/{id:int}/accountCreateState", (int id, [Microsoft.AspNetCore.Mvc.FromBody] int state) =>
            store.Update("account", id, new JsonObject { ["accountCreateState"] = state }) ? Api.Ok(true) : Api.Error($"Account {id} not found", 404));
        api.MapGet("/account/{id:int}/name", (int id) => store.Get("account", id) is { } a ? Api.Ok((string)a["shortName"]) : Api.Error($"Account {id} not found", 404));
        // The owners of an account must own it whole.
        api.MapPut("/account/{id:int}/validate-owners", (int id) =>
        {
            var total = store.All("owner").Where(o => (int?)o["accountId"] == id).Sum(o => (decimal?)o["ownership"] ?? 0);
            return total == 0 || total == 100 ? Api.Ok(true) : Api.Error($"Owners' ownership adds up to {total}%, not 100%");
        });

        // An account's farm operators are those of its farms.
        List<JsonObject> Operators(int accountId) => store.All("farmOperator").Select(o =>
        {
            var op = o.DeepClone().AsObject();
            op["farm"] = Entity("farm", op["farmId"]);
            op["party"] = Entity("namedparty", op["partyId"]);
            op["arrangementCode"] = Lookup("arrangementCodes", op["arrangementCodeId"]);
            op["ofacAccountInfo"] = store.All("ofacaccountinfo").LastOrDefault(r => (int?)r["farmOperatorId"] == (int)op["id"]) is { } result ? Result(result) : null;
            return op;
        }).Where(o => (int?)EntityStore.Read(o, "farm.accountId") == accountId).ToList();
        api.MapGet("/farmOperator/{accountId:int}/farmOperators", (int accountId) => Api.Ok(Operators(accountId)));
        api.MapGet("/farmOperator/{accountId:int}/farmOperators/count", (int accountId) => Api.Ok(Operators(accountId).Count));
        api.MapGet("/farmOperator/{farmId:int}/primaryFarmOperator", (int farmId) =>
            store.All("farmOperator").FirstOrDefault(o => (int?)o["farmId"] == farmId && (bool?)o["primaryOperator"] == true) is { } op ? Api.Ok(op) : Microsoft.AspNetCore.Http.Results.NoContent());

        // Party pickers of the step windows: ?input= narrows by name, ?id= picks one; a party that already holds
        // the role (on the account, or the farm for operators) is left out, but for the role being edited.
        IResult Parties(HttpRequest r, string entity, string partyKey, string scopeKey, string editingKey)
        {
            int? Q(string name) => int.TryParse(r.Query[name], out var v) ? v : null;
            var taken = store.All(entity).Where(x => (int?)x[scopeKey] == Q(scopeKey) && (int?)x["id"] != Q(editingKey)).Select(x => (int?)x[partyKey]).ToHashSet();
            var input = (string)r.Query["input"] ?? "";
            var items = store.All("namedparty").Where(p => Q("id") is { } id ? (int)p["id"] == id : !taken.Contains((int)p["id"]) && PartyName(p).Contains(input, StringComparison.OrdinalIgnoreCase))
                .Select(p => new LorvoVel.Shared.Dtos.AutocompleteDtos.AutocompleteItemDto { Id = (int)p["id"], Name = PartyName(p), DisplayValue = PartyName(p) }).ToList();
            return Api.Ok(new ListResultDto<LorvoVel.Shared.Dtos.AutocompleteDtos.AutocompleteItemDto> { Items = items, TotalItemCount = items.Count });
        }
        api.MapGet("/namedParty/owner/autocomplete", (HttpRequest r) => Parties(r, "owner", "ownerPartyId", "accountId", "editingOwnerId"));
        api.MapGet("/namedParty/interestedParties/autocomplete", (HttpRequest r) => Parties(r, "interestedparty", "namedPartyId", "accountId", "editingInterestedPartyId"));
        api.MapGet("/namedParty/farmOperator/autocomplete", (HttpRequest r) => Parties(r, "farmOperator", "partyId", "farmId", "editingFarmOperatorId"));

        api.MapGet("/farm/{accountId:int}/farms/count", (int accountId) => Api.Ok(store.All("farm").Count(f => (int?)f["accountId"] == accountId)));
        api.MapGet("/tickler/{accountId:int}/ticklers/count", (int accountId) => Api.Ok(store.All("tickler").Count(t => (int?)t["accountId"] == accountId)));
        api.MapGet("/security/type/{typeId:int}", (int typeId) => Api.Ok(store.All("security").Where(s => (int?)s["typeId"] == typeId).Select(Security)));

        // OFAC: a check stores one result per party (and owner or operator); an override is recorded on the result.
        string PartyName(JsonObject party) => party == null ? "" : (string)party["orgName"] is { Length: > 0 } org ? org : $"{party["lastName"]}, {party["firstName"]}";
        JsonObject Result(JsonObject stored)
        {
            var result = stored.DeepClone().AsObject();
            result["namedPartyName"] = PartyName(store.Get("namedparty", (int)result["namedPartyId"]));
            return result;
        }
        string Email(HttpRequest http) => (string)signIn.CurrentUser(http, store)?["email"];
        IResult Check(HttpRequest http, int? accountId, OFACValidateRequest request)
        {
            foreach (var item in request.Items)
            {
                var party = store.Get("namedparty", item.NamedPartyId);
                var name = PartyName(party);
                var hit = sanctioned.FirstOrDefault(s => name.Contains(s, StringComparison.OrdinalIgnoreCase));
                store.Add("ofacaccountinfo", new JsonObject
                {
                    ["accountId"] = accountId, ["namedPartyId"] = item.NamedPartyId, ["ownerId"] = item.OwnerId,
                    ["farmOperatorId"] = item.FarmOperatorId, ["isForCheck"] = item.IsForCheck, ["isError"] = hit != null,
                    ["errorMessage"] = hit == null ? null : "Possible OFAC match", ["details"] = hit == null ? "No match" : $"Name matches the listed name \"{hit}\"",
                    ["isOverridden"] = false, ["dateChecked"] = DateTimeOffset.Now
                });
                store.Add("ofacAuditLog", AdminApi.OfacEntry(Email(http), "Check", (string)party?["shortName"], hit == null, name));
            }
            return Api.Ok(true);
        }
        IResult Results(string key, int[] ids) =>
            Api.Ok(store.All("ofacaccountinfo").Where(r => ids.Contains((int?)r[key] ?? 0)).Select(Result));
        IResult Override(HttpRequest http, string key, OFACAccountInfoOverrideRequest request)
        {
            foreach (var result in store.All("ofacaccountinfo").Where(r => request.Overrides.ContainsKey((int?)r[key] ?? 0)))
            {
                var message = request.Overrides[(int)result[key]];
                store.Update("ofacaccountinfo", (int)result["id"], new JsonObject { ["isOverridden"] = true, ["overrideMessage"] = message });
                store.Add("ofacAuditLog", AdminApi.OfacEntry(Email(http), "Override",
                    (string)store.Get("namedparty", (int)result["namedPartyId"])?["shortName"], true, message));
            }
            return Api.Ok(true);
        }
        var ofac = api.MapGroup("/OFACAccountInfo");
        ofac.MapPost("/account/{accountId:int}/owners/validate-ofac", (HttpRequest http, int accountId, OFACValidateRequest request) => Check(http, accountId, request));
        ofac.MapPost("/account/{accountId:int}/operators/validate-ofac", (HttpRequest http, int accountId, OFACValidateRequest request) => Check(http, accountId, request));
        ofac.MapPost("/manual-checks/validate-ofac", (HttpRequest http, int namedPartyId) =>
            Check(http, null, new OFACValidateRequest([new ValidationItem { NamedPartyId = namedPartyId, IsForCheck = true }])));
        ofac.MapPost("/account/{accountId:int}/owners/get", (int accountId, OFACAccountInfoRequest request) => Results("ownerId", request.Keys));
        ofac.MapPost("/account/{accountId:int}/operators/get", (int accountId, OFACAccountInfoRequest request) => Results("farmOperatorId", request.Keys));
        ofac.MapPost("/named-party/get", (OFACAccountInfoRequest request) => Results("namedPartyId", request.Keys));
        ofac.MapPut("/account/{accountId:int}/owners/override", (HttpRequest http, int accountId, OFACAccountInfoOverrideRequest request) => Override(http, "ownerId", request));
        ofac.MapPut("/account/{accountId:int}/operators/override", (HttpRequest http, int accountId, OFACAccountInfoOverrideRequest request) => Override(http, "farmOperatorId", request));
        // The payees of a department's unprinted checks (status 1) are screened before the checks print.
        int[] Payees(int? departmentId) => store.All("check").Where(c => (int?)c["checkStatusId"] == 1 && (departmentId == null || (int?)c["departmentId"] == departmentId))
            .Select(c => (int?)c["vendorId"]).OfType<int>().Distinct().ToArray();
        ofac.MapPost("/checks/validate", (HttpRequest http, int? departmentId) =>
            Check(http, null, new OFACValidateRequest(Payees(departmentId).Select(id => new ValidationItem { NamedPartyId = id, IsForCheck = true }).ToList())));
        ofac.MapPost("/checks/get", (OFACAccountInfoRequest request) => Results("namedPartyId", Payees(request.DepartmentId)));
        ofac.MapPut("/named-party/override", (HttpRequest http, OFACAccountInfoOverrideRequest request) => Override(http, "namedPartyId", request));
    }
}
