/*
 * Adds a posting type and description to a lookup-editing modal for posting codes. Types load on
 * initialization, and when the inherited selection changes or the form resets, both fields are
 * refilled from the chosen entry or set to defaults. CreateLookupData merges them with the
 * inherited fields.
 */
using LorvoVel.Shared.Dtos;

using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;
public partial class PostingCodesModal
{
    public IEnumerable<LookupDto> PostingTypes { get; set; } = Enumerable.Empty<LookupDto>();

    /// <summary>
    /// The handler stays subscribed for the component's lifetime, and Dispose removes it.
    /// </summary>
    public PostingCodesModal()
    {
        PropertyChanged += OnPropertyChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadLookupsAsync();
    }

    [Parameter]
    public Action Close { get; set; }

    public int SelectedPostingTypeId { get; set; }

    public string PostingCodeDescription { get; set; }

    protected override LookupData CreateLookupData()
    {
        return new LookupData
        {
            Name = Name,
            Code = Code,
            PostingTypeId = SelectedPostingTypeId,
            PostingDescription = PostingCodeDescription ?? string.Empty,
            Enabled = Enabled
        };
    }

    private async Task LoadLookupsAsync()
    {
        var data = await LookupService.GetLookupsAsync();
        // Type 1 is left out of the choices, and the first remaining type becomes the default, so
        // at least one other type must exist or First throws.
        PostingTypes = data.PostingTypes.Where(x => x.Id != 1);
        SelectedPostingTypeId = PostingTypes.First().Id;
    }

    private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
    {
        if (args.PropertyName == nameof(SelectedLookup))
        {
            if (SelectedLookup == default)
            {
                SelectedPostingTypeId = PostingTypes.First().Id;
                PostingCodeDescription = string.Empty;
            }
            else
            {
                // The entry is found by id and read as a PostingCodeDto, and an entry stored with
                // type 1 is shown as type 2 because 1 is not offered.
                var selectedLookup = (PostingCodeDto)Lookup.First(x => x.Id == SelectedLookup);
                SelectedPostingTypeId = selectedLookup.PostingTypeId == 1 ? 2 : selectedLookup.PostingTypeId;
                PostingCodeDescription = selectedLookup.Description;
            }
        }
    }

    protected override void SetDefault()
    {
        SelectedPostingTypeId = PostingTypes.First().Id;
        PostingCodeDescription = string.Empty;
        base.SetDefault();
    }

    public void Dispose()
    {
        PropertyChanged -= OnPropertyChanged;
    }
}
