/*
 * Saves edits to an existing party through the named-party service and, when the save comes back
 * unsuccessful with an OFAC screening result, opens the OFAC results panel instead of finishing.
 * The constructor wires the panel's override and delete callbacks back to the same service. The
 * override callback rebuilds the DTO from the form's current values. SaveAsync collects this
 * party's owner and farm operator records and merges them per account before passing them to the
 * panel.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.ViewModels.Parties;

public class PartyEditViewModel : PartyCreateOrEditViewModel
{
    public override string Title => "Edit Party";

    public override bool IsSaveAndAnotherButtonHidden => true;

    public override bool IsPartyIdHidden => false;

    private OFACResultsViewModel _ofacResultsViewModel;

    public override OFACResultsViewModel OFACResultsViewModel
    {
        get => _ofacResultsViewModel;
        set => _ofacResultsViewModel = value;
    }

    private OwnerService _ownerService;
    private FarmOperatorService _farmOperatorService;

    public PartyEditViewModel(NamedPartyService namedPartyService, OFACResultsViewModel ofacResultsViewModel, OwnerService ownerService, FarmOperatorService farmOperatorService) : base(namedPartyService)
	{
        _ofacResultsViewModel = ofacResultsViewModel;
        _ownerService = ownerService;
        _farmOperatorService = farmOperatorService;

        // The id argument is ignored. The update uses this view model's Id with a fresh DTO,
        // filled from current form state, plus the overrides chosen in the panel.
        _ofacResultsViewModel.OnOverrideAsync = async (id, overrides) =>
        {
            var dto = new PartyInDto();
            UpdateTo(dto);

            dto.OFACOverrideRequest = new OFACAccountInfoOverrideRequest(overrides);

            await NamedPartyService.UpdateAsyncWithOFAC(Id, dto);
        };

        _ofacResultsViewModel.OnOFACDeleteAsync = async (accountId, idsToDelete) =>
        {
            // Only the first id in the array is deleted, and an empty array deletes nothing.
            if (idsToDelete.Length > 0)
            {
                await NamedPartyService.DeleteAsync(idsToDelete.First());
            }
        };
    }

    public override async Task<bool> SaveAsync()
    {
        var dto = new PartyInDto();
        UpdateTo(dto);

        (bool, OFACAccountInfoOutDto?) ofacResult = await NamedPartyService.UpdateAsyncWithOFAC(Id, dto);

        // Any other outcome returns Item1 directly, so a failed save with no OFAC result just
        // reports false.
        if (!ofacResult.Item1 && ofacResult.Item2 is not null)
        {
            // The results callback is attached only here, right before the panel becomes visible.
            _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
            _ofacResultsViewModel.IsVisible = true;

            var items = new List<OFACResultsViewModel.PartyUsageItem>();

            var ownerItems = await _ownerService.SearchAsync(new SearchRequest(filters: new List<QueryFilter>()
                {
                    new QueryFilter(nameof(OwnerOutDto.OwnerPartyId), "eq", Id)
                }));

            if (ownerItems is not null && ownerItems.Items.Any())
            {
                var convertedOwnerItems = ownerItems.Items.Select(x => new OFACResultsViewModel.PartyUsageItem(x.Account, x, null)).ToList();
                items.AddRange(convertedOwnerItems);
            }

            // The filter targets the nested "Party.Id" path, built with nameof.
            var farmOperatorItems = await _farmOperatorService.SearchAsync(new SearchRequest(filters: new List<QueryFilter>()
            {
                new QueryFilter($"{nameof(FarmOperatorOutDto.Party)}.{nameof(FarmOperatorOutDto.Party.Id)}", "eq", Id)
            }));

            if (farmOperatorItems is not null && farmOperatorItems.Items.Any())
            {
                var convertedFarmOperatorItems = farmOperatorItems.Items.Select(x => new OFACResultsViewModel.PartyUsageItem(x.Farm.Account, null, new FarmOperatorOutDto[] { x })).ToList();
                items.AddRange(convertedFarmOperatorItems);
            }

            // Items are merged per account id, keeping the first owner found and concatenating all
            // farm operators. For example, one owner item and two farm-operator items on account 7
            // become one item with that owner and both operators.
            var remainingItems = items.GroupBy(x => x.Account.Id).Select(x =>
            new OFACResultsViewModel.PartyUsageItem(x.First().Account,
            x.FirstOrDefault(i => i.Owner is not null)?.Owner,
            x.Where(i => i.FarmOperators is not null).SelectMany(o => o.FarmOperators).ToArray())).ToList();
            items = remainingItems;

            _ofacResultsViewModel.SetItems(new[] { ofacResult.Item2 }.ToList(), OFACResultsViewModel.ResultsType.NamedParty, items);

            // Returns false so callers treat the save as unfinished while the panel is open.
            return false;
        }

        return ofacResult.Item1;
    }
}
