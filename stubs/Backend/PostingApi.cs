// Stand-in for the API server's posting endpoints: the chart of accounts (GL accounts), posting
// transactions of each kind (one stored row per debit or credit line, the posted form kept per
// sequence for viewing and editing) with what their forms read (owners, tax bills, money market
// interest), reversing and suppressing them, and the check register with manual checks.
// Answers carry the nested records of the Out DTOs, filled from the store and lookups.
using System.Globalization;
using System.Text.Json.Nodes;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AutocompleteDtos;
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Dtos.GrainSaleDtos;
using LorvoVel.Shared.Dtos.MoneyMarketDtos;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Mvc;

namespace LorvoVel.Backend;

public static class PostingApi
{
    private static int? Int(JsonNode node, string path) =>
        decimal.TryParse(EntityStore.Read(node, path)?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : null;
    private static decimal Dec(JsonNode node, string path) =>
        decimal.TryParse(EntityStore.Read(node, path)?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    private static string Str(JsonNode node, string path) => EntityStore.Read(node, path)?.ToString();
    private static bool Flag(JsonNode node, string path) => bool.TryParse(Str(node, path), out var b) && b;

    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        var env = ((IEndpointRouteBuilder)api).ServiceProvider.GetRequiredService<IWebHostEnvironment>();
        var lookups = JsonNode.Parse(File.ReadAllText(Path.Combine(env.ContentRootPath, "seed.json")))!["lookups"]!.AsObject();
        JsonNode Lookup(string list, int? id) => (lookups[list] as JsonArray)?.FirstOrDefault(l => id != null && Int(l, "id") == id)?.DeepClone();
        JsonNode Entity(string entity, int? id) => id is { } i ? store.Get(entity, i)?.DeepClone() : null;
        IResult List<T>(List<T> items) => Api.Ok(new ListResultDto<T> { Items = items, TotalItemCount = items.Count });
        IResult Searched(IEnumerable<JsonObject> rows, SearchRequest search)
        {
            var (items, total) = store.Search(rows, search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        }

        // GL accounts with their looked-up type, statement line, tax worksheet and non-farm level.
        JsonObject GLOut(JsonObject gl)
        {
            var o = gl.DeepClone().AsObject();
            o["type"] = Lookup("glAccountTypes", Int(gl, "typeId"));
            o["statementLine"] = Lookup("statementLines", Int(gl, "statementLineId"));
            o["taxWorksheet"] = Lookup("taxWorksheets", Int(gl, "taxWorksheetId"));
            o["nonFarmLevel"] = Lookup("nonFarmLevels", Int(gl, "nonFarmLevelId"));
            return o;
        }
        JsonObject GLByNumber(int number) => store.All("glAccount").FirstOrDefault(g => Int(g, "number") == number);
        api.MapGet("/glAccount/{id:int}", (int id) => store.Get("glAccount", id) is { } gl ? Api.Ok(GLOut(gl)) : Api.Error($"GL account {id} not found", 404));
        api.MapPost("/glAccount/search", (SearchRequest search) => Searched(store.All("glAccount").Select(GLOut), search));
        api.MapPost("/glAccount/find/by-number", ([FromBody] List<int> numbers) => Api.Ok(numbers.Select(GLByNumber).Where(g => g != null).Select(GLOut).ToList()));

        // Pickers: ?input= narrows by text, ?id= picks one.
        IResult Pick(IEnumerable<JsonObject> rows, Func<JsonObject, string> text, HttpRequest r, Action<JsonObject, AutocompleteItemDto> more = null)
        {
            var input = (string)r.Query["input"] ?? "";
            var id = int.TryParse(r.Query["id"], out var i) ? i : (int?)null;
            return List(rows.Where(row => id != null ? Int(row, "id") == id : (text(row) ?? "").Contains(input, StringComparison.OrdinalIgnoreCase))
                .Select(row => { var item = new AutocompleteItemDto { Id = Int(row, "id") ?? 0, Name = text(row), DisplayValue = text(row) }; more?.Invoke(row, item); return item; }).ToList());
        }
        int? Q(HttpRequest r, string name) => int.TryParse(r.Query[name], out var v) ? v : null;
        string PartyName(JsonNode p) => p == null ? null : Str(p, "displayName") ?? Str(p, "orgName") ?? $"{Str(p, "lastName")}, {Str(p, "firstName")}";
        IResult GLPick(IEnumerable<JsonObject> rows, HttpRequest r) => Pick(rows, g => $"{Str(g, "number")} {Str(g, "name")}", r, (g, item) =>
        {
            item.GlAccountNumber = Int(g, "number");
            item.GlAccountTypeId = Int(g, "typeId");
            item.GlAccountNonFarmLevel = Int(g, "nonFarmLevelId");
        });
        api.MapGet("/glAccount/autocomplete", (HttpRequest r) => GLPick(store.All("glAccount"), r));
        // A security's GL accounts: with ?inventory=True the inventory accounts, with ?income=True the income ones.
        api.MapGet("/glAccount/security/autocomplete", (HttpRequest r) => GLPick(store.All("glAccount").Where(g => (r.Query["inventory"] != "True" || Flag(g, "inventory"))
            && (r.Query["income"] != "True" || Int(g, "typeId") == 3)), r));
        api.MapGet("/farm/autocomplete", (HttpRequest r) => Pick(store.All("farm").Where(f => Q(r, "accountId") is not { } a || Int(f, "accountId") == a),
            f => $"{Str(f, "shortName") ?? Str(f, "farmName")} ({Str(f, "internalId")})", r));
        api.MapGet("/namedParty/autocomplete", (HttpRequest r) => Pick(store.All("namedparty"), PartyName, r));
        // The parties a customer portal user can be tied to: those owning an account or interested in one.
        api.MapGet("/namedparty/customer-portal/autocomplete", (HttpRequest r) => Pick(store.All("namedparty").Where(p =>
            store.All("owner").Any(o => Int(o, "ownerPartyId") == Int(p, "id")) || store.All("interestedparty").Any(i => Int(i, "namedPartyId") == Int(p, "id"))), PartyName, r));
        // Counties: with ?withTaxableAcreage=true only those some taxable acreage lies in.
        api.MapGet("/namedParty/countyVendors/autocomplete", (HttpRequest r) => Pick(store.All("namedparty").Where(p => r.Query["withTaxableAcreage"] != "True"
            || store.All("taxableacreage").Any(t => Int(t, "countyPartyId") == Int(p, "id"))), PartyName, r));
        // An account's owners that hold a share, with their party and account.
        api.MapGet("/owner/valid-owners/{accountId:int}", (int accountId) => Api.Ok(store.All("owner")
            .Where(o => Int(o, "accountId") == accountId && Dec(o, "ownership") > 0).Select(o =>
            {
                var owner = o.DeepClone().AsObject();
                owner["ownerParty"] = Entity("namedparty", Int(o, "ownerPartyId"));
                owner["account"] = Entity("account", accountId);
                return owner;
            }).ToList()));
        api.MapGet("/namedParty/vendors/autocomplete", (HttpRequest r) => Pick(store.All("namedparty").Where(p => (p["vendorTypeIds"] as JsonArray)?.Count > 0 || Flag(p, "assignAsVendor")), PartyName, r));

        // Transactions: the rows of each sequence, with their account, farm, GL account, vendor and lookups.
        JsonObject TransactionOut(JsonObject t)
        {
            var o = t.DeepClone().AsObject();
            var account = Entity("account", Int(t, "accountId"));
            if (account != null) account["department"] = Entity("department", Int(account, "departmentId"));
            o["account"] = account;
            o["department"] = Entity("department", Int(t, "departmentId"));
            o["farm"] = Entity("farm", Int(t, "farmId"));
            o["glAccount"] = store.Get("glAccount", Int(t, "glAccountId") ?? 0) is { } gl ? GLOut(gl) : null;
            o["vendor"] = Entity("namedparty", Int(t, "vendorId"));
            o["operationType"] = Lookup("operationTypes", Int(t, "operationTypeId"));
            o["transactionType"] = Lookup("transactionTypes", Int(t, "transactionTypeId"));
            o["transactionStatus"] = Lookup("transactionStatuses", Int(t, "transactionStatusId"));
            o["reversalFlag"] = Lookup("reversalFlags", Int(t, "reversalFlagId"));
            o["transactionSubType"] = Lookup("transactionSubTypes", Int(t, "transactionSubTypeId"));
            return o;
        }
        IEnumerable<JsonObject> Sequence(int sequence) => store.All("transaction").Where(t => Int(t, "sequence") == sequence);
        int NextSequence() => store.All("transactionDetail").Select(d => Int(d, "id") ?? 0).DefaultIfEmpty(0).Max() + 1;

        // Stores one posted form: its rows (debit type 1, credit type 2) and the form itself, under
        // the form's sequence (editing) or a new one. Each line: account, farm, GL account, vendor, amount, description.
        List<JsonObject> Post(HttpRequest r, int operationTypeId, string detailKey, JsonObject form,
            IEnumerable<(int? Department, int? Account, int? Farm, int? GL, int? Vendor, decimal Amount, int Type, string Description)> lines)
        {
            var sequence = Int(form, "sequence") ?? 0;
            if (sequence <= 0) sequence = NextSequence();
            foreach (var old in Sequence(sequence).ToList()) store.Delete("transaction", Int(old, "id")!.Value);
            form["sequence"] = sequence;
            store.Add("transactionDetail", new JsonObject { ["id"] = sequence, ["operationTypeCode"] = operationTypeId, [detailKey] = form.DeepClone() });
            var statusId = Int(form, "transactionStatusId") ?? 1;
            var effective = Str(form, "effectiveDate") ?? DateTime.Today.ToString("yyyy-MM-dd");
            return lines.Where(l => l.Amount != 0 || l.GL != null).Select(l => TransactionOut(store.Add("transaction", new JsonObject
            {
                ["sequence"] = sequence, ["departmentId"] = l.Department, ["accountId"] = l.Account, ["farmId"] = l.Farm, ["glAccountId"] = l.GL,
                ["vendorId"] = l.Vendor, ["amount"] = l.Amount, ["description"] = l.Description, ["transactionTypeId"] = l.Type,
                ["operationTypeId"] = operationTypeId, ["transactionStatusId"] = statusId, ["reversalFlagId"] = 1, ["statementFlag"] = true,
                ["effectiveDate"] = effective, ["postDate"] = statusId == 1 ? Str(form, "postDate") ?? effective : null,
                ["checkNumber"] = Int(form, "checkNumber"), ["autoCheck"] = Flag(form, "autoCheck"), ["bulkPost"] = Flag(form, "bulkPost"),
                ["suppressFee"] = Flag(form, "suppressFee"), ["postingCodeId"] = Int(form, "postingCodeId"), ["units"] = form["units"]?.DeepClone(),
                ["invoiceNumber"] = Str(form, "invoiceNumber"), ["transactionSubTypeId"] = Int(form, "transactionSubTypeId"),
                ["createdByUser"] = Int(signIn.CurrentUser(r, store), "id")
            }))).ToList();
        }
        IResult Posted(List<JsonObject> rows) => List(rows);
        int? GL(int number) => Int(GLByNumber(number), "id");

        // An account's cash: what posted rows debited to cash (GL 10000) less what they credited.
        api.MapGet("/account/{id:int}/cash-balance", (int id) => Api.Ok(store.All("transaction")
            .Where(t => Int(t, "accountId") == id && Int(t, "transactionStatusId") == 1 && Int(t, "glAccountId") == GL(10000) && GL(10000) != null)
            .Sum(t => Int(t, "transactionTypeId") == 1 ? Dec(t, "amount") : -Dec(t, "amount"))));
        // The users of the Operations group, whom the transactions page filters by.
        api.MapGet("/user/operationsGroup", () => Api.Ok(store.All("user").Where(u => Str(u, "userGroup.name") == "Operations").ToList()));
        api.MapPost("/transaction/search", (SearchRequest search) => Searched(store.All("transaction").Select(TransactionOut), search));
        api.MapGet("/transaction/details/{sequence:int}", (int sequence) =>
            store.Get("transactionDetail", sequence) is { } d ? Api.Ok(d) : Api.Error($"Transaction {sequence} not found", 404));
        api.MapGet("/transaction/currentTransactionSequence", () => Api.Ok(NextSequence()));

        IEnumerable<(int?, int?, int?, int?, int?, decimal, int, string)> DebitCredit(JsonObject f) => new[]
        {
            (Int(f, "departmentId"), Int(f, "accountId"), Int(f, "farmId"), Int(f, "debitGLAccountId"), Int(f, "vendorId"), Dec(f, "amount"), 1, Str(f, "description")),
            (Int(f, "departmentId"), Int(f, "accountId"), Int(f, "farmId"), Int(f, "creditGLAccountId"), Int(f, "vendorId"), Dec(f, "amount"), 2, Str(f, "description"))
        };
        api.MapPost("/transaction/post/debit-credit", (HttpRequest r, JsonObject f) => Posted(Post(r, 1, "debitCreditTransaction", f, DebitCredit(f))));
        api.MapPost("/transaction/edit/debit-credit", (HttpRequest r, JsonObject f) => Posted(Post(r, 1, "debitCreditTransaction", f, DebitCredit(f))));

        // Owner distributions: each owner's check amount paid out of the account's cash (GL 10000).
        IEnumerable<(int?, int?, int?, int?, int?, decimal, int, string)> Distributions(JsonObject f) =>
            (f["ownerDistributions"] as JsonArray ?? new JsonArray()).SelectMany(d =>
            {
                var owner = store.Get("owner", Int(d, "ownerId") ?? 0);
                var line = (Int(f, "departmentId"), Int(f, "accountId"), (int?)null, GL(10000), Int(owner, "ownerPartyId"), Dec(d, "checkAmount"), 2, Str(d, "description"));
                return new[] { line with { Item4 = GL(20000) ?? GL(10000), Item7 = 1 }, line };
            });
        api.MapPost("/transaction/post/owner-distributions", (HttpRequest r, JsonObject f) => Posted(Post(r, 3, "ownerDistribution", f, Distributions(f))));
        api.MapPut("/transaction/owner-distributions", (HttpRequest r, JsonObject f) => Posted(Post(r, 3, "ownerDistribution", f, Distributions(f))));

        // Patronage: cash (10000) and CO-OP stock (15000) debits against the patronage refunds on grain (31500) and supplies (31502).
        IEnumerable<(int?, int?, int?, int?, int?, decimal, int, string)> Patronage(JsonObject f)
        {
            (int?, int?, int?, int?, int?, decimal, int, string) Line(int? gl, string field, int type) =>
                (Int(f, "departmentId"), Int(f, "accountId"), Int(f, "farmId"), gl, Int(f, "vendorId"), Dec(f, (type == 1 ? "debitAmount_" : "creditAmount_") + field), type,
                    Str(f, (type == 1 ? "debitDescription_" : "creditDescription_") + field));
            return new[] { Line(GL(10000), "CashAccount10000", 1), Line(GL(15000), "CashAccount15000", 1),
                Line(GL(31500), "TaxableGrainPatronage", 2), Line(GL(31502), "TaxableSupplies", 2) }
                .Where(l => l.Item6 != 0);
        }
        api.MapPost("/transaction/post/patronage", (HttpRequest r, JsonObject f) => Posted(Post(r, 4, "patronageTransaction", f, Patronage(f))));
        api.MapPut("/transaction/patronage", (HttpRequest r, JsonObject f) => Posted(Post(r, 4, "patronageTransaction", f, Patronage(f))));

        // Tax bill payment: each chosen bill's amount due paid from cash (10000) to the county against real estate
        // taxes (60500), the bill marked paid by the sequence. Lazy, so that the bill reads the sequence Post gives the form.
        IEnumerable<(int?, int?, int?, int?, int?, decimal, int, string)> TaxBills(JsonObject f) =>
            (f["taxBillIds"] as JsonArray ?? new JsonArray()).Select(id => store.Get("taxbill", (int?)id ?? 0)).Where(b => b != null).SelectMany(b =>
            {
                store.Update("taxbill", Int(b, "id")!.Value, new JsonObject
                {
                    ["taxBillStatusId"] = 2, ["datePaid"] = Str(f, "effectiveDate"), ["transactionSequenceNumber"] = Int(f, "sequence")
                });
                var acreage = store.Get("taxableacreage", Int(b, "taxableAcreageId") ?? 0);
                var line = (Int(f, "departmentId"), Int(acreage, "accountId"), Int(acreage, "farmId"), GL(10000), Int(acreage, "countyPartyId"),
                    Dec(b, "amountDue"), 2, Str(f, "description"));
                return new[] { line with { Item4 = GL(60500) ?? GL(10000), Item7 = 1 }, line };
            });
        // A tax bill with its taxable acreage (farm with account and status, county) and department.
        JsonObject TaxBillOut(JsonObject b)
        {
            var o = b.DeepClone().AsObject();
            var acreage = Entity("taxableacreage", Int(b, "taxableAcreageId"));
            var farm = acreage == null ? null : Entity("farm", Int(acreage, "farmId"));
            if (farm != null)
            {
                farm["account"] = Entity("account", Int(farm, "accountId"));
                farm["status"] = Lookup("accountStatuses", Int(farm, "statusId"));
            }
            if (acreage != null)
            {
                acreage["farm"] = farm;
                acreage["countyParty"] = Entity("namedparty", Int(acreage, "countyPartyId"));
            }
            o["taxableAcreage"] = acreage;
            o["department"] = Entity("department", Int(b, "departmentId"));
            return o;
        }
        api.MapPost("/taxbill/search", (SearchRequest search) => Searched(store.All("taxbill").Select(TaxBillOut), search));
        JsonObject TaxBillDetails(JsonObject f)
        {
            var bills = (f["taxBillIds"] as JsonArray ?? new JsonArray()).Select(id => store.Get("taxbill", (int?)id ?? 0)).Where(b => b != null).Select(TaxBillOut).ToList();
            f["taxBills"] = new JsonArray(bills.ToArray<JsonNode>());
            f["accountId"] = bills.Select(b => Int(b, "taxableAcreage.accountId")).FirstOrDefault();
            f["countyId"] = bills.Select(b => Int(b, "taxableAcreage.countyPartyId")).FirstOrDefault();
            f["taxYear"] = bills.Select(b => Int(b, "taxYear")).FirstOrDefault();
            return f;
        }
        api.MapPost("/transaction/post/tax-bill-payment", (HttpRequest r, JsonObject f) => Posted(Post(r, 5, "taxBillTransactionDetailsDto", TaxBillDetails(f), TaxBills(f))));
        api.MapPut("/transaction/tax-bill-payment", (HttpRequest r, JsonObject f) => Posted(Post(r, 5, "taxBillTransactionDetailsDto", TaxBillDetails(f), TaxBills(f))));

        // Money market interest: each account's interest credited to its GL account against cash (10000).
        api.MapPost("/transaction/post/money-market-interest", (HttpRequest r, JsonObject f) => Posted(Post(r, 7, "moneyMarketInterestTransactionDto", f,
            (f["items"] as JsonArray ?? new JsonArray()).SelectMany(i => new (int?, int?, int?, int?, int?, decimal, int, string)[]
            {
                (Int(i, "departmentId"), Int(i, "accountId"), null, GL(10000), null, Dec(i, "amount"), 1, Str(i, "description")),
                (Int(i, "departmentId"), Int(i, "accountId"), null, Int(i, "glAccountId"), null, Dec(i, "amount"), 2, Str(i, "description"))
            }).ToList())));

        // Money market interest rates: the days with an interest rate factor for the security, and each account's
        // interest from them: for each day, its balance in the security's GL account (posted rows effective by then)
        // times the day's factor. An actual interest received is spread over the accounts in proportion.
        List<JsonObject> Rates(int securityId) => store.All("InterestRate").Where(r => Int(r, "securityId") == securityId).OrderBy(r => Str(r, "day")).ToList();
        IResult RateDay(int securityId, bool last) => Rates(securityId) is { Count: > 0 } rates
            ? Api.Ok(DateTime.Parse(Str(last ? rates[^1] : rates[0], "day")!, CultureInfo.InvariantCulture)) : Api.Ok(DateTime.Today);
        api.MapGet("/moneymarket/datefrom", (int securityId) => RateDay(securityId, false));
        api.MapGet("/moneymarket/dateto", (int securityId) => RateDay(securityId, true));
        api.MapGet("/moneymarket/interest", (int securityId, DateTime dateFrom, DateTime dateTo, decimal? actualInterest) =>
        {
            var security = store.Get("security", securityId);
            var gl = Int(security, "glAccountId");
            var rates = Rates(securityId).Select(r => (Day: DateTime.Parse(Str(r, "day")!, CultureInfo.InvariantCulture), Factor: Dec(r, "factor")))
                .Where(r => r.Day >= dateFrom.Date && r.Day <= dateTo.Date).ToList();
            var rows = store.All("transaction").Where(t => gl != null && Int(t, "glAccountId") == gl && Int(t, "transactionStatusId") == 1).ToList();
            var interests = rows.Select(t => Int(t, "accountId")).Distinct().Select(accountId =>
            {
                var account = store.Get("account", accountId ?? 0);
                decimal Balance(DateTime day) => rows.Where(t => Int(t, "accountId") == accountId && DateTime.Parse(Str(t, "effectiveDate") ?? "0001-01-01", CultureInfo.InvariantCulture) <= day)
                    .Sum(t => Int(t, "transactionTypeId") == 1 ? Dec(t, "amount") : -Dec(t, "amount"));
                var estimated = Math.Round(rates.Sum(r => Balance(r.Day) * r.Factor), 2);
                return new AccountInterestDto
                {
                    AccountId = accountId ?? 0, AccountName = Str(account, "shortName"), SecurityId = securityId, SecurityName = Str(security, "name"),
                    GlAccountId = Int(security, "incomeGLAccountId") ?? gl ?? 0, DepartmentId = Int(account, "departmentId") ?? 0,
                    DepartmentName = Str(store.Get("department", Int(account, "departmentId") ?? 0), "name"), EstimatedInterest = estimated, EstimatedInterestAmount = estimated
                };
            }).Where(i => i.EstimatedInterest != 0).ToList();
            var total = interests.Sum(i => i.EstimatedInterest);
            foreach (var i in interests.Where(_ => actualInterest != null && total != 0))
            {
                i.ActualInterest = i.ActualInterestAmount = Math.Round(actualInterest!.Value * i.EstimatedInterest / total, 2);
                i.Difference = i.ActualInterest - i.EstimatedInterest;
            }
            return Api.Ok(new MoneyMarketInterestDto
            {
                AccountInterests = interests, TotalEstimatedInterest = total, TotalActualInterest = actualInterest, TotalDifference = actualInterest - total
            });
        });

        // Grain sale settlement: the check amount into cash (10000), the gross sale to grain sales, each deduction as an expense.
        IEnumerable<(int?, int?, int?, int?, int?, decimal, int, string)> Settlement(JsonObject f)
        {
            (int?, int?, int?, int?, int?, decimal, int, string) Line(int? gl, decimal amount, int type, string description) =>
                (Int(f, "departmentId"), Int(f, "accountId"), Int(f, "farmId"), gl, null, amount, type, description);
            var deductions = new[] { "checkOff", "storage", "shelling", "marketing", "drying", "trucking", "inFund" };
            var farm = Str(f, "farmName");
            return deductions.Select(d => Line(GL(60000) ?? GL(10000), Dec(f, d), 1, Str(f, d + "Description")))
                .Append(Line(GL(10000), Dec(f, "checkAmount"), 1, farm))
                .Append(Line(GL(40000) ?? GL(10000), Dec(f, "checkAmount") + deductions.Sum(d => Dec(f, d)), 2, farm))
                .Where(l => l.Item6 != 0);
        }
        // The settled commitments are marked with the settlement's sequence; those an edit dropped are free again.
        List<JsonObject> Settle(List<JsonObject> rows, JsonObject f)
        {
            foreach (var c in store.All("commitment").Where(c => Int(c, "settledSequence") == Int(f, "sequence")))
                store.Update("commitment", Int(c, "id")!.Value, new JsonObject { ["settledSequence"] = null });
            foreach (var settlement in f["settlements"] as JsonArray ?? new JsonArray())
                store.Update("commitment", Int(settlement, "commitmentId") ?? 0, new JsonObject { ["settledSequence"] = Int(f, "sequence") });
            return rows;
        }
        api.MapPost("/settlement/create", (HttpRequest r, JsonObject f) => Posted(Settle(Post(r, 6, "grainSaleSettlementTransactionDto", f, Settlement(f)), f)));
        api.MapPut("/settlement/update", (HttpRequest r, JsonObject f) => Posted(Settle(Post(r, 6, "grainSaleSettlementTransactionDto", f, Settlement(f)), f)));

        // Pending sequences are posted on demand; reversing adds the opposite rows; suppressing hides them from statements.
        IResult Change(int sequence, Func<List<JsonObject>, string> change)
        {
            var rows = Sequence(sequence).ToList();
            if (rows.Count == 0) return Api.Error($"Transaction {sequence} not found", 404);
            return change(rows) is { } error ? Api.Error(error) : Api.Ok(true);
        }
        api.MapPost("/transaction/post/{sequence:int}", (int sequence) => Change(sequence, rows =>
        {
            foreach (var t in rows) store.Update("transaction", Int(t, "id")!.Value, new JsonObject { ["transactionStatusId"] = 1, ["postDate"] = DateTime.Today.ToString("yyyy-MM-dd") });
            return null;
        }));
        api.MapPost("/transaction/reverse/{sequence:int}", (int sequence) => Change(sequence, rows =>
        {
            if (rows.Any(t => Int(t, "reversalFlagId") != 1)) return "The transaction is already reversed.";
            foreach (var t in rows)
            {
                store.Update("transaction", Int(t, "id")!.Value, new JsonObject { ["reversalFlagId"] = 2 });
                var reversal = t.DeepClone().AsObject();
                reversal.Remove("id");
                reversal["transactionTypeId"] = Int(t, "transactionTypeId") == 1 ? 2 : 1;
                reversal["reversalFlagId"] = 2;
                reversal["postDate"] = DateTime.Today.ToString("yyyy-MM-dd");
                store.Add("transaction", reversal);
            }
            return null;
        }));
        foreach (var (path, flag) in new[] { ("suppress", false), ("unSuppress", true) })
            api.MapPost($"/transaction/{path}/{{sequence:int}}", (int sequence) => Change(sequence, rows =>
            {
                foreach (var t in rows) store.Update("transaction", Int(t, "id")!.Value, new JsonObject { ["statementFlag"] = flag });
                return null;
            }));

        // Checks: manual checks and auto checks, with the status lookup and payee of each.
        JsonObject CheckOut(JsonObject c)
        {
            var o = c.DeepClone().AsObject();
            var vendor = store.Get("namedparty", Int(c, "vendorId") ?? 0);
            o["checkStatus"] = Lookup("checkStatuses", Int(c, "checkStatusId"));
            o["firstName"] = Str(vendor, "firstName");
            o["lastName"] = Str(vendor, "lastName");
            o["orgName"] = Str(vendor, "orgName") ?? (vendor == null ? Str(c, "vendorName") : null);
            return o;
        }
        int NextCheckNumber() => store.All("check").Select(c => Int(c, "checkNumber") ?? 0).DefaultIfEmpty(1000).Max() + 1;
        JsonObject ByNumber(int number) => store.All("check").FirstOrDefault(c => Int(c, "checkNumber") == number);
        IResult SetCheck(int? number, JsonObject changes) =>
            number is { } n && ByNumber(n) is { } c && store.Update("check", Int(c, "id")!.Value, changes) ? Api.Ok(CheckOut(c)) : Api.Error($"Check {number} not found", 404);

        api.MapPost("/check/checks/search", (SearchRequest search) => Searched(store.All("check").Select(CheckOut), search));
        api.MapPost("/check/summary", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("check").Select(CheckOut), new SearchRequest(0, 0, null, search.Filters));
            return Api.Ok(new SummaryModelDto(new List<SummaryItemDto> { new("Checks", total), new("Total Amount", items.Sum(c => Dec(c, "amount")).ToString("C2")) }));
        });
        api.MapPost("/check/addCheck", (HttpRequest r, JsonObject dto) =>
        {
            var check = dto.DeepClone().AsObject();
            check["checkNumber"] = NextCheckNumber();
            check["checkStatusId"] = 1;
            check["postWritten"] = Str(dto, "date") ?? DateTime.Today.ToString("yyyy-MM-dd");
            check["issuerDisplayName"] = Str(signIn.CurrentUser(r, store), "name");
            return Api.Ok(Int(store.Add("check", check), "checkNumber"));
        });
        api.MapGet("/check/getChecksToPrint", (int? departmentId) => Api.Ok(store.All("check")
            .Where(c => Int(c, "checkStatusId") == 1 && (departmentId == null || Int(c, "departmentId") == departmentId)).Select(c => new CheckOutDto
            {
                Id = Int(c, "checkNumber") ?? 0, Amount = Dec(c, "amount"), AccountShortName = Str(c, "accountName"), FarmShortName = Str(c, "farmName"),
                VendorShortName = Str(c, "vendorName"), OFACPassed = true
            }).ToList()));
        api.MapPost("/check/printChecks", (int? departmentId) =>
        {
            var numbers = store.All("check").Where(c => Int(c, "checkStatusId") == 1 && (departmentId == null || Int(c, "departmentId") == departmentId))
                .Select(c => Int(c, "checkNumber")!.Value).ToList();
            if (numbers.Count == 0) return Results.NoContent();
            foreach (var n in numbers) SetCheck(n, new JsonObject { ["checkStatusId"] = 2 });
            return Api.Ok(new PrintChecksOutDto { CheckNumbers = numbers });
        });
        api.MapPost("/check/setCheckStatus/{statusId:int}", (int statusId, [FromBody] int[] numbers) =>
        {
            foreach (var n in numbers) SetCheck(n, new JsonObject { ["checkStatusId"] = statusId });
            return Api.Ok(true);
        });
        api.MapPut("/check/{number:int}/clearCheck", (int number, [FromBody] DateTime? dateCleared) =>
            SetCheck(number, new JsonObject { ["checkStatusId"] = 7, ["dateCleared"] = dateCleared }));
        api.MapPut("/check/stopPayCheck", (JsonObject dto) => SetCheck(Int(dto, "checkNumber"), new JsonObject { ["checkStatusId"] = 3 }));
        api.MapPut("/check/removeClearedStatusAndDate", (JsonObject dto) => SetCheck(Int(dto, "checkNumber"), new JsonObject { ["checkStatusId"] = 2, ["dateCleared"] = null }));
        api.MapPut("/check/reprintCheck", ([FromBody] int number) => ByNumber(number) is null ? Api.Error($"Check {number} not found", 404)
            : Api.Ok(new PrintChecksOutDto { CheckNumbers = new() { number } }));
        api.MapGet("/check/updateOutstandingStatus", () => Api.Ok<CheckRegisterBaseDto>(null));
    }
}
