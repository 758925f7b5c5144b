/*
 * Runs the farm operators step of the account wizard: it holds list and edit-form state, opens the
 * add/edit form through the factory, and decides whether the step may be left by checking OFAC for
 * every operator on the account. SetView must be called before any form action or count refresh,
 * because those dereference the view with a null-forgiving operator. GetActions hands the child
 * form callbacks so it can close, refresh this view, rebind the grid and recount items. OFAC
 * results appear in a shared OFACResultsViewModel whose delete and override callbacks are pointed
 * back at this class each time it is shown.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Dtos.OFACAccountIInfoDtos;
using LorvoVel.Shared.Queries;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorsViewModel : IAccountWizardStepViewModel, IItemsUpdatable
{
    private readonly FarmOperatorService _farmOperatorService;
    private readonly FarmOperatorsViewModelFactory _farmOperatorsViewModelFactory;
    private readonly OFACService _ofacService;
    /// <summary>
    /// Supplied by the factory, which passes the same instance to every step view model it creates,
    /// so the callbacks assigned here replace any set earlier.
    /// </summary>
    private OFACResultsViewModel _ofacResultsViewModel;
    private readonly ErrorHandler _errorHandler;
    private IFarmOperatorsView? _view;

    public FarmOperatorsViewModel(
        FarmOperatorService farmOperatorService,
        FarmOperatorsViewModelFactory farmOperatorsViewModelFactory,
        AccountOutDto accountDto,
        OFACService ofacService,
        OFACResultsViewModel ofacResultsViewModel,
        IErrorHandlerAccessor errorHandlerAccessor)
    {
        _farmOperatorService = farmOperatorService;
        _farmOperatorsViewModelFactory = farmOperatorsViewModelFactory;
        AccountDto = accountDto;
        _ofacService = ofacService;
        _ofacResultsViewModel = ofacResultsViewModel;
        // The handler is read once at construction and assumed non-null from then on.
        _errorHandler = errorHandlerAccessor.ErrorHandler!;
    }

    /// <summary>
    /// Passed on to the results view model so the page can re-render when OFAC results change.
    /// </summary>
    public Action? OnOFACResultsUpdated { get; set; }

    public AccountOutDto AccountDto { get; }

    public FarmOperatorCreateOrEditViewModel? CurrentFarmOperator { get; private set; }

    #region List properties

    public bool IsLoading { get; private set; }

    public bool HasItems { get; private set; }

    #endregion

    #region Edit form properties

    public bool IsEditFormVisible { get; private set; }

    #endregion

    public OFACResultsViewModel OFACResultsViewModel
    {
        get => _ofacResultsViewModel;
        private set => _ofacResultsViewModel = value;
    }

    #region Form methods

    /// <summary>
    /// Used both for opening the form and as the form's Close action, so every visibility change
    /// also refreshes the view.
    /// </summary>
    public void OnAddFarmOperatorVisibleChanged(bool isVisible)
    {
        IsEditFormVisible = isVisible;
        _view!.UpdateView();
    }

    public async Task OnAddFarmOperatorAsync()
    {
        var modalWindowActions = GetActions();
        CurrentFarmOperator = await _farmOperatorsViewModelFactory.CreateAddOrEditViewModelAsync(modalWindowActions, AccountDto);
        OnAddFarmOperatorVisibleChanged(true);
    }

    public async void OnEditFarmOperatorAsync(FarmOperatorItemViewModel viewModel)
    {
        var modalWindowActions = GetActions();
        // The displayed output DTO is mapped to an update DTO to seed the form; ArrangementCode,
        // Farm and Party must be non-null here or this throws before the try block.
        var dto = viewModel.Dto;
        var farmOperatorUpdateDto = new FarmOperatorUpdateDto()
        {
            Id = dto.Id,
            ArrangementCodeId = dto.ArrangementCode.Id,
            LeaseRenewalDate = dto.LeaseRenewalDate,
            Notes = dto.Notes,
            AutomaticRenewable = dto.AutomaticRenewable,
            CycleDate = dto.CycleDate,
            DateLeaseSigned = dto.DateLeaseSigned,
            FarmId = dto.Farm.Id,
            OperatorPercent = dto.OperatorPercent,
            PartyId = dto.Party.Id,
            PrimaryOperator = dto.PrimaryOperator
        };

        // Failures while building the form, such as failed lookups, are shown as a message and the
        // form stays closed.
        try
        {
            CurrentFarmOperator = await _farmOperatorsViewModelFactory.CreateAddOrEditViewModelAsync(modalWindowActions, AccountDto, farmOperatorUpdateDto);
        }
        catch (Exception ex)
        {
            _errorHandler.ShowErrorMessage(ex.Message);
            return;
        }
        // IsEdit is set only after the factory returns, since the factory builds the same view
        // model for add and edit.
        CurrentFarmOperator.IsEdit = true;
        OnAddFarmOperatorVisibleChanged(true);
    }

    private ModalWindowActions GetActions()
    {
        // Delegates are passed in constructor order: close, update parent, rebind grid, then
        // recount items.
        return new ModalWindowActions(() =>
            {
                OnAddFarmOperatorVisibleChanged(false);
            },
            () =>
            {
                _view!.UpdateView();
            },
            () =>
            {
                _view!.GridRebind();
            },
            UpdateHasItems);
    }

    #endregion

    public void SetView(IFarmOperatorsView view)
    {
        _view = view;
    }

    /// <summary>
    /// HasItems comes from the server-side count for the account, not from the grid's rows, so it
    /// stays right after adds or deletes made in the form.
    /// </summary>
    public async Task UpdateHasItems()
    {
        var farmOperatorsCount = await _farmOperatorService.GetFarmOperatorsCountAsync(AccountDto.Id);
        HasItems = farmOperatorsCount != 0;
        _view!.UpdateView();
    }

    /// <summary>
    /// The OFAC check alone decides whether this step is valid.
    /// </summary>
    public async Task<bool> ValidateAsync()
    {
        var accountId = AccountDto.Id;
        var ofacValid = await ValidateOfacAsync(accountId);

        return ofacValid;
    }

    private async Task<bool> ValidateOfacAsync(int accountId)
    {
        var farmOperator = await _farmOperatorService.GetFarmOperatorsAsync(accountId);
        // Each operator is paired with its party id, because verification needs both ids while the
        // stored results are matched by operator id.
        var operatorIds = farmOperator
            .Select(x => (PartyId: x.Party!.Id, x.Id))
            .ToArray();

        var ofacInfoList = await _ofacService.LoadFarmOperatorsInfoAsync(
            accountId,
            operatorIds.Select(x => x.Id).ToArray());

        // Operators with no stored OFAC record count as unchecked; for operators 1, 2 and 3 with
        // records for 1 and 3, only operator 2 is picked.
        var notCheckedOperators = operatorIds.Where(item => !ofacInfoList.Select(x => x.FarmOperatorId).Contains(item.Id)).ToArray();

        // When any operator was unchecked, it is verified, its new results are merged into the
        // list, and the results panel opens. The step then reports invalid even if every new check
        // passed, so the results are shown before the wizard moves on.
        if (notCheckedOperators.Length > 0)
        {
            await _ofacService.VerifyFarmOperatorsAsync(accountId, notCheckedOperators);

            var operatorsIdToCheck = notCheckedOperators.Select(x => x.Id).ToArray();
            var ofacInfo = await _ofacService.LoadFarmOperatorsInfoAsync(accountId, operatorsIdToCheck);
            ofacInfoList.AddRange(ofacInfo);

            _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
            _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
            _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
            _ofacResultsViewModel.SetItems(ofacInfoList, OFACResultsViewModel.ResultsType.FarmOperators);
            _ofacResultsViewModel.IsVisible = true;

            OnOFACResultsUpdated?.Invoke();

            return false;
        }

        // Errors and overrides are compared as totals, not matched per record: 3 errors with 2
        // overrides fails, and 2 errors with 2 overrides passes.
        if (ofacInfoList.Count(x => x.IsError) > ofacInfoList.Count(x => x.IsOverridden))
        {
            _errorHandler.ShowErrorMessage("All operators should have passed OFAC verification");

            return false;
        }

        return true;
    }

    /// <summary>
    /// Shows the stored results for one operator without running verification again, opening the
    /// panel through OnVisibleChanged.
    /// </summary>
    public async Task ShowOFACResults(int operatorId)
    {
        var ofacInfo = await _ofacService.LoadFarmOperatorsInfoAsync(AccountDto.Id, new []{operatorId});

        _ofacResultsViewModel.OnOFACResultsUpdated = OnOFACResultsUpdated;
        _ofacResultsViewModel.OnOFACDeleteAsync = OnOFACDeleteAsync;
        _ofacResultsViewModel.OnOverrideAsync = OnOverrideAsync;
        _ofacResultsViewModel.SetItems(ofacInfo, OFACResultsViewModel.ResultsType.FarmOperators);
        _ofacResultsViewModel.OnVisibleChanged(true);
    }

    private async Task OnOFACDeleteAsync(int accountId, int[] itemsToDelete)
    {
        // Each id is removed with its own delete call, awaited one after another, so a failure
        // stops the rest.
        foreach (var id in itemsToDelete)
        {
            await _farmOperatorService.DeleteAsync(id);
        }
    }

    /// <summary>
    /// The override map is sent as-is to the OFAC service for this account.
    /// </summary>
    private async Task OnOverrideAsync(int accountId, Dictionary<int, string> overrides)
    {
        await _ofacService.OverrideFarmOperatorsAsync(accountId, overrides);
    }
}
