// Stand-in API endpoints of the admin screens (users, user groups, audit logs, system tables,
// departments, holidays, 1099 export): each answers from the entity store, with the nested
// records the Out DTOs carry. A filter on the API group records an audit log entry for every
// entity created, updated or deleted through /api/v1/{entity}, and answers GET /lookups from the
// lookup lists that the system tables change.
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

/// <summary>
/// Serves the admin endpoints from the entity store and from a lookups object read once from
/// seed.json. Lookup rows are added and changed in that object, and GET /lookups answers with the
/// same object, so edits show there until restart. The group filter copies an entity's rows before
/// a POST, PUT or DELETE runs and compares them after a success. It logs each row with a new id as
/// Created, and for PUT or DELETE only the row named by ?id. Users and groups are rebuilt with
/// WithRefs and Group on write, and the 1099 export groups transactions by vendor and account
/// before applying the amount range.
/// </summary>
public static class AdminApi
{
    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        var env = ((IEndpointRouteBuilder)api).ServiceProvider.GetRequiredService<IWebHostEnvironment>();
        var lookups = JsonNode.Parse(File.ReadAllText(Path.Combine(env.ContentRootPath, "seed.json")))!["lookups"]!.AsObject();
        JsonNode Clone(string entity, JsonNode id) => id is JsonValue v && v.TryGetValue<int>(out var i) ? store.Get(entity, i)?.DeepClone() : null;
        JsonNode LookupRow(string list, JsonNode id) => (lookups[list] as JsonArray)?.FirstOrDefault(r => id != null && (int?)r["id"] == (int?)id);
        IResult List(IEnumerable<JsonObject> rows, SearchRequest search)
        {
            var (items, total) = store.Search(rows, search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        }

        api.AddEndpointFilter(async (context, next) =>
        {
            var request = context.HttpContext.Request;
            if (HttpMethods.IsGet(request.Method) && request.Path.Equals("/api/v1/lookups", StringComparison.OrdinalIgnoreCase))
                return Api.Ok(lookups);
            var segments = request.Path.Value!.Split('/', StringSplitOptions.RemoveEmptyEntries);
            var operation = request.Method switch { "POST" => "Created", "PUT" => "Updated", "DELETE" => "Deleted", _ => null };
            if (operation == null || segments.Length != 3) return await next(context);
            var entity = segments[2];
            var id = int.TryParse(request.Query["id"], out var given) ? given : 0;
            var before = store.All(entity).ToDictionary(r => (int)r["id"], r => r.DeepClone().AsObject());
            var result = await next(context);
            if (result is IStatusCodeHttpResult { StatusCode: >= 400 }) return result;
            var email = (string)signIn.CurrentUser(request, store)?["email"];
            if (operation == "Created")
                foreach (var row in store.All(entity).Where(r => !before.ContainsKey((int)r["id"])))
                    store.Add("auditLog", AuditEntry(store, email, operation, entity, null, row));
            else if (before.TryGetValue(id, out var old))
                store.Add("auditLog", AuditEntry(store, email, operation, entity, old, store.Get(entity, id)));
            return result;
        });

        // Users carry their department and user group; a group carries its permissions.
        JsonObject WithRefs(JsonObject user)
        {
            user["department"] = Clone("department", user["departmentId"]);
            user["userGroup"] = Clone("usergroup", user["userGroupId"]);
            user["name"] = $"{user["firstName"]} {user["lastName"]}".Trim();
            user["createdDate"] ??= DateTime.UtcNow;
            user["lastModifiedDate"] = DateTime.UtcNow;
            return user;
        }
        api.MapPost("/user", (JsonObject user) => Api.Ok(store.Add("user", WithRefs(user))));
        api.MapPut("/user", (int id, JsonObject user) =>
        {
            if (!store.Update("user", id, user)) return Api.Error($"user {id} not found", 404);
            WithRefs(store.Get("user", id));
            return Api.Ok(true);
        });
        JsonObject Group(JsonObject group)
        {
            group["permissionDtos"] = group["permissions"]?.DeepClone() ?? new JsonArray();
            group.Remove("permissions");
            return group;
        }
        api.MapPost("/userGroup", (JsonObject group) => Api.Ok(store.Add("usergroup", Group(group))));
        api.MapPut("/userGroup", (int id, JsonObject group) =>
        {
            if (!store.Update("usergroup", id, Group(group))) return Api.Error($"userGroup {id} not found", 404);
            foreach (var user in store.All("user").Where(u => (int?)u["userGroupId"] == id)) WithRefs(user);
            return Api.Ok(true);
        });

        api.MapPost("/admin/audit-logs/search", (SearchRequest search) => List(store.All("auditLog").Reverse(), search));
        api.MapPost("/admin/ofac-audit-logs/search", (SearchRequest search) => List(store.All("ofacAuditLog").Reverse(), search));

        // System tables: a lookup row is added to or changed in its list, e.g. "ManagementCapacity"
        // in managementCapacities.
        JsonArray LookupList(string type)
        {
            var key = char.ToLowerInvariant(type[0]) + type[1..];
            key = key.EndsWith('y') ? key[..^1] + "ies" : key.EndsWith('s') ? key + "es" : key + "s";
            return lookups[key] as JsonArray;
        }
        void Fill(JsonObject row, LookupData data)
        {
            row["name"] = data.Name;
            row["code"] = data.Code ?? "";
            row["enabled"] = data.Enabled;
            if (data.CategoryId != null) row["securityCategoryCodeId"] = data.CategoryId;
            if (data.LotTypeId != null) row["lotTypeId"] = data.LotTypeId;
            if (data.PostingTypeId != null) (row["postingTypeId"], row["description"]) = (data.PostingTypeId, data.PostingDescription);
            if (row.ContainsKey("excludeFromDiscIrs") || data.ExcludeFromDiscIrs) row["excludeFromDiscIrs"] = data.ExcludeFromDiscIrs;
        }
        api.MapPost("/lookup-add", (LookupInDto lookup) =>
        {
            if (LookupList(lookup.LookupType) is not { } list) return Api.Error($"Unknown lookup {lookup.LookupType}");
            var row = new JsonObject { ["id"] = list.Select(r => (int)r["id"]).DefaultIfEmpty(0).Max() + 1 };
            Fill(row, lookup.Data);
            list.Add(row);
            return Api.Ok((int)row["id"]);
        });
        api.MapPut("/lookup-update", (LookupInDto lookup) =>
        {
            if (LookupList(lookup.LookupType)?.FirstOrDefault(r => (int?)r["id"] == lookup.Id) is not JsonObject row)
                return Api.Error($"{lookup.LookupType} {lookup.Id} not found", 404);
            Fill(row, lookup.Data);
            return Api.Ok(true);
        });

        // Departments are stored flat and answered with their address.
        JsonObject Department(JsonObject stored)
        {
            var department = stored.DeepClone().AsObject();
            var address = new JsonObject();
            foreach (var field in new[] { "addressLine1", "addressLine2", "addressLine3", "city", "stateId", "zipCode", "province", "postalCode", "countryId" })
                address[field] = department[field]?.DeepClone();
            address["state"] = LookupRow("states", address["stateId"])?.DeepClone();
            address["country"] = LookupRow("countries", address["countryId"])?.DeepClone();
            department["address"] = address;
            return department;
        }
        api.MapPost("/DepartmentModule/departments/search", (SearchRequest search) => List(store.All("department").Select(Department), search));
        api.MapPost("/DepartmentModule/departments", (JsonObject department) => Api.Ok(Department(store.Add("department", department))));
        api.MapPut("/DepartmentModule/departments", (int id, JsonObject department) =>
            store.Update("department", id, department) ? Api.Ok(true) : Api.Error($"department {id} not found", 404));

        // Holidays are created in a batch; the generic endpoints search and delete them.
        api.MapPost("/holidays", (JsonArray holidays) =>
        {
            foreach (var holiday in holidays.OfType<JsonObject>()) store.Add("holidays", holiday.DeepClone().AsObject());
            return Api.Ok(true);
        });

        // 1099 export: per 1099 party and account, the amounts of the transactions paid to it in the
        // period (post date, else effective date) and department, within the amount range. A posting's
        // credit rows (type 2) repeat its debit's vendor and amount, so each payment counts once. A reversed
        // payment's rows and its reversal's rows (both flagged reversed, 2) do not count.
        api.MapGet("/namedparty/export-1099", (DateTime startDate, DateTime endDate, int? departmentId, decimal? minAmount, decimal? maxAmount) =>
        {
            var rows = store.All("transaction")
                .Where(t => t["vendorId"] != null && (int?)t["transactionTypeId"] != 2 && (int?)t["reversalFlagId"] != 2 && (departmentId == null || (int?)t["departmentId"] == departmentId))
                .Where(t => DateTime.TryParse((string)(t["postDate"] ?? t["effectiveDate"]), out var date) && date.Date >= startDate.Date && date.Date <= endDate.Date)
                .GroupBy(t => ((int)t["vendorId"], (int?)t["accountId"]))
                .Select(g => (Party: store.Get("namedparty", g.Key.Item1), Account: Clone("account", g.Key.Item2), Amount: Math.Abs(g.Sum(t => (decimal)t["amount"]))))
                .Where(r => r.Party != null && (bool?)r.Party["m1099"] == true && (minAmount == null || r.Amount >= minAmount) && (maxAmount == null || r.Amount <= maxAmount))
                .Select(r => new Party1099ExportOutDto
                {
                    TaxId = (string)r.Party["taxId"], IsBusinessTaxCode = (int?)r.Party["taxFlagId"] == 1,
                    Name = $"{r.Party["lastName"]}, {r.Party["firstName"]}".Trim(',', ' '), EntityName = (string)r.Party["orgName"],
                    AddressLine1 = (string)EntityStore.Read(r.Party, "address.addressLine1"), AddressLine2 = (string)EntityStore.Read(r.Party, "address.addressLine2"),
                    City = (string)EntityStore.Read(r.Party, "address.city"), Zip = (string)EntityStore.Read(r.Party, "address.zipCode"),
                    State = (string)LookupRow("states", EntityStore.Read(r.Party, "address.stateId"))?["code"],
                    Country = (string)LookupRow("countries", EntityStore.Read(r.Party, "address.countryId"))?["name"],
                    AccountNo = (string)r.Account?["internalId"], Amount = r.Amount
                });
            return Api.Ok(rows.ToList());
        });
    }

    /// <summary>
    /// An OFAC audit log entry, for the OFAC endpoints to store in "ofacAuditLog".
    /// </summary>
    public static JsonObject OfacEntry(string email, string operation, string partyShortName, bool passed, string rawData) => new()
    {
        ["auditDate"] = DateTime.UtcNow, ["userEmail"] = email, ["operation"] = operation, ["objectType"] = "NamedParty",
        ["entityName"] = partyShortName, ["namedPartyShortName"] = partyShortName, ["passFail"] = passed ? "Pass" : "Fail",
        ["auditType"] = "OFAC", ["details"] = new JsonArray(new JsonObject { ["rawData"] = rawData })
    };

    // An entity audit entry: who changed which record how, with the account and farm it belongs
    // to and its fields (the changed ones with old and new value on update).
    private static JsonObject AuditEntry(EntityStore store, string email, string operation, string entity, JsonObject oldRow, JsonObject newRow)
    {
        var row = newRow ?? oldRow;
        string Text(JsonNode node) => node is JsonValue ? node.ToString() : null;
        var details = new JsonArray();
        foreach (var field in row.Where(p => p.Value is JsonValue && p.Key != "id").Select(p => p.Key))
        {
            var (oldValue, newValue) = (Text(oldRow?[field]), Text(row[field]));
            if (operation != "Updated" || oldValue != newValue)
                details.Add(new JsonObject { ["fieldName"] = field, ["oldValue"] = oldValue, ["newValue"] = newValue });
        }
        var account = row["accountId"] is JsonValue a && a.TryGetValue<int>(out var accountId) ? store.Get("account", accountId) : null;
        var farm = row["farmId"] is JsonValue f && f.TryGetValue<int>(out var farmId) ? store.Get("farm", farmId) : null;
        return new JsonObject
        {
            ["auditDate"] = DateTime.UtcNow, ["userEmail"] = email, ["operation"] = operation, ["auditType"] = "E",
            ["objectType"] = char.ToUpperInvariant(entity[0]) + entity[1..],
            ["entityName"] = Text(row["shortName"] ?? row["name"] ?? row["displayName"]), ["entityIdString"] = row["id"]?.ToString(),
            ["account"] = account == null ? null : new JsonObject { ["accountId"] = account["id"]?.DeepClone(), ["shortName"] = account["shortName"]?.DeepClone(), ["internalId"] = account["internalId"]?.DeepClone() },
            ["farm"] = farm == null ? null : new JsonObject { ["farmId"] = farm["id"]?.DeepClone(), ["shortName"] = farm["shortName"]?.DeepClone(), ["internalId"] = farm["internalId"]?.DeepClone() },
            ["details"] = details
        };
    }
}
