/*
 * Holds the farms step's state for one account. LoadAsync records the account and fetches its
 * farms, and UpdateHasItems keeps HasItems in step with the farm count from FarmService.
 */
using LorvoVel.BlazorWasm.ViewModels.FarmsGrid;
using LorvoVel.Shared.Queries;
using LorvoVel.BlazorWasm.Services;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.Farms;

public class FarmsViewModel : IAccountWizardStepViewModel
{
    private readonly FarmService _farmService;

    public FarmsViewModel(FarmService farmService)
    {
        _farmService = farmService;
    }

    public IReadOnlyList<FarmGridItemViewModel> FarmViewModels { get; private set; }

    public int AccountId { get; private set; }

    public async Task LoadAsync(int? accountId)
    {
        // accountId must have a value, because .Value on null throws InvalidOperationException.
        // AccountId stays set for later UpdateHasItems calls.
        AccountId = accountId.Value;
        var query = new SearchRequest(0, 10, null, new List<QueryFilter>
        {
            new("Account.Id", "eq", AccountId),
        });

        var farms = await _farmService.SearchAsync(query);
        FarmViewModels = farms.Items.Select(dto => new FarmGridItemViewModel(dto)).ToList();
    }

    public bool HasItems { get; private set; }
    public bool IsLoading { get; set; }

    public async Task UpdateHasItems()
    {
        var count = await _farmService.GetFarmsCountAsync(AccountId);
        // Any non-zero count, such as 3, makes HasItems true; only 0 makes it false.
        HasItems = count != 0;
    }
}
