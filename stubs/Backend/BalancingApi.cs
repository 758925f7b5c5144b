// Stand-in for the API server's balancing endpoints: money market interest rates, department
// balancing of the day, division balancing with the end-of-day and start-of-day runs, the fee
// schedule of GL balances, and budgeting (factors, generated budgets, crop income budgets).
using System.Globalization;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Mvc;
using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Budgeting;
using LorvoVel.Shared.Dtos.Org;
using LorvoVel.Shared.Dtos.DivisionBalancing;
using LorvoVel.Shared.Queries;

namespace LorvoVel.Backend;

public static class BalancingApi
{
    private static int? Id(JsonNode node, string path) => decimal.TryParse(EntityStore.Read(node, path)?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? (int)d : null;
    private static decimal Dec(JsonNode node, string path) => decimal.TryParse(EntityStore.Read(node, path)?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
    private static bool Flag(JsonNode node, string path) => bool.TryParse(EntityStore.Read(node, path)?.ToString(), out var b) && b;
    private static DateOnly Date(JsonNode node, string path) => DateOnly.FromDateTime(DateTime.Parse(EntityStore.Read(node, path)!.ToString()));

    public static void Map(RouteGroupBuilder api, EntityStore store, SignIn signIn)
    {
        var env = ((IEndpointRouteBuilder)api).ServiceProvider.GetRequiredService<IWebHostEnvironment>();
        var bankAccounts = JsonNode.Parse(File.ReadAllText(Path.Combine(env.ContentRootPath, "seed.json")))!["lookups"]!["bankAccounts"]!.AsArray();

        // The processing date ("processingdate" row; today until the first end of day) and whether its day has started.
        JsonObject Day() => store.All("processingdate").FirstOrDefault()
            ?? store.Add("processingdate", new JsonObject { ["current"] = DateTime.Today.ToString("yyyy-MM-dd"), ["isCurrentDayStarted"] = false });
        DateOnly Current() => Date(Day(), "current");
        IResult Run(string entity, string step)
        {
            var run = store.Add(entity, new JsonObject { ["status"] = (int)WorkflowStatus.Success, ["lastExecutedStepName"] = step });
            return Api.Ok(((int)run["id"]!).ToString());
        }
        IResult Status(string entity, JsonObject run) => run == null ? Results.NotFound()
            : Api.Ok(new EndOfDayStateDto { Status = (WorkflowStatus)Id(run, "status")!, LastExecutedStepName = (string)run["lastExecutedStepName"] });

        // Interest rates: one call stores a security's daily factors; a day sent without a factor (0) has none stored.
        // Every stored day up to the processing date can still be changed.
        api.MapPost("/InterestRate", (JsonArray rates) => Api.Ok(rates.OfType<JsonObject>().Select(r => r.DeepClone().AsObject()).Select(rate =>
        {
            var stored = store.All("InterestRate").FirstOrDefault(r => Id(r, "securityId") == Id(rate, "securityId") && Date(r, "day") == Date(rate, "day"));
            rate.Remove("id");
            if (stored != null && Dec(rate, "factor") == 0) store.Delete("InterestRate", (int)stored["id"]!);
            else if (stored != null) store.Update("InterestRate", (int)stored["id"]!, rate);
            return stored == null && Dec(rate, "factor") != 0 ? store.Add("InterestRate", rate) : stored;
        }).Where(r => r != null && Dec(r, "factor") != 0).ToList()));
        api.MapPost("/InterestRate/search", (SearchRequest search) =>
        {
            var (items, total) = store.Search(store.All("InterestRate"), search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items.Select(r => r.DeepClone().AsObject().Also(c => c["enabled"] = Date(r, "day") <= Current())).ToList(), TotalItemCount = total });
        });

        // Department balancing of the processing date, its totals worked out as the server does.
        JsonObject Balancing(int departmentId, DateOnly date) =>
            store.All("departmentbalancing").FirstOrDefault(b => Id(b, "departmentId") == departmentId && Date(b, "processingDate") == date);
        JsonObject Totals(JsonObject b, int departmentId, DateOnly date)
        {
            var previous = store.All("departmentbalancing").Where(p => Id(p, "departmentId") == departmentId && Date(p, "processingDate") < date)
                .OrderBy(p => Date(p, "processingDate")).LastOrDefault();
            b["previousCashBalance"] = previous == null ? 0 : Dec(previous, "endingCashBalance");
            b["cashManagementTotal"] = Dec(b, "cashManagementSales") - Dec(b, "cashManagementPurchases");
            b["incomeTotal"] = Dec(b, "incomeDeposits") + Dec(b, "incomeEscrow") + Dec(b, "incomeInterest") + Dec(b, "incomeNonCheckItems");
            b["expensesTotal"] = Dec(b, "expensesDisbursements") + Dec(b, "expensesEscrow") + Dec(b, "expensesNonExpenseItems");
            b["miscTotal"] = Dec(b, "miscAutoFees") + Dec(b, "miscManualFees");
            b["endingCashBalance"] = Dec(b, "previousCashBalance") + Dec(b, "cashManagementTotal") + Dec(b, "incomeTotal") - Dec(b, "expensesTotal") - Dec(b, "miscTotal");
            // The farm side: the opening balance and the amounts of the department's transactions posted that day.
            b["cashBalanceFromFarm"] = Dec(b, "previousCashBalance") + store.All("transaction")
                .Where(t => Id(t, "departmentId") == departmentId && EntityStore.Read(t, "effectiveDate") != null && Date(t, "effectiveDate") == date).Sum(t => Dec(t, "amount"));
            b["difference"] = Dec(b, "endingCashBalance") - Dec(b, "cashBalanceFromFarm");
            return b;
        }
        IResult Save(int departmentId, int? id, JsonObject body)
        {
            var date = Current();
            if (id == null && Balancing(departmentId, date) != null) return Api.Error("The data has been modified. Please refresh and re-enter your changes.");
            foreach (var key in new[] { "id", "departmentId", "processingDate", "isSubmitted", "previousCashBalance" }) body.Remove(key);
            body["lastModifiedDate"] = DateTime.UtcNow;
            if (id == null) return Api.Ok(store.Add("departmentbalancing", Totals(body, departmentId, date).Also(b => { b["departmentId"] = departmentId; b["processingDate"] = date.ToString("yyyy-MM-dd"); })));
            var stored = store.Get("departmentbalancing", id.Value);
            if (stored == null || Flag(stored, "isSubmitted")) return Api.Error("The balancing can no longer be changed.");
            store.Update("departmentbalancing", id.Value, body);
            return Api.Ok(Totals(stored, departmentId, date));
        }
        api.MapGet("/departments/{id:int}/today-balancing", (int id) =>
            Api.Ok(Balancing(id, Current()) is { } b ? Totals(b, id, Current()) : Totals(new JsonObject { ["id"] = 0, ["processingDate"] = Current().ToString("yyyy-MM-dd") }, id, Current())));
        api.MapPost("/departments/{id:int}/balancing", (int id, JsonObject body) => Save(id, null, body));
        api.MapPut("/balancing/{id:int}", (int id, JsonObject body) => store.Get("departmentbalancing", id) is { } b ? Save(Id(b, "departmentId")!.Value, id, body) : Api.Error("Balancing not found", 404));
        api.MapPost("/departments/{id:int}/balancing/submit", (int id) =>
        {
            if (Balancing(id, Current()) is not { } b) return Api.Error("Save the balancing first.");
            if (Dec(Totals(b, id, Current()), "difference") != 0) return Api.Error("The ending cash balance differs from the farm's.");
            store.Update("departmentbalancing", (int)b["id"]!, new JsonObject { ["isSubmitted"] = true });
            return Api.Ok(true);
        });
        api.MapPost("/balancing/{id:int}/re-open", (int id) =>
            store.Update("departmentbalancing", id, new JsonObject { ["isSubmitted"] = false }) ? Api.Ok(true) : Api.Error("Balancing not found", 404));
        // A check is unprinted while its isPrinted flag is false.
        api.MapGet("/departments/{id:int}/checks-status", (int id) => Api.Ok(new DepartmentChecksStatusDto
        {
            HasUnprintedChecks = store.All("check").Any(c => Id(c, "departmentId") == id && EntityStore.Read(c, "isPrinted")?.ToString() == "false")
        }));
        api.MapGet("/departments/balancing-status", () => Api.Ok(store.All("department").Select(d => new
        {
            DepartmentId = (int)d["id"]!,
            IsSubmitted = Balancing((int)d["id"]!, Current()) is { } b && Flag(b, "isSubmitted")
        })));

        // Division balancing works on the oldest day not yet confirmed (a day before the processing date
        // after the end of day), else on the processing date. Each department has a row of that day with
        // the figures of its balancing, and each bank account a bank balance row.
        DateOnly WorkDay() => store.All("divisionbalance").Where(b => !Flag(b, "isConfirmed") && Date(b, "processingDate") < Current())
            .Select(b => (DateOnly?)Date(b, "processingDate")).Min() ?? Current();
        List<JsonObject> DivisionBalances(DateOnly date)
        {
            foreach (var department in store.All("department"))
            {
                var departmentId = (int)department["id"]!;
                var row = store.All("divisionbalance").FirstOrDefault(b => Id(b, "departmentId") == departmentId && Date(b, "processingDate") == date);
                var last = store.All("divisionbalance").Where(b => Id(b, "departmentId") == departmentId && Date(b, "processingDate") < date).OrderBy(b => Date(b, "processingDate")).LastOrDefault();
                row ??= store.Add("divisionbalance", new JsonObject
                {
                    ["departmentId"] = departmentId, ["name"] = (string)department["name"], ["processingDate"] = date.ToString("yyyy-MM-dd"),
                    ["previousFeeBalance"] = last == null ? 0 : Dec(last, "previousFeeBalance") + Dec(last, "feesTakenToday") - Dec(last, "lessFeesTransferred")
                });
                if (Flag(row, "isConfirmed")) continue;
                var b = Balancing(departmentId, date) is { } stored ? Totals(stored, departmentId, date) : new JsonObject();
                store.Update("divisionbalance", (int)row["id"]!, new JsonObject
                {
                    ["previousCashBalance"] = Dec(b, "previousCashBalance"), ["cashManagement"] = Dec(b, "cashManagementTotal"),
                    ["deposits"] = Dec(b, "incomeDeposits"), ["checksIssued"] = Dec(b, "expensesDisbursements"),
                    ["escrowDeposits"] = Dec(b, "incomeEscrow"), ["escrowChecksIssued"] = Dec(b, "expensesEscrow"), ["feesTakenToday"] = Dec(b, "miscTotal"),
                    ["miscItems"] = Dec(b, "incomeInterest") + Dec(b, "incomeNonCheckItems") - Dec(b, "expensesNonExpenseItems"),
                    ["isSubmitted"] = Flag(b, "isSubmitted"), ["cashManagementDetails"] = b["cashManagementDetails"]?.DeepClone() ?? new JsonArray()
                });
            }
            return store.All("divisionbalance").Where(b => Date(b, "processingDate") == date).ToList();
        }
        List<JsonObject> BankBalances(DateOnly date)
        {
            foreach (var account in bankAccounts.Where(a => !store.All("divisionbankbalance").Any(b => Date(b, "processingDate") == date && !Flag(b, "isManuallyCreated") && Id(b, "bankAccountId") == Id(a, "id"))))
                store.Add("divisionbankbalance", new JsonObject
                {
                    ["name"] = (string)account!["name"], ["bankAccountId"] = Id(account, "id"), ["bankAccountNumber"] = (string)account["code"],
                    ["processingDate"] = date.ToString("yyyy-MM-dd"), ["balance"] = 0
                });
            return store.All("divisionbankbalance").Where(b => Date(b, "processingDate") == date).ToList();
        }
        void Upsert(string entity, JsonArray rows, DateOnly date)
        {
            foreach (var row in (rows ?? new JsonArray()).OfType<JsonObject>().Select(r => r.DeepClone().AsObject()))
            {
                row["processingDate"] = date.ToString("yyyy-MM-dd");
                if (Id(row, "id") is int id && id > 0) store.Update(entity, id, row);
                else store.Add(entity, row.Also(r => r.Remove("id")));
            }
        }
        api.MapGet("/divisions/balances", () => Api.Ok(DivisionBalances(WorkDay())));
        api.MapGet("/divisions/bank-balances", () => Api.Ok(BankBalances(WorkDay())));
        api.MapPost("/divisions/balances", (JsonObject body) =>
        {
            Upsert("divisionbalance", body["divisionBalances"] as JsonArray, WorkDay());
            Upsert("divisionbankbalance", body["bankBalances"] as JsonArray, WorkDay());
            return Api.Ok(true);
        });
        api.MapDelete("/divisions/balances", ([FromBody] DeleteBalancesDto body) =>
        {
            foreach (var id in body.DivisionBalanceIds ?? new List<int>()) store.Delete("divisionbalance", id);
            foreach (var id in body.BankBalanceIds ?? new List<int>()) store.Delete("divisionbankbalance", id);
            return Api.Ok(true);
        });
        api.MapPost("/divisions/balances/confirm", () =>
        {
            var date = WorkDay();
            foreach (var b in DivisionBalances(date)) store.Update("divisionbalance", (int)b["id"]!, new JsonObject { ["isConfirmed"] = true });
            foreach (var b in BankBalances(date)) store.Update("divisionbankbalance", (int)b["id"]!, new JsonObject { ["isConfirmed"] = true });
            return Api.Ok(true);
        });

        // End of day rolls the processing date to the next day once every department has submitted; start of day opens it.
        IResult EndOfDay()
        {
            var date = Current();
            if (store.All("department").Any(d => !(Balancing((int)d["id"]!, date) is { } b && Flag(b, "isSubmitted"))))
                return Api.Error("Every department must submit its balancing before the end of day.");
            DivisionBalances(date);
            BankBalances(date);
            store.Update("processingdate", (int)Day()["id"]!, new JsonObject { ["current"] = date.AddDays(1).ToString("yyyy-MM-dd"), ["isCurrentDayStarted"] = false });
            return Run("endofdayrun", $"Processing date rolled to {date.AddDays(1):MM/dd/yyyy}");
        }
        api.MapPost("/end-of-day", EndOfDay);
        api.MapPost("/end-of-day/retry/last", EndOfDay);
        api.MapGet("/end-of-day/{runId:int}/status", (int runId) => Status("endofdayrun", store.Get("endofdayrun", runId)));
        api.MapGet("/end-of-day/last/status", () => Status("endofdayrun", store.All("endofdayrun").LastOrDefault()));
        api.MapPost("/start-day", () =>
        {
            store.Update("processingdate", (int)Day()["id"]!, new JsonObject { ["isCurrentDayStarted"] = true });
            return Api.Ok(true);
        });

        // The fee schedule: an account's own GL balances (one per GL account) or one farm's, each
        // opened when first asked for with the rate of the account's balance for that GL account, where there is one, else none.
        // A rate set on the account's balance applies to its farms' too.
        // The current balance is what posted rows (the farm's, or all the account's) debited to the GL account less what they credited.
        JsonObject GlBalance(int accountId, int? farmId, JsonObject glAccount)
        {
            var glAccountId = (int)glAccount["id"]!;
            JsonObject Find(int? farm) => store.All("glbalance").FirstOrDefault(b => Id(b, "accountId") == accountId && Id(b, "farmId") == farm && Id(b, "glAccountId") == glAccountId);
            var row = Find(farmId)
                ?? store.Add("glbalance", new JsonObject
                {
                    ["departmentId"] = Id(store.Get("account", accountId), "departmentId") ?? 0, ["accountId"] = accountId, ["farmId"] = farmId,
                    ["glAccountId"] = glAccountId, ["feeRate"] = farmId != null && Find(null) is { } accountRow ? Dec(accountRow, "feeRate") : 0
                });
            var answer = row.DeepClone().AsObject();
            answer["currentBalance"] = store.All("transaction").Where(t => Id(t, "accountId") == accountId && (farmId == null || Id(t, "farmId") == farmId)
                && Id(t, "glAccountId") == glAccountId && Id(t, "transactionStatusId") == 1).Sum(t => Id(t, "transactionTypeId") == 1 ? Dec(t, "amount") : -Dec(t, "amount"));
            answer["glAccount"] = glAccount.DeepClone();
            answer["farm"] = farmId is int id ? store.Get("farm", id)?.DeepClone() : null;
            return answer;
        }
        api.MapGet("/farm/{accountId:int}/account/farms", (int accountId) => Api.Ok(store.All("farm").Where(f => Id(f, "accountId") == accountId).ToList()));
        api.MapPost("/fee-schedule/review", (JsonObject request) =>
        {
            var accountId = Id(request, "accountId") ?? 0;
            var numbers = (request["glAccountNumbers"] as JsonArray)?.Select(n => (int)n!).ToList();
            return Api.Ok(store.All("glAccount").Where(g => numbers == null || numbers.Contains(Id(g, "number") ?? 0))
                .Select(g => GlBalance(accountId, Id(request, "farmId"), g)).ToList());
        });
        api.MapPut("/fee-schedule/list", (JsonArray items) =>
        {
            foreach (var item in items.OfType<JsonObject>())
            {
                if (Id(item, "id") is not int id || store.Get("glbalance", id) is not { } stored) return Api.Error("GL balance not found", 404);
                var rate = new JsonObject { ["feeRate"] = Dec(item, "feeRate") };
                store.Update("glbalance", id, rate);
                if (Id(stored, "farmId") == null)
                    foreach (var farmRow in store.All("glbalance").Where(b => Id(b, "accountId") == Id(stored, "accountId") && Id(b, "glAccountId") == Id(stored, "glAccountId") && Id(b, "farmId") != null))
                        store.Update("glbalance", (int)farmRow["id"]!, rate);
            }
            return Api.Ok(true);
        });

        // Budget factors of a department's year (an officer's own, else the department's); with an
        // account, those of the account's department and officer.
        JsonObject Factor(int departmentId, int year, int? officerId) =>
            store.All("budgetfactor").Where(f => Id(f, "departmentId") == departmentId && Id(f, "budgetYear") == year && (Id(f, "officerId") == officerId || Id(f, "officerId") == null))
                .OrderBy(f => Id(f, "officerId") == null).FirstOrDefault();
        api.MapGet("/budgeting/budget-factors", (int departmentId, int taxYear, int? officerId, int? accountId) =>
        {
            if (accountId is int id && store.Get("account", id) is { } account)
                (departmentId, officerId) = (Id(account, "departmentId") ?? 0, Id(account, "accountOfficerId"));
            return Api.Ok((JsonNode)Factor(departmentId, taxYear, officerId) ?? new JsonObject { ["id"] = 0 });
        });
        api.MapPost("/budgeting/budget-factors", (JsonObject factor) =>
        {
            var (departmentId, year, officerId) = (Id(factor, "departmentId") ?? 0, Id(factor, "budgetYear") ?? 0, Id(factor, "officerId"));
            // The department's factors overwrite those of its officers.
            if (officerId == null)
                foreach (var own in store.All("budgetfactor").Where(f => Id(f, "departmentId") == departmentId && Id(f, "budgetYear") == year && Id(f, "officerId") != null).ToList())
                    store.Delete("budgetfactor", (int)own["id"]!);
            factor.Remove("id");
            if (store.All("budgetfactor").FirstOrDefault(f => Id(f, "departmentId") == departmentId && Id(f, "budgetYear") == year && Id(f, "officerId") == officerId) is { } stored)
            {
                store.Update("budgetfactor", (int)stored["id"]!, factor);
                return Api.Ok(stored);
            }
            return Api.Ok(store.Add("budgetfactor", factor));
        });

        // Generating budgets: each account of the department (and officer) gets a budget line per GL account
        // for the year, from its last year's budget raised by the factor of the GL account's statement line
        // (crop operating, other operating, government payments, real estate taxes: lines 1 to 4).
        api.MapPost("/budgeting/budget", (CalculateBudgetDto request) =>
        {
            var accounts = store.All("account").Where(a => Id(a, "departmentId") == request.DepartmentId && (request.OfficerId == null || Id(a, "accountOfficerId") == request.OfficerId));
            foreach (var account in accounts)
            {
                var accountId = (int)account["id"]!;
                var budgets = store.All("budget").Where(b => Id(b, "accountId") == accountId && Id(b, "budgetYear") == request.BudgetYear).ToList();
                if (budgets.Any() && !request.Recalc) continue;
                budgets.ForEach(b => store.Delete("budget", (int)b["id"]!));
                var factor = Factor(request.DepartmentId, request.BudgetYear, Id(account, "accountOfficerId"));
                var rates = new[] { "cropOperatingExpenses", "otherOperatingExpenses", "governmentPayments", "realEstateTaxes" };
                foreach (var gl in store.All("glAccount"))
                {
                    var last = store.All("budget").FirstOrDefault(b => Id(b, "accountId") == accountId && Id(b, "farmId") == null && Id(b, "budgetYear") == request.BudgetYear - 1 && Id(b, "glAccountId") == Id(gl, "id"));
                    var line = Id(gl, "statementLine") ?? Id(gl, "statementLineId") ?? 0;
                    var rate = factor != null && line is >= 1 and <= 4 ? Dec(factor, rates[line - 1]) : 0;
                    store.Add("budget", new JsonObject
                    {
                        ["accountId"] = accountId, ["farmId"] = null, ["budgetYear"] = request.BudgetYear, ["glAccountId"] = Id(gl, "id"),
                        ["budgetAmount"] = Math.Round((last == null ? 0 : Dec(last, "budgetAmount")) * (1 + rate), 2)
                    });
                }
            }
            return Run("budgetrun", "Budgets calculated");
        });
        api.MapGet("/budgeting/budget/{runId:int}/status", (int runId) => Status("budgetrun", store.Get("budgetrun", runId)));

        // The budget lines of an account's (or farm's) year with their GL account and the three
        // prior years' budgets; ShowAllGLs adds a line (Id 0) for each GL account without one.
        api.MapPost("/budgeting/search", (SearchRequest search) =>
        {
            object Filter(string field) => search.Filters?.FirstOrDefault(f => f.Field == field)?.Value?.ToString();
            int? Int(string field) => int.TryParse(Filter(field)?.ToString(), out var v) ? v : null;
            var (accountId, farmId, year, all) = (Int("AccountId"), Int("FarmId"), Int("BudgetYear") ?? 0, bool.TryParse(Filter("ShowAllGLs")?.ToString(), out var a) && a);
            search.Filters?.RemoveAll(f => f.Field is "AccountId" or "FarmId" or "BudgetYear" or "ShowAllGLs");
            decimal Amount(int glAccountId, int y) => store.All("budget")
                .Where(b => Id(b, "accountId") == accountId && Id(b, "farmId") == farmId && Id(b, "budgetYear") == y && Id(b, "glAccountId") == glAccountId).Sum(b => Dec(b, "budgetAmount"));
            var rows = store.All("glAccount").Select(gl =>
            {
                var glId = (int)gl["id"]!;
                var budget = store.All("budget").FirstOrDefault(b => Id(b, "accountId") == accountId && Id(b, "farmId") == farmId && Id(b, "budgetYear") == year && Id(b, "glAccountId") == glId);
                if (budget == null && !all) return null;
                var prior = new[] { Amount(glId, year - 1), Amount(glId, year - 2), Amount(glId, year - 3) };
                return new JsonObject
                {
                    ["id"] = budget == null ? 0 : Id(budget, "id"), ["glAccountId"] = glId, ["glAccountNumber"] = Id(gl, "number"), ["glAccountName"] = (string)gl["name"],
                    ["glAccountType"] = Id(gl, "glAccountTypeId") ?? Id(gl, "typeId"), ["statementLine"] = Id(gl, "statementLine") ?? Id(gl, "statementLineId") ?? 0,
                    ["budgetAmount"] = budget == null ? 0 : Dec(budget, "budgetAmount"),
                    ["priorYear1"] = prior[0], ["priorYear2"] = prior[1], ["priorYear3"] = prior[2], ["threeYearsAvg"] = Math.Round(prior.Average(), 2)
                };
            }).Where(r => r != null);
            var (items, total) = store.Search(rows, search);
            return Api.Ok(new ListResultDto<JsonObject> { Items = items, TotalItemCount = total });
        });
        api.MapPut("/budgeting/budget", (JsonObject body) =>
        {
            foreach (var (id, amount) in body["budgetAmountUpdates"] as JsonObject ?? new JsonObject())
                store.Update("budget", int.Parse(id), new JsonObject { ["budgetAmount"] = amount?.DeepClone() });
            foreach (var created in (body["createBudgets"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                store.Add("budget", created.DeepClone().AsObject());
            return Api.Ok(true);
        });

        // Crop income budgets: a farm's owner share and price per security for the year. Each security with a
        // projected yield on the farm has a row: its projected owner share and the security's unit price until stored.
        IEnumerable<JsonObject> CropIncome(int accountId, int farmId, int year) => store.All("cropincomebudget")
            .Where(c => Id(c, "accountId") == accountId && Id(c, "farmId") == farmId && Id(c, "budgetYear") == year);
        api.MapGet("/budgeting/crop-income-info", (int accountId, int farmId, int budgetYear) =>
        {
            var stored = CropIncome(accountId, farmId, budgetYear).ToList();
            var projections = store.All("yieldProjection").Where(y => Id(y, "farmId") == farmId).ToList();
            return Api.Ok(projections.Select(y => Id(y, "securityId")).Concat(stored.Select(c => Id(c, "securityId"))).Distinct().Select(id =>
            {
                var (security, row) = (store.Get("security", id ?? 0), stored.FirstOrDefault(c => Id(c, "securityId") == id));
                return new CropIncomeInfoOutDto
                {
                    SecurityId = id ?? 0, SecurityName = (string)security?["name"],
                    OwnerShare = row?["ownerShare"] != null ? Dec(row, "ownerShare")
                        : projections.Where(y => Id(y, "securityId") == id).Sum(y => Dec(y, "acres") * Dec(y, "estimatedYield") * Dec(y, "ownerPercent") / 100),
                    OwnerPrice = row?["ownerPrice"] != null ? Dec(row, "ownerPrice") : Dec(security, "unitPrice")
                };
            }).ToList());
        });
        api.MapPost("/budgeting/crop-income", (JsonArray rows) =>
        {
            foreach (var row in rows.OfType<JsonObject>().Select(r => r.DeepClone().AsObject()))
            {
                var stored = CropIncome(Id(row, "accountId") ?? 0, Id(row, "farmId") ?? 0, Id(row, "budgetYear") ?? 0).FirstOrDefault(c => Id(c, "securityId") == Id(row, "securityId"));
                if (stored == null) store.Add("cropincomebudget", row);
                else store.Update("cropincomebudget", (int)stored["id"]!, row);
            }
            return Api.Ok(true);
        });
    }

    private static JsonObject Also(this JsonObject item, Action<JsonObject> change)
    {
        change(item);
        return item;
    }
}
