/*
 * Backs a farm create/edit form over a FarmUpdateDto. LoadDataAsync must run first: it loads
 * lookup lists, the manager users, the closed-account user and the processing date, and it sets
 * defaults for a new farm. The two-argument overload then copies an existing farm over those
 * defaults. Property setters normalize input, with dates passed through ToUtcDate and the short
 * name upper-cased, and StatusId keeps the manager and close fields consistent. SaveAsync updates
 * or creates depending on Farm.Id, and Reset starts a new farm while keeping the loaded lists.
 */
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.User;
using LorvoVel.Shared.Extensions;

namespace LorvoVel.BlazorWasm.ViewModels.Farms;

public class FarmCreateOrEditViewModel
{
    private readonly FarmService _farmService;
    private readonly LookupService _lookupService;
    private readonly UsersService _usersService;
    private readonly ProcessingDateService _processingDateService;

    /// <summary>
    /// Set by LoadDataAsync and reused by Reset. Before loading it is the default DateTime.
    /// </summary>
    private DateTime _currentProcessingDate;
    /// <summary>
    /// Status as loaded from the server, or null for a new farm. IsClosing compares against it.
    /// </summary>
    private int? _originalStatusId;
    /// <summary>
    /// Set by LoadDataAsync. The StatusId setter dereferences it, so setting status 2 before
    /// loading throws.
    /// </summary>
    private UserOutDto? _closedAccount;

    public FarmUpdateDto Farm { get; set; } = new();

    public FarmCreateOrEditViewModel(FarmService farmService, LookupService lookupService, UsersService usersService, ProcessingDateService processingDateService)
    {
        _farmService = farmService;
        _lookupService = lookupService;
        _usersService = usersService;
        _processingDateService = processingDateService;
    }

    public List<LookupDto>? States { get; set; }
    public IEnumerable<UserOutDto>? Officers { get; set; }
    public List<LookupWithEnableDto>? Classes { get; set; }
    public List<LookupWithEnableDto>? FarmFeatures { get; set; }
    public List<LookupDto>? Statuses { get; set; }
    public List<LookupWithEnableDto>? OpenReasons { get; set; }
    public List<LookupWithEnableDto>? CloseReasons { get; set; }

    /// <summary>
    /// Formatted with three decimals, e.g. TotalAcres 160 and TillableAcres 120.5 give "39.500",
    /// using the current culture's separator.
    /// </summary>
    public string NonTillableAcres => $"{Farm.TotalAcres - Farm.TillableAcres:F3}";

    public string? ShortName
    {
        get
        {
            return Farm.ShortName;
        }
        set
        {
            Farm.ShortName = value?.ToUpperInvariant();
        }
    }

    /// <summary>
    /// For a new farm the original status is null, so any closed status counts as closing.
    /// </summary>
    public bool IsClosing => _originalStatusId != Farm.StatusId && IsClosed;

    /// <summary>
    /// A non-zero Id means the farm exists and is updated. Otherwise creation succeeds when the
    /// service returns a non-null result.
    /// </summary>
    public async Task<bool> SaveAsync()
    {
        if (Farm.Id != 0)
        {
            return await _farmService.UpdateAsync(Farm.Id, Farm);
        }

        return await _farmService.CreateAsync(Farm) is not null;
    }

    public async Task LoadDataAsync(int accountId)
    {
        var lookups = await _lookupService.GetLookupsAsync();
        
        States = lookups.States.ToList();
        Classes = lookups.FarmClasses.ToList();
        FarmFeatures = lookups.FarmFeatures.ToList();
        Statuses = lookups.AccountStatuses.ToList();
        OpenReasons = lookups.OpenReasons.ToList();
        CloseReasons = lookups.CloseReasons.ToList();
        Officers = await _usersService.GetUsersAsync("Manager");
        _closedAccount = await _usersService.GetClosedAccount();
        // Defaults the status to the first lookup entry, or 0 if the list is empty.
        Farm.StatusId = Statuses.FirstOrDefault()?.Id ?? 0;
        
        _currentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current.ToDateTime();
        Farm.AccountId = accountId;
        Farm.DateOpened = _currentProcessingDate;
        Farm.TotalValueDate = _currentProcessingDate;
    }

    public DateTime TotalValueDate
    {
        get => Farm.TotalValueDate;
        // These date setters store the value converted by ToUtcDate; the getters return it as
        // stored.
        set => Farm.TotalValueDate = value.ToUtcDate();
    }

    public DateTime? LeaseRenewalDate
    {
        get => Farm.LeaseRenewalDate;
        set => Farm.LeaseRenewalDate = value?.ToUtcDate();
    }

    public DateTime? LeaseExpirationDate
    {
        get => Farm.LeaseExpirationDate;
        set => Farm.LeaseExpirationDate = value?.ToUtcDate();
    }

    public DateTime DateOpened
    {
        get => Farm.DateOpened;
        set => Farm.DateOpened = value.ToUtcDate();
    }

    /// <summary>
    /// Status id 2 is treated as closed here, in IsClosing and in the StatusId setter.
    /// </summary>
    public bool IsClosed => Farm.StatusId == 2;

    public int StatusId
    {
        get => Farm.StatusId;
        // Changing to 2 assigns the closed-account user as manager. Leaving 2 clears the manager
        // to 0 and also clears the close date and reason. Any other change touches only the
        // status.
        set
        {
            var oldStatusId = StatusId;
            Farm.StatusId = value;

            if (value == 2)
            {
                Farm.FarmManagerId = _closedAccount!.Id;
            }
            else if (oldStatusId == 2)
            {
                Farm.FarmManagerId = 0;
                DateClosed = null;
                Farm.CloseReasonId = null;
            }
        }
    }

    public DateTime? DateClosed
    {
        get => Farm.DateClosed;
        set => Farm.DateClosed = value?.ToUtcDate();
    }

    /// <summary>
    /// The single-argument load runs first, so lookups and new-farm defaults exist. If no farm is
    /// returned, those defaults remain and Id stays 0, so SaveAsync would create.
    /// </summary>
    public async Task LoadDataAsync(int entityId, int accountId)
    {
        await LoadDataAsync(accountId);
        var farm = await _farmService.GetAsync(entityId);
        if (farm is not null)
        {
            Farm.Id = farm.Id;
            Farm.AccountId = farm.AccountId;
            Farm.FarmName = farm.FarmName;
            Farm.ShortName = farm.ShortName;
            Farm.County = farm.County;
            Farm.StateId = farm.State.Id;
            Farm.TotalAcres = farm.TotalAcres;
            Farm.TillableAcres = farm.TillableAcres;
            Farm.StatusId = farm.Status.Id;

            // Recorded so IsClosing can detect a change to closed during this edit.
            _originalStatusId = farm.Status.Id;

            Farm.TotalValue = farm.TotalValue;
            // Dates copied here bypass the ToUtcDate conversion done by the property setters.
            Farm.TotalValueDate = farm.TotalValueDate;
            Farm.EstimatedAnnualFee = farm.EstimatedAnnualFee;
            Farm.AscsNumber = farm.AscsNumber;
            // A farm without a manager gets 0, the same value the StatusId setter uses when
            // reopening.
            Farm.FarmManagerId = farm.FarmManager?.Id ?? 0;
            Farm.FarmClassId = farm.FarmClass.Id;
            Farm.FarmFeatures = farm.FarmFeatures.Select(x => x.Id).ToList();
            Farm.LeaseRenewalDate = farm.LeaseRenewalDate;
            Farm.LeaseExpirationDate = farm.LeaseExpirationDate;
            Farm.DateOpened = farm.DateOpened;
            Farm.OpenReasonId = farm.OpenReason.Id;
            Farm.ComplianceFlag = farm.ComplianceFlag;
            Farm.HighlyErodibleLand = farm.HighlyErodibleLand;
            Farm.WetLand = farm.WetLand;
            Farm.GrainMarketInstructions = farm.GrainMarketInstructions;
            Farm.Notes = farm.Notes;
            Farm.CapitalExpenditureLimit = farm.CapitalExpenditureLimit;
            Farm.RepairExpenditure = farm.RepairExpenditure;
            Farm.CloseReasonId = farm.CloseReason?.Id;
            Farm.DateClosed = farm.DateClosed;
        }
    }

    /// <summary>
    /// Reads Statuses and the processing date, so it needs a prior LoadDataAsync. AccountId is left
    /// at its default unless one is given.
    /// </summary>
    public void Reset(int? accountId)
    {
        _originalStatusId = null;
        
        Farm = new FarmUpdateDto
        {
            DateOpened = _currentProcessingDate,
            TotalValueDate = _currentProcessingDate,
            StatusId = Statuses.FirstOrDefault()?.Id ?? 0,
        };

        if (accountId.HasValue)
        {
            Farm.AccountId = accountId.Value;
        }
    }
}
