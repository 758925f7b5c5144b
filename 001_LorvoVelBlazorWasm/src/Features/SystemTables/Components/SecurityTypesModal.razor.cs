/*
 * Edits security-type lookups, adding category and lot-type choices to the base modal's fields.
 * Their option lists are fetched once at initialization; whenever SelectedLookup changes, the
 * PropertyChanged handler copies that entry's two ids from CustomLookup, and CreateLookupData
 * sends them with the name, code and enabled flag.
 */
using System.ComponentModel;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;

public partial class SecurityTypesModal : BasicLookupModal
{
    /// <summary>
    /// Starts at 1, the value that SetDefault and ReloadDetails restore when nothing is selected.
    /// </summary>
    public int SelectedCategory { get; set; } = 1;

    public int SelectedLotType { get; set; } = 1;

    public IEnumerable<LookupDto> Categories { get; set; } = new List<LookupDto>();

    public IEnumerable<LookupDto> LotTypes { get; set; } = new List<LookupDto>();
    
    [Inject]
    public SecurityService SecurityService { get; set; }
    
    [Parameter]
    public IEnumerable<SecurityTypeDto> CustomLookup { get; set; }

    public SecurityTypesModal()
    {
        // Subscribed at construction so every SelectedLookup change reloads the category and lot
        // type.
        PropertyChanged += OnPropertyChanged;
    }
    
    private async Task LoadLookupsAsync()
    {
        var lookups = await LookupService.GetLookupsAsync();
        Categories = lookups.SecurityCategoryCodes;
        LotTypes = lookups.LotTypes;
    }

    protected override LookupData CreateLookupData()
    {
        return new LookupData
        {
            Name = Name,
            Code = Code,
            CategoryId = SelectedCategory,
            LotTypeId = SelectedLotType,
            Enabled = Enabled
        };
    }

    protected override void SetDefault()
    {
        // Base fields are reset first, then both ids return to 1.
        base.SetDefault();
        SelectedCategory = 1;
        SelectedLotType = 1;
    }
    
    private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(SelectedLookup))
        {
            ReloadDetails();
        }
    }

    private async Task ReloadDetails()
    {
        if (SelectedLookup == default)
        {
            SelectedCategory = 1;
            SelectedLotType = 1;
        }
        else
        {
            // With no entry of a matching Id, the result is 0: selecting Id 7 when CustomLookup
            // has no Id 7 sets both ids to 0.
            SelectedCategory = CustomLookup.FirstOrDefault(x => x.Id == SelectedLookup)?.SecurityCategoryCodeId ?? default;
            SelectedLotType = CustomLookup.FirstOrDefault(x => x.Id == SelectedLookup)?.LotTypeId ?? default;
        }

        // Re-renders so the selectors show the new ids.
        StateHasChanged();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        await LoadLookupsAsync();
    }

    public async Task OnClose()
    {
        SetDefault();
        await OnVisibleChange(false);
    }

    /// <summary>
    /// Resets the fields and re-renders before telling the parent the new visibility.
    /// </summary>
    private async Task OnVisibleChange(bool visible)
    {
        IsModalVisible = visible;
        SetDefault();
        StateHasChanged();
        await LookupChanged.InvokeAsync(visible);
    }
}
