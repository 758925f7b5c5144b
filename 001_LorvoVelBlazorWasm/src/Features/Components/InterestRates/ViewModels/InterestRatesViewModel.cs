/*
 * Drives a screen for editing daily interest rates of one security over a date range. Changes to
 * the security or the dates raise PropertyChanged, which this object handles itself: it validates
 * the form and reloads rates. Loading fetches stored rows, adds an empty row for every missing
 * day, sorts them by day and fills the percentage view from each factor. LoadAsync must run before
 * any property changes, because the handler uses the EditContext it creates. Save maps the shown
 * rows back to input DTOs and sends them in a single bulk call.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.InterestRateDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Queries;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.Components.InterestRates.ViewModels;

public class InterestRatesViewModel : INotifyPropertyChanged
{
    private const string PercentDropdownString = "Interest Rate";
    private const string FactorDropdownString = "Factor";

    private readonly SecurityService _securityService;
    private readonly InterestRateService _interestRateService;
    private readonly ProcessingDateService _processingDateService;
    private readonly IMapper _mapper;

    public InterestRatesViewModel
    (
        SecurityService securityService,
        InterestRateService interestRateService,
        ProcessingDateService processingDateService,
        IMapper mapper
    )
    {
        _securityService = securityService;
        _interestRateService = interestRateService;
        _processingDateService = processingDateService;
        _mapper = mapper;

        // Each option uses the same text as key and value, and DisplayPercents compares ChosenUnit
        // against that text.
        Units = new()
        {
            new KeyValuePair<string, string>(PercentDropdownString, PercentDropdownString),
            new KeyValuePair<string, string>(FactorDropdownString, FactorDropdownString)
        };

        // The view model listens to its own notifications, so setting a bound property is enough
        // to trigger a reload.
        PropertyChanged += PropertyChangedHandler;
    }

    public DateOnly CurrentProcessingDate { get; private set; }
    public ObservableCollection<SecurityOutDto> Securities { get; set; } = new();
    public ObservableCollection<InterestRateUIDto> InterestRates { get; set; } = new();

    public event PropertyChangedEventHandler? PropertyChanged;

    private int? _chosenSecurityId;

    public int? ChosenSecurityId
    {
        get => _chosenSecurityId;
        set
        {
            // The early return keeps a repeated value from raising a notification and starting
            // another load.
            if (value == _chosenSecurityId) return;
            _chosenSecurityId = value;
            OnPropertyChanged();
        }
    }


    private string? _chosenUnit;

    public string? ChosenUnit
    {
        get => _chosenUnit;
        set
        {
            if (value == _chosenUnit) return;
            _chosenUnit = value;
            OnPropertyChanged();
            // DisplayPercents is computed, so listeners only see its change through this extra
            // notification.
            OnPropertyChanged(nameof(DisplayPercents));
        }
    }

    public List<KeyValuePair<string, string>> Units { get; set; }

    public bool DisplayPercents => ChosenUnit == PercentDropdownString;

    private DateTime? _dateFrom;

    public DateTime? DateFrom
    {
        get => _dateFrom;
        set
        {
            if (Nullable.Equals(value, _dateFrom)) return;
            _dateFrom = value;
            OnPropertyChanged();
        }
    }

    private DateTime? _dateTo;

    public DateTime? DateTo
    {
        get => _dateTo;
        set
        {
            if (Nullable.Equals(value, _dateTo)) return;
            _dateTo = value;
            OnPropertyChanged();
        }
    }

    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private async void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
    {
        // Validation runs on every change, including changes that need no reload, so field
        // messages stay current.
        var validated = EditContext.Validate();

        switch (args.PropertyName)
        {
            case nameof(ChosenSecurityId):
            case nameof(DateFrom):
            case nameof(DateTo):
                if (!validated) break;
                await LoadInterestRates();
                break;
            case nameof(ChosenUnit):
                // A unit switch only changes how the rows are shown, so it loads only when nothing
                // is loaded yet.
                if (validated && !InterestRates.Any())
                    await LoadInterestRates();
                break;
        }
    }

    public EditContext EditContext { get; private set; }

    public async Task LoadAsync()
    {
        // Builder Form Edit Context
        EditContext = new EditContext(this);

        // Set Processing Date from Business Logic
        CurrentProcessingDate = (await _processingDateService.GetProcessingDateAsync()).Current;

        // Load Securities
        await LoadSecurities();

        // This raises the method name as a property name; the handler's switch has no case for it,
        // so only outside listeners react.
        OnPropertyChanged(nameof(LoadAsync));

        IsSaveEnabled = true;
    }

    public async Task<bool> Save()
    {
        if (!EditContext.Validate()) return false;

        // Disabling the button while the request runs stops a second save from starting.
        IsSaveEnabled = false;

        foreach (var interestRate in InterestRates)
        {
            // A zero factor is sent as null, so a day with zero or an empty entry is stored the
            // same way.
            if (interestRate.FactorNullable == 0)
                interestRate.FactorNullable = null;
        }

        var interestRatesInput = _mapper.Map<IEnumerable<InterestRateInDto>>(InterestRates).ToList();
        var success = await _interestRateService.BulkAddUpdate(interestRatesInput);

        IsSaveEnabled = true;

        return success;
    }

    private async Task LoadSecurities()
    {
        var securities = await _securityService.GetAllAsync();

        if (securities?.Items != null)
        {
            Securities.Clear();

            // Only securities with TypeId equal to 1 are offered for selection.
            var filteredSecurities = securities.Items.Where(x => x.TypeId == 1);

            Securities.AddRange(filteredSecurities);
        }
    }

    public bool IsSaveEnabled { get; set; }

    public void Clear()
    {
        ChosenSecurityId = null;
        InterestRates.Clear();
        DateFrom = null;
        DateTo = null;
        ChosenUnit = null;
        IsSaveEnabled = true;
        // A fresh EditContext drops validation messages left from the cleared inputs.
        EditContext = new EditContext(this);
    }

    private async Task LoadInterestRates()
    {
        // Clear sets these to null one at a time, and each setter runs the handler; this check
        // ends those calls without querying.
        if (ChosenSecurityId is null || DateFrom is null || DateTo is null) return;

        InterestRates.Clear();

        var sorts = new List<QuerySort>
        {
            new(nameof(InterestRateOutDto.Day), "desc")
        };

        var min = DateOnly.FromDateTime(DateFrom.Value);
        var max = DateOnly.FromDateTime(DateTo.Value);

        // The Day filter carries its upper bound as an AND child, so both ends of the range are
        // inclusive.
        var filters = new List<QueryFilter>
        {
            new(nameof(InterestRateOutDto.Day), "gte", min)
            {
                AndFilters = new List<QueryFilter>
                {
                    new(nameof(InterestRateOutDto.Day), "lte", max)
                }
            },
            new(nameof(InterestRateOutDto.SecurityId), "eq", ChosenSecurityId)
        };

        // Asks for one page large enough to hold every day in the range, newest day first.
        var searchDto = new SearchRequest(0, Math.Max(35, max.DayNumber - min.DayNumber + 1), sorts, filters);

        var searchResult = await _interestRateService.SearchAsync(searchDto);

        var interestRates = _mapper.Map<IEnumerable<InterestRateUIDto>>(searchResult.Items).ToList();

        InitMissingInterestRates(interestRates);

        OnPropertyChanged(nameof(LoadInterestRates));
    }

    private void InitMissingInterestRates(List<InterestRateUIDto> interestRates)
    {
        // The null-forgiving operators rely on LoadInterestRates having already returned when
        // either date was null.
        var currentDate = DateOnly.FromDateTime(DateFrom!.Value);
        var lastDate = DateOnly.FromDateTime(DateTo!.Value);

        // Init Factor from DB
        interestRates.ForEach(x => { x.FactorNullable = x.Factor; });

        while (currentDate <= lastDate)
        {
            // Each day in the inclusive range is checked. For a three-day range where only the
            // middle day is stored, the first and last days get new empty, enabled rows.
            if (interestRates.All(x => x.Day != currentDate))
            {
                var newInterestRate = new InterestRateUIDto
                {
                    Day = currentDate,
                    Enabled = true,
                    FactorNullable = null,
                    SecurityId = ChosenSecurityId!.Value
                };

                interestRates.Add(newInterestRate);
            }

            currentDate = currentDate.AddDays(1);
        }

        // Stored rows arrive newest first and new rows are appended, so this sort gives one
        // ascending sequence.
        interestRates = interestRates.OrderBy(x => x.Day).ToList();

        interestRates.ForEach(x =>
        {
            // This yields a yearly percentage: a factor of 0.0001 gives 0.0001 × 365 × 100 = 3.65.
            // A null factor gives a null percentage through lifted arithmetic.
            x.PercentageNullable = x.FactorNullable * 365 * 100;
        });

        // The contents are replaced rather than the collection, so views bound to InterestRates
        // keep the same instance.
        InterestRates.Clear();
        InterestRates.AddRange(interestRates);
    }
}
