/*
 * Keeps an exclusion flag in step with the modal's selection: when the base raises PropertyChanged
 * for "SelectedLookup", the flag is read from the matching CustomLookup entry, then written into
 * the LookupData the modal builds. Resetting defaults clears it to false.
 */
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;

public partial class CapacityCodesModal : BasicLookupModal
{
    public bool? Excluded { get; set; }
    
    [Parameter]
    public IEnumerable<ManagementCapacityDto> CustomLookup { get; set; }
    
    public CapacityCodesModal()
    {
        PropertyChanged += OnSelectedLookupChanged;
    }
    
    private void OnSelectedLookupChanged(object? sender, PropertyChangedEventArgs args)
    {
        if (args.PropertyName == "SelectedLookup")
        {
            OnChangeLookup();
        }
    }
    
    private void OnChangeLookup()
    {
        // If no entry matches the selected Id, Excluded becomes null, and CreateLookupData then
        // sends false.
        Excluded = CustomLookup.FirstOrDefault(x => x.Id == SelectedLookup)?.ExcludeFromDiscIrs;
    }
    
    protected override LookupData CreateLookupData()
    {
        return new LookupData
        {
            Name = this.Name,
            Code = this.Code,
            ExcludeFromDiscIrs = Excluded.GetValueOrDefault(),
            Enabled = this.Enabled
        };
    }
    
    protected override void SetDefault()
    {
        Excluded = false;
        base.SetDefault();
    }
}
