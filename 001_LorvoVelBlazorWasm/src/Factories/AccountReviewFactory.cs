/*
 * Builds the read-only review of an account for the account wizard. It loads the account once and
 * turns each related collection into a table whose rows map column headers to display values. It
 * then adds a fee schedule built from further GL account and GL balance lookups. Each table is
 * defined by a dictionary from header to a lambda that reads one DTO, and every table is run
 * through the shared GetData helper. Each section's Edit action passes the matching wizard step to
 * the injected callback.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Review;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.ValueObjects;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Factories;

public class AccountReviewFactory
{
    /// <summary>
    /// Callback that returns the wizard to a given step. Every Edit action built here calls it, and
    /// the whole account review uses the BasicInformation step.
    /// </summary>
    private readonly Func<AccountCreateState, Task> _editStep;
    private readonly AccountService _accountService;
    private readonly GLAccountService _glAccountService;
    private readonly GLBalanceService _glBalanceService;

    public AccountReviewFactory(AccountService accountService, GLAccountService glAccountService, GLBalanceService glBalanceService,
                                Func<AccountCreateState, Task> editStep)
    {
        _editStep = editStep;
        _glBalanceService = glBalanceService;
        _accountService = accountService;
        _glAccountService = glAccountService;
    }

    /// <summary>
    /// Sections are added in a fixed order: owners, interested parties, farms, operators, taxable
    /// acreages, ticklers. The fee schedule is kept apart from this list and passed separately to
    /// the AccountReview.
    /// </summary>
    public async Task<AccountReview> GetAccountReview(int accountId)
    {
        var entityReviews = new List<EntityReview>();

        var account = await _accountService.GetAsync(accountId);

        var ownersReview = GetOwnerReview(account.Owners);
        entityReviews.Add(ownersReview);

        var interestedPartiesReview = GetInterestedPartyReview(account.InterestedParties);
        entityReviews.Add(interestedPartiesReview);

        var farmsReview = GetFarmReview(account.Farms);
        entityReviews.Add(farmsReview);

        // Operators are flattened from all farms into one list. Each operator's Farm is set to its
        // parent because the operators table reads the farm's name through dto.Farm. Skipping this
        // step would leave that column without farm values.
        var farmOperators = account.Farms.SelectMany(f =>
        {
            foreach (var farmOperator in f.FarmOperators)
            {
                farmOperator.Farm = f;
            }
            return f.FarmOperators;
        }).ToList();
        var operatorsReview = GetOperatorsReview(farmOperators);
        entityReviews.Add(operatorsReview);

        var taxableAcreageReview = GetTaxableAcreageReview(account.TaxableAcreages);
        entityReviews.Add(taxableAcreageReview);

        var ticklersReview = GetTicklersReview(account.Ticklers);
        entityReviews.Add(ticklersReview);

        // This is the only section that needs more service calls, which is why it is awaited here
        // and the others are not.
        var feeScheduleReview = await GetFeeScheduleReview(account);

        return new(accountId, account, entityReviews, feeScheduleReview)
        {
            Edit = async () => await _editStep(AccountCreateState.BasicInformation)
        };
    }

    private EntityReview GetOwnerReview(ICollection<OwnerOutDto> owners)
    {
        // Each key is a column header and each lambda gives that column's cell for one owner.
        // fields.Keys is passed as the header list, and GetData produces the matching row
        // dictionaries.
        var fields = new Dictionary<string, Func<OwnerOutDto, object?>>
        {
            {"Name", dto => new PartyName(dto.OwnerParty.FirstName, dto.OwnerParty.LastName, dto.OwnerParty.OrgName).OrganizationAndNameWithCommaInParentheses},
            {"Email", dto => dto.OwnerParty.Email.ToEmpty("—")},
            {"Mobile Phone", dto => dto.OwnerParty.MobilePhone.ToMaskedPhone()},
            {"Address", dto => new Address(dto.OwnerParty.Address).ToString().ToEmpty("—")},
            {"Owner Type", dto => dto.Type?.Name.ToEmpty("—")},
            {"1099?", dto => dto.OwnerParty.M1099.ToYesNo()},
            {"Management Capacity", dto => dto.ManagementCapacity?.Name.ToEmpty("—")},
            {"Owner %", dto => dto.Ownership.ToDecimalString("0.00000")}
        };

        // An account with no owners yields an empty row list, but the section and its headers are
        // still returned.
        var data = owners.Select(i => GetData(i, fields)).ToList();
        return new("Owners", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.Owners)
        };
    }

    private EntityReview GetInterestedPartyReview(ICollection<InterestedPartyOutDto> interestedParties)
    {
        var fields = new Dictionary<string, Func<InterestedPartyOutDto, object?>>
        {
            {"Name", dto => new PartyName(dto.NamedParty?.FirstName, dto.NamedParty?.LastName, dto.NamedParty?.OrgName).OrganizationAndNameWithCommaInParentheses},
            {"Email", dto => dto.NamedParty?.Email.ToEmpty("—")},
            {"Business Phone", dto => dto.NamedParty?.BusinessPhone?.ToMaskedPhone()},
            {"Office Address", dto => new Address(dto.NamedParty?.Address).ToString().ToEmpty("—")},
            {"Interested Party Type", dto => dto.Type?.Name.ToEmpty("—")},
            {"1099?", dto => dto.NamedParty?.M1099.ToYesNo()},
            {"Status", dto => dto.NamedParty?.Status.ToEmpty("—")},
        };

        var data = interestedParties.Select(i => GetData(i, fields)).ToList();
        return new("Interested Parties", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.InterestedParties)
        };
    }

    private EntityReview GetFarmReview(ICollection<FarmOutDto> farms)
    {
        var fields = new Dictionary<string, Func<FarmOutDto, object?>>
        {
            {"Farm Name", dto => $"{dto.InternalId} {dto.ShortName}"},
            {"FSA Number", dto => dto.AscsNumber.ToEmpty("—")},
            {"Officer", dto => dto.FarmManager?.Name.ToEmpty("—")},
            {"Estimated Annual Fee", dto => dto.EstimatedAnnualFee.ToDecimalString("C2", "—")},
            {"Total Acreage", dto => $"{dto.TotalAcres:#,##0.000}"},
            {"Tillable Acreage", dto => $"{dto.TillableAcres:#,##0.000}"},
            {"Farm Class", dto => $"{dto.FarmClass?.Code} - {dto.FarmClass?.Name}"},
            {"County", dto => dto.County.ToEmpty("—")},
            {"State", dto => dto.State?.Name.ToEmpty("—")},
            {"Total Value", dto => dto.TotalValue.ToDecimalString("C2")}
        };

        var data = farms.Select(i => GetData(i, fields)).ToList();
        return new("Farms", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.Farms)
        };
    }

    private EntityReview GetOperatorsReview(ICollection<FarmOperatorOutDto> farmOperators)
    {
        var fields = new Dictionary<string, Func<FarmOperatorOutDto, object?>>
        {
            {"Farm Name", dto => $"{dto.Farm?.InternalId} {dto.Farm?.ShortName}"},
            {"Operator Name", dto => new PartyName(dto.Party?.FirstName, dto.Party?.LastName, dto.Party?.OrgName).OrganizationAndNameWithCommaInParentheses},
            {"Email", dto => dto.Party?.Email.ToEmpty("—")},
            {"Phone", dto => dto.Party?.MobilePhone?.ToMaskedPhone()},
            {"Primary Operator", dto => dto.PrimaryOperator.ToYesNo()},
            {"Operator %", dto => dto.OperatorPercent.ToDecimalString("0.00000")},
            {"Arrangement Code", dto => dto.ArrangementCode?.Name.ToEmpty("—")},
            {"1099", dto => dto.Party?.M1099.ToYesNo()},
            {"Status", dto => dto.Party?.Status.ToEmpty("—")}
        };

        var data = farmOperators.Select(i => GetData(i, fields)).ToList();
        return new("Operators", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.Operators)
        };
    }

    private EntityReview GetTaxableAcreageReview(ICollection<TaxableAcreageOutDto> farms)
    {
        var fields = new Dictionary<string, Func<TaxableAcreageOutDto, object?>>
        {
            {"Farm Name", dto => dto.Farm?.ShortName.ToEmpty("—")},
            {"Farm #", dto => dto.Farm?.InternalId},
            {"Parcel #", dto => dto.ParcelNumber.ToEmpty("—")},
            {"# of Acres", dto => dto.NumberOfAcres.ToDecimalString("F3")},
            {"Section", dto => dto.Section.ToEmpty("—")},
            {"Township Name", dto => dto.TownshipName.ToEmpty("—")},
            {"Township #", dto => dto.TownshipNumber.ToEmpty("—")},
            {"Range", dto => dto.Range.ToEmpty("—")},
            {"County", dto => new PartyName(dto.CountyParty?.FirstName, dto.CountyParty?.LastName, dto.CountyParty?.OrgName).OrganizationAndNameWithCommaInParentheses},
            {"State", dto => dto.State?.Name.ToEmpty("—")}
        };

        var data = farms.Select(i => GetData(i, fields)).ToList();
        return new("Taxable Acreages", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.TaxableAcreages)
        };
    }

    private EntityReview GetTicklersReview(ICollection<LorvoVel.Shared.Dtos.Tickler.TicklerOutDto> ticklers)
    {
        var fields = new Dictionary<string, Func<LorvoVel.Shared.Dtos.Tickler.TicklerOutDto, object?>>
        {
            {"Recipient", dto => dto.Recipients?.Count > 0 ? string.Join(", ", dto.Recipients.Select(r => r.Name)) : string.Empty.ToEmpty("—")},
            {"RecipientGroups", dto => dto.RecipientGroups?.Count > 0 ? string.Join(", ", dto.RecipientGroups.Select(r => r.Name)) : string.Empty.ToEmpty("—")},
            {"ReportTypes", dto =>  dto.ReportTypes?.Count > 0 ? string.Join(", ", dto.ReportTypes.Select(r => r.Name)) : string.Empty.ToEmpty("—")},
            {"ExternalRecipients", dto =>  dto.ExternalRecipients?.Count > 0 ? string.Join(", ", dto.ExternalRecipients.Select(r => r.ShortName)) : string.Empty.ToEmpty("—")},
            {"SendToAccountOfficer", dto =>  dto.SendToAccountOfficer.ToYesNo()},
            {"Farm", dto =>  dto.Farm?.ShortName},
            {"Effective Date", dto =>  dto.EffectiveDate.ToFarmDateFormat()},
            {"Renewal Term/Term Freq", dto =>  (dto.TermFrequencyLookupDto.Id == 4 ? null : $"Every {dto.RenewalTerm} ") + dto.TermFrequencyLookupDto.Name},
            {"Type", dto =>  dto.TicklerType.ToEmpty("—")},
            {"Description", dto =>  dto.Description.ToEmpty("—")}
        };

        var data = ticklers.Select(i => GetData(i, fields)).ToList();
        return new("Ticklers", fields.Keys, data)
        {
            Edit = async () => await _editStep(AccountCreateState.Ticklers)
        };
    }

    private async Task<FeeScheduleReview> GetFeeScheduleReview(AccountOutDto account)
    {
        var feeScheduleAccountData = await GetFeeScheduleAccountData(account);
        var feeScheduleAccountFarmsData = await GetFeeScheduleAccountFarmsData(account);

        // Every farm row is built with the same four keys, so the first row supplies the column
        // headers. When there are no farm rows, the headers fall back to an empty list.
        var feeScheduleAccountFarmsFields = feeScheduleAccountFarmsData.Any() ? feeScheduleAccountFarmsData.First().Keys.ToList() : new List<string>();

        return new("Fee Schedule")
        {
            AccountReview = new(feeScheduleAccountData.Keys, feeScheduleAccountData),
            FarmsReview = new(feeScheduleAccountFarmsFields, feeScheduleAccountFarmsData),
            Edit = async () => await _editStep(AccountCreateState.FeeSchedule)
        };
    }

    private async Task<Dictionary<string, object>> GetFeeScheduleAccountData(AccountOutDto account)
    {
        var glAccountNumbers = new List<int>();

        // The list of GL numbers stays empty when the account has no investment GL account, and
        // the balance service is still called with it.
        var investmentGLAccountNumber = await GetAccountInvestmentGLAccountNumber(account);

        if (investmentGLAccountNumber != null)
        {
            glAccountNumbers.Add(investmentGLAccountNumber.Value);
        }
        var glBalancesDto = await _glBalanceService.GetFeeScheduleGlBalancesAsync(new(account.Id, glAccountNumbers, true));
        // Maps GL account number to fee rate. This throws if a balance has no number or if two
        // balances share a number.
        var glBalancesForAccount = glBalancesDto.ToDictionary(i => i.GLAccount.Number!.Value, v => v.FeeRate);

        return new()
        {
            {"Automatic Fee", account.IsFeeAutomatic.ToYesNo()},
            {"Investment Fee", investmentGLAccountNumber != null ? GetFeeScheduleFee(glBalancesForAccount, investmentGLAccountNumber.Value) : decimal.Zero.ToDecimalString("F2")},
        };
    }

    private async Task<int?> GetAccountInvestmentGLAccountNumber(AccountOutDto account)
    {
        // The income GL account id on the account's Security is used as the investment account. A
        // null Security or id ends the lookup with null and no service call.
        var investmentGLAccountId = account.Security?.IncomeGLAccountId;
        if (investmentGLAccountId.HasValue)
        {
            var investmentGLAccount = await _glAccountService.GetAsync(investmentGLAccountId.Value);
            // The fetched GL account or its Number may also be null, and either way null is
            // returned.
            return investmentGLAccount?.Number;
        }
        return null;
    }

    private async Task<List<Dictionary<string, object>>> GetFeeScheduleAccountFarmsData(AccountOutDto account)
    {
        // These three GL numbers are exactly the ones read back below for the farm rental, house
        // rental and management fee columns.
        var glBalancesDto = await _glBalanceService.GetFeeScheduleGlBalancesAsync(new(account.Id, new[] { 38000, 38005, 31000 }, false));

        // Yields one row per FarmId that has at least one returned balance. Farms with no matching
        // balances get no row at all.
        var glBalancesGroupedByFarm = glBalancesDto.GroupBy(i => i.FarmId);

        var data = new List<Dictionary<string, object>>();
        foreach (var glBalancesForFarm in glBalancesGroupedByFarm)
        {
            // Within one farm, each GL number must appear at most once, or ToDictionary throws.
            var glBalancesForFarmMap = glBalancesForFarm.ToDictionary(i => i.GLAccount.Number!.Value, v => v.FeeRate);

            var feeScheduleAccountFarmData = new Dictionary<string, object>()
            {
                { "Farm", glBalancesForFarm.First().Farm.ShortName.ToEmpty("—") },
                { "Farm Rental Fee", GetFeeScheduleFee(glBalancesForFarmMap, 38000)},
                { "House Rental Fee", GetFeeScheduleFee(glBalancesForFarmMap, 38005)},
                { "Management Fee", GetFeeScheduleFee(glBalancesForFarmMap, 31000)}
            };

            data.Add(feeScheduleAccountFarmData);
        }
        return data;
    }

    private static string GetFeeScheduleFee(Dictionary<int, decimal> accountGlBalancesMap, int glAccountNumber)
    {
        // A missing GL number shows as zero rather than a dash. For example, with a map holding
        // only 38000 → 1.5, asking for 31000 gives zero formatted with "F2".
        return accountGlBalancesMap.ContainsKey(glAccountNumber) ? accountGlBalancesMap[glAccountNumber].ToDecimalString("F2") : decimal.Zero.ToDecimalString("F2");
    }

    /// <summary>
    /// Generic row builder used by every table. The parameter is named owner, but any DTO type is
    /// accepted. Each header is paired with its lambda's result, and every value is passed through
    /// ToEmpty with a dash.
    /// </summary>
    private IDictionary<string, object> GetData<T>(T owner, IDictionary<string, Func<T, object?>> fields) =>
        fields.ToDictionary(f => f.Key, v => v.Value(owner).ToEmpty("—"));
}
