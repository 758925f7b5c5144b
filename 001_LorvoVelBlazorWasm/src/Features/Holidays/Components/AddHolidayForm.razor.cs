/*
 * Backs a form for entering one holiday: a date, a type, a name and, for type 2, a security. On
 * initialization it loads the processing date, sets a three-year window from it and fills
 * DisabledDates with the given holiday dates plus every weekend in that window. Setting TypeId or
 * SecurityId runs PropertyChanged, which reports the search criteria to the parent and rebuilds
 * the EditContext. Add validates, hands a HolidayViewModel to OnAdd and resets the EditContext.
 */
using LorvoVel.BlazorWasm.Features.Holidays.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Extensions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.Holidays.Components;

public partial class AddHolidayForm
{
    /// <summary>
    /// Starts at type 1, so the form opens with no security required.
    /// </summary>
    private int _typeId = 1;
    private int? _securityId;
    private IEnumerable<DateTime>? _disabledHolidaysDates;
    
    [Inject]
    public ProcessingDateService ProcessingDateService { get; set; } 
    
    [Parameter, EditorRequired]
    public IEnumerable<LookupDto>? HolidayTypes { get; set; }
    
    [Parameter, EditorRequired]
    public IEnumerable<SecurityOutDto>? Securities { get; set; }
        
    [Parameter, EditorRequired]
    public Action<HolidayViewModel>? OnAdd { get; set; }
    
    [Parameter]
    public SearchPropertiesChanged? OnSearchPropertiesChanged { get; set; }
        
    [Parameter, EditorRequired]
    public IEnumerable<DateTime>? DisabledHolidaysDates
    { 
        get => _disabledHolidaysDates;
        set
        {
            _disabledHolidaysDates = value;
            // Rebuilt from scratch on every set so dates from a previous value don't linger; the
            // value is expected to be non-null.
            DisabledDates.Clear();
            DisabledDates.AddRange(value!);
                
            // MaxDate is exclusive; before OnInitializedAsync both bounds are DateTime.MinValue,
            // so this loop adds nothing until the window is known.
            for (var date = MinDate; date < MaxDate; date = date.AddDays(1))
            {
                if (date.DayOfWeek is DayOfWeek.Sunday or DayOfWeek.Saturday)
                    DisabledDates.Add(date);
            }
        }
    }

    public List<DateTime> DisabledDates { get; } = new();

    public DateTime MinDate { get; private set; }
    public DateTime MaxDate { get; private set; }

    protected override async Task OnInitializedAsync()
    {
        EditContext = new EditContext(this); // the form renders while the processing date loads
        var processingDate = (await ProcessingDateService.GetProcessingDateAsync()).Current
            .ToDateTime();
        
        // Selectable dates run from the processing date up to, but not including, the same day
        // three years later.
        MinDate = processingDate.Date;
        MaxDate = MinDate.AddYears(3);
        DisabledHolidaysDates = _disabledHolidaysDates; // the weekends now that the bounds are known
        
        EditContext = new EditContext(this);
        PropertyChanged();
    }

    public EditContext? EditContext { get; set; }

    public bool IsSecurityEnabled => TypeId == 2;

    public DateTime Date { get; set; } = DateTime.Now.Date;
    
    public int TypeId
    {
        get => _typeId;
        set
        {
            _typeId = value;
            PropertyChanged();
        }
    }
    
    public string Name { get; set; } = string.Empty;
    
    public int? SecurityId
    {
        get => _securityId;
        set
        {
            _securityId = value;
            PropertyChanged();
        }
    }

    private void Add()
    {
        if (!EditContext!.Validate())
            return;
            
        // The security is carried only for type 2; for any other type it is dropped even if one
        // was picked.
        var holidayToAdd = new HolidayViewModel
        {
            TypeId = TypeId,
            Name = Name ?? string.Empty,
            Date = Date,
            SecurityId = TypeId == 2 ? SecurityId : default
        };
            
        OnAdd!(holidayToAdd);
            
        EditContext = new EditContext(this); // Dirty fix, the object needs to be re-initialized in order the validation error to disappear.
    }

    private void PropertyChanged()
    {
        // Clears the field rather than SecurityId so the setter doesn't re-enter this method, then
        // tells the parent to search by type alone.
        if (TypeId == 1)
        {
            _securityId = default;
            OnSearchPropertiesChanged?.Invoke(TypeId, default);
            EditContext = new EditContext(this); // Dirty fix, the object needs to be re-initialized in order the validation error to disappear.
            return;
        }

        // Type 2 notifies only once a security is picked; other types notify nothing.
        if (TypeId != 2 || SecurityId == default) return;
        
        OnSearchPropertiesChanged?.Invoke(TypeId, SecurityId);
        EditContext = new EditContext(this); // Dirty fix, the object needs to be re-initialized in order the validation error to disappear.
    }
}
