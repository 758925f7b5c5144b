/*
 * Backs the add-or-edit operator modal: it holds a FarmOperatorUpdateDto, keeps the farm choice,
 * the chosen party and the primary-operator flag consistent, and saves through
 * FarmOperatorService. Choosing a farm goes through LoadFarmId, which refilters the cached
 * operators for that farm and recomputes whether the primary-operator option may be toggled.
 * OnLoadAsync must run before either save method, because both call Validate on the view it
 * stores. After a save-and-add-another, the saved operator is appended to the cached list so the
 * next entry's primary check sees it.
 */
using System;

using System.Collections.Generic;

using System.Linq;

using System.Threading.Tasks;

using LorvoVel.BlazorWasm.Factories;

using LorvoVel.BlazorWasm.Shared;


using LorvoVel.BlazorWasm.ViewModels.Parties;

using LorvoVel.Shared.Dtos;

using LorvoVel.Shared.Dtos.AccountDtos;

using LorvoVel.Shared.Dtos.FarmDtos;

using LorvoVel.Shared.Dtos.FarmOperator;

using LorvoVel.Shared.Extensions;



namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;



public class FarmOperatorCreateOrEditViewModel {

    private readonly FarmOperatorService _farmOperatorService;

    /// <summary>
    /// The caller's own list instance; Reset appends to it, so the caller's list grows too.
    /// </summary>
    private readonly List<FarmOperatorOutDto> _allFarmOperators;

    private readonly PartyCreateOrEditViewModelFactory _partyCreateOrEditViewModelFactory;

    private readonly ModalWindowActions _modalWindowActions;

    private readonly AccountOutDto _accountDto;

    /// <summary>
    /// Subset of _allFarmOperators for Dto.FarmId, rebuilt on every LoadFarmId; the constructor
    /// always calls LoadFarmId, so it is set before any public use.
    /// </summary>
    private List<FarmOperatorOutDto> _farmOperatorsForSelectedFarmId = null!;

    private ILoaderAccessor _loaderAccessor;

    /// <summary>
    /// Unset until OnLoadAsync; the null-conditional calls cover construction, but the save methods
    /// call Validate on it directly.
    /// </summary>
    private IEditableView<FarmOperatorCreateOrEditViewModel> _editableView = null!;



    public FarmOperatorCreateOrEditViewModel(FarmOperatorService farmOperatorService,

        List<FarmOutDto> farms,

        List<FarmOperatorOutDto> allFarmOperators,

        PartyCreateOrEditViewModelFactory partyCreateOrEditViewModelFactory,

        ModalWindowActions modalWindowActions,

        IEnumerable<LookupWithEnableDto> arrangementCodes,

        FarmOperatorUpdateDto? dto,

        AccountOutDto accountDto,

        DateTime currentProcessingDate,

        ILoaderAccessor loaderAccessor) {

        ArrangementCodes = arrangementCodes;

        CurrentProcessingDate = currentProcessingDate;

        // A null dto means add mode: the new DTO has Id 0, so IsEdit is false and the first save
        // creates.
        Dto = dto ?? new FarmOperatorUpdateDto();



        IsEdit = Dto.Id != 0;

        _farmOperatorService = farmOperatorService;

        _allFarmOperators = allFarmOperators;

        Farms = farms;

        _partyCreateOrEditViewModelFactory = partyCreateOrEditViewModelFactory;

        _modalWindowActions = modalWindowActions;

        _accountDto = accountDto;

        _loaderAccessor = loaderAccessor;

        // Edit keeps the stored farm; add mode preselects the farm only when the list holds
        // exactly one, otherwise LoadFarmId still filters for FarmId 0.
        if (IsEdit) {

            LoadFarmId(Dto.FarmId);

        }

        else {

            var singleFarmId = GetFarmIdIfSingleFarmInList();

            LoadFarmId(singleFarmId);

        }

    }



    public DateTime CurrentProcessingDate { get; }

    public bool IsEdit { get; set; }

    public string WindowTitle => IsEdit ? "Edit Operator" : "Add Operator";



    public bool IsPrimaryOperatorEnabled { get; private set; }



    public bool IsPrimaryOperatorTooltipVisible { get; private set; }



    /// <summary>
    /// If the farm already has a primary operator, the DTO flag is forced to whether the chosen
    /// party is that operator. For example, with primary party 7 and chosen party 9, the flag
    /// becomes false, the option is disabled and the tooltip shows; choosing party 7 sets it true
    /// and enables it. With no party chosen (0), the option is always disabled.
    /// </summary>
    private void SetIsPrimaryOperatorEnabled()

    {

        var primaryOperator = _farmOperatorsForSelectedFarmId.FirstOrDefault(o => o.PrimaryOperator);

        IsPrimaryOperatorTooltipVisible = !FarmIsNotSpecifiedOrPrimaryOperatorIsSelected(primaryOperator);

        if (Dto.PartyId == 0)

        {

            IsPrimaryOperatorEnabled = false;

            return;

        }



        if (primaryOperator is not null) Dto.PrimaryOperator = primaryOperator.Party?.Id == Dto.PartyId;

        if (primaryOperator is not null && primaryOperator.Party?.Id != Dto.PartyId)

        {

            IsPrimaryOperatorEnabled = false;

        }

        else {

            IsPrimaryOperatorEnabled = true;

            return;

        }



        // Reached only on the branch where another party is primary; the enabled branch returns
        // first.
        _editableView?.UpdateView();

    }



    public string? PrimaryOperatorTooltip => IsPrimaryOperatorTooltipVisible ? "Only one Primary Operator can be set." : null;

    public DateTime? CycleDate {

        get => Dto.CycleDate;

        // A null clears the DTO date; other values are stored through ToUtcDate.
        set => Dto.CycleDate = value?.ToUtcDate();
    }

    public DateTime DateLeaseSigned {

        get => Dto.DateLeaseSigned;

        set => Dto.DateLeaseSigned = value.ToUtcDate();

    }

    public DateTime? LeaseRenewalDate {

        get => Dto.LeaseRenewalDate;

        set => Dto.LeaseRenewalDate = value?.ToUtcDate();

    }



    public bool IsAddPartyViewVisible { get; set; }

    public PartyCreateOrEditViewModel CreatePartyViewModel { get; private set; } = null!;

    public IEnumerable<LookupWithEnableDto> ArrangementCodes { get; }



    public FarmOperatorUpdateDto Dto { get; private set; }



    public int FarmId

    {

        get => Dto.FarmId;

        set

        {

            // Skips the reload when the binding writes back the same farm, which would otherwise
            // clear the chosen party.
            if (Dto.FarmId == value) {

                return;

            }



            LoadFarmId(value, clearPartyId: true);

        }

    }

    public int PartyId

    {

        get => Dto.PartyId;

        // Every party change recomputes the primary-operator state.
        set {

            Dto.PartyId = value;

            SetIsPrimaryOperatorEnabled();

        }

    }



    /// <summary>
    /// A null farmId leaves Dto.FarmId unchanged but still refilters and recomputes.
    /// </summary>
    private void LoadFarmId(int? farmId = null, bool clearPartyId = false) {

        if (farmId != null) {

            Dto.FarmId = (int)farmId;

        }



        if (clearPartyId) {

            // The PartyId setter runs here against the previous farm's list; with PartyId 0 it
            // only disables the option, and the recompute below uses the refiltered list.
            PartyId = 0;

        }



        UpdateFarmOperatorsForSelectedFarm();

        SetIsPrimaryOperatorEnabled();

        _editableView?.UpdateView();

    }



    private bool FarmIsNotSpecifiedOrPrimaryOperatorIsSelected(FarmOperatorOutDto? primaryOperator) {

        // True when the farm has no primary operator or the chosen party is that operator.
        return primaryOperator is null || primaryOperator.Party?.Id == Dto.PartyId;

    }



    public string Account => $"{_accountDto.InternalId} {_accountDto.ShortName}";



    public List<PartyOutDto> Parties { get; private set; } = null!;



    public bool PartiesComboBoxIsEnabled => FarmId != 0;

    public List<FarmOutDto> Farms { get; }



    public void Cancel() => _modalWindowActions.Close();



    public void OnAddPartyViewVisibleChanged(bool visible) {

        IsAddPartyViewVisible = visible;

        _modalWindowActions.UpdateParent();

    }

    /// <summary>
    /// Validation runs before the loader is shown, and finally hides the loader even if the save
    /// throws; the modal closes only after a successful save.
    /// </summary>
    public async Task SaveAndCloseAsync()

    {

        if (!_editableView.Validate()) return;

        _loaderAccessor.Loader.Show();

        try

        {

            var wasSaved = await SaveAsync();

            if (wasSaved)

            {

                await OnFarmOperatorAddedAsync();

                _modalWindowActions.Close();

            }

        }

        finally

        {

            _loaderAccessor.Loader.Hide();

        }

    }



    public async Task SaveAndAnotherAsync()

    {

        if (!_editableView.Validate()) return;

        _loaderAccessor.Loader.Show();

        try

        {

            var wasSaved = await SaveAsync();

            if (wasSaved) {

                // Reset runs first, so the validation context below is built once Dto has been
                // replaced.
                Reset();

                _editableView.CreateNewValidationContext(this);

                await OnFarmOperatorAddedAsync();

                _modalWindowActions.UpdateParent();

            }

        }

        finally

        {

            _loaderAccessor.Loader.Hide();

        }

    }



    private void Reset()

    {


        // Caches the saved operator locally with only the ids and primary flag, so the next
        // entry's primary check counts it without a new fetch.
        _allFarmOperators.Add(new FarmOperatorOutDto

        {

            Party = new PartyOutDto { Id = Dto.PartyId },

            Farm = new FarmOutDto { Id = Dto.FarmId },

            PrimaryOperator = Dto.PrimaryOperator

        });



        // The fresh DTO has Id 0, so the next save creates, and its lease date defaults to the
        // processing date.
        Dto = new FarmOperatorUpdateDto {

            DateLeaseSigned = CurrentProcessingDate

        };

        var singleFarmId = GetFarmIdIfSingleFarmInList();

        LoadFarmId(singleFarmId, true);



    }

    private async Task OnFarmOperatorAddedAsync() {

        await _modalWindowActions.UpdateHasItems();

        _modalWindowActions.GridRebind();

    }

    /// <summary>
    /// Create counts as saved when the service returns a non-null result; update returns its own
    /// bool.
    /// </summary>
    private async Task<bool> SaveAsync()

        => Dto.Id == 0

            ? await _farmOperatorService.CreateAsync(Dto) is not null

            : await _farmOperatorService.UpdateAsync(Dto.Id, Dto);





    private int? GetFarmIdIfSingleFarmInList() {

        // For example, Farms holding only farm 12 with FarmId 0 gives 12; two farms, or an already
        // chosen farm, gives null.
        if (Farms.Count == 1 && FarmId == 0) {

            return Farms[0].Id;

        }

        return null;

    }



    public async Task OnLoadAsync(IEditableView<FarmOperatorCreateOrEditViewModel> editableView) {

        _editableView = editableView;

        _editableView.CreateNewValidationContext(this);



    }



    public async Task CreateNewPartyAsync()

    {

        // The nested party form is built first and then shown through
        // OnAddPartyViewVisibleChanged, which also asks the parent to rerender.
        CreatePartyViewModel = await _partyCreateOrEditViewModelFactory.CreatePartyCreateViewModelAsync(null, null);

        OnAddPartyViewVisibleChanged(true);

    }



    private void UpdateFarmOperatorsForSelectedFarm() => _farmOperatorsForSelectedFarmId =

        _allFarmOperators.Where(o => o.Farm?.Id == FarmId).ToList();



}
