/*
 * Runs a multi-step account wizard from a fixed table that maps each creation state to a route
 * template and a view model built on demand. OnAccountIdInitialized reads the route and query
 * string, loads the account and picks a step, never one past the furthest step reached. StepChange
 * validates and saves before any forward move, then LoadCurrentStep navigates, builds or reuses
 * the step's view model and loads it. Progress is tracked locally in LastEditingStep and on the
 * server through the account's AccountCreateState.
 */
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components;
using System.Web;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard;
public class AccountWizardViewModel
{
    private readonly string CreateNewAccountUrl = "/account/create";
    private readonly string AccountsUrl = "/accounts";
    private const string PageNotFoundUrl = "/pageNotFound";
    private readonly AccountWizardViewModelFactory _viewModelFactory;
    private readonly NavigationManager _navigationManager;
    /// <summary>
    /// Null while a new account is being created, until the details step is first saved and yields
    /// an id.
    /// </summary>
    private int? _accountId;
    private readonly AccountService _accountService;

    private string _sectionQueryParam;
    private string _callbackUrlParam;
    private const string createMode = "create";
    private const string editMode = "edit";
    /// <summary>
    /// Sets the error handler on the shared factory before any view model is built. Route templates
    /// take the account id as {0} and the mode as {1}.
    /// </summary>
    public AccountWizardViewModel(NavigationManager navigationManager, AccountWizardViewModelFactory viewModelFactory, ErrorHandler errorHandler, AccountService accountService, Action stateHasChanged, string mode)
    {
        _navigationManager = navigationManager;
        _viewModelFactory = viewModelFactory;
        _accountService = accountService;
        _viewModelFactory.ErrorHandler = errorHandler;
        StateHasChanged = stateHasChanged;
        Steps = new()
        {
            { (int)AccountCreateState.Details, new WizardStepMapping(AccountCreateState.Details,"/account/{0}/{1}/details") },
            { (int)AccountCreateState.Owners, new WizardStepMapping(AccountCreateState.Owners, "/account/{0}/{1}/owners") },
            { (int)AccountCreateState.InterestedParties, new WizardStepMapping(AccountCreateState.InterestedParties, "/account/{0}/{1}/interestedParties") },
            { (int)AccountCreateState.Farms, new WizardStepMapping(AccountCreateState.Farms, "/account/{0}/{1}/farms") },
            { (int)AccountCreateState.FarmOperators, new WizardStepMapping(AccountCreateState.FarmOperators, "/account/{0}/{1}/operators")  },
            { (int)AccountCreateState.AccountServices, new WizardStepMapping(AccountCreateState.AccountServices, "/account/{0}/{1}/taxableAcreage") },
            { (int)AccountCreateState.Ticklers, new WizardStepMapping(AccountCreateState.Ticklers, "/account/{0}/{1}/ticklers")  },
            { (int)AccountCreateState.FeeSchedule, new WizardStepMapping(AccountCreateState.FeeSchedule, "/account/{0}/{1}/fee-schedule") },
            { (int)AccountCreateState.Review, new WizardStepMapping(AccountCreateState.Review, "/account/{0}/{1}/review") },
        };
        SetMode(mode);
    }
    public AccountOutDto AccountDto { get; private set; }
    public string Mode { get; private set; }
    public bool IsEdit => Mode.ToLower().Equals(editMode);
    public string Title => AccountDto?.ShortName ?? "";
    public string AccountNumber => "Acct #" + AccountDto?.InternalId;
    public Action StateHasChanged { get; }
    public int CurrentStep { get; set; } = 0;
    public Dictionary<int, WizardStepMapping> Steps { get; }
    public WizardStepMapping LastEditingStep { get; private set; }
    public bool BackIsEnabled => CurrentStep > 0;
    public bool NextIsEnabled => CurrentStep < Steps.Count - 1;
    private WizardStepMapping CurrentEditingStep => Steps[CurrentStep];

    public async Task OnAccountIdInitialized(int? accountId)
    {
        // Repeated calls with the same id do nothing. A null id passes the next check, since null
        // <= 0 is false.
        if (_accountId.HasValue && _accountId == accountId) return;
        _accountId = accountId;

        if (accountId <= 0)
        {
            _navigationManager.NavigateTo(PageNotFoundUrl);
            return;
        }
        var relativeRouteUrl = _navigationManager.GetRelativeRouteUrl();
        var uri = _navigationManager.ToAbsoluteUri(relativeRouteUrl);
        _sectionQueryParam = HttpUtility.ParseQueryString(uri.Query).Get("section");
        // callbackUrl is decoded here and later honoured only if it stays under the app's base
        // URI.
        _callbackUrlParam =  HttpUtility.UrlDecode(HttpUtility.ParseQueryString(uri.Query).Get("callbackUrl"));

        if (!_accountId.HasValue)
        {
            // Without an id only the create route is valid; the details view model is built
            // directly but not loaded, and CurrentStep stays 0.
            if (relativeRouteUrl == CreateNewAccountUrl)
            {
                var detailsViewModel = await _viewModelFactory.Create(AccountCreateState.Details, AccountDto, StepChange, false);
                Steps[0].SetViewModel(detailsViewModel);
                LastEditingStep = Steps[0];
            }
            else
            {
                _navigationManager.NavigateTo(PageNotFoundUrl);
                return;
            }
        }
        else
        {
            // Each template is formatted with this id and mode and lower-cased, so the route must
            // be lower case to match.
            var routedStep = Steps.Values.FirstOrDefault(x => GetStepUrlFromTemplate(x.RouteTemplate, _accountId)
                .Equals(relativeRouteUrl.GetUrlWithoutQueryString()));

            if (routedStep == null)
            {
                _navigationManager.NavigateTo(PageNotFoundUrl);
                return;
            }

            await LoadLastEditingStep();

            // A deep link past saved progress opens the furthest reached step instead, e.g. a link
            // to ticklers on an account whose stored state points to owners opens owners.
            if (routedStep.Index > LastEditingStep.Index)
            {
                routedStep = LastEditingStep;
            }
            await LoadCurrentStep(routedStep);
        }
    }

    public async Task<bool> StepChange(AccountCreateState stepToSwitch) => await StepChange((int)stepToSwitch);

    public async Task<bool> StepChange(int stepToSwitch)
    {
        // Out-of-range targets are refused, which is why OnNext on the last step and OnBack on the
        // first do nothing.
        if (CurrentStep == stepToSwitch || stepToSwitch >= Steps.Count || stepToSwitch < 0)
        {
            return false;
        }
        if (stepToSwitch > CurrentStep)
        {
            if (await CurrentEditingStep.ViewModel.ValidateAsync() is false)
            {
                return false;
            }
            // A successful non-closing save also moves LastEditingStep forward by one when the
            // current step is the furthest one.
            if (await SaveCurrentStepAsync(false) is false)
            {
                return false;
            }
        }
        // Checked after saving, so a long jump saves and then fails: from step 2 with frontier 2,
        // switching to 5 saves, moves the frontier to 3, and returns false.
        if (stepToSwitch > LastEditingStep.Index)
        {
            return false;
        }
        await LoadCurrentStep(Steps[stepToSwitch]);
        StateHasChanged();
        return true;
    }

    public async Task OnNext()
    {
        await StepChange(CurrentStep + 1);
    }

    public async Task OnBack()
    {
        await StepChange(CurrentStep - 1);
    }

    public void OnCancel()
    {
        _navigationManager.NavigateTo(AccountsUrl);
    }

    public async Task OnSaveAndClose()
    {
        // Saving with closing true neither advances the frontier nor picks up a new account id.
        if (!(await SaveCurrentStepAsync(true)))
        {
            return;
        }
        await SaveCreateAccountState();
        _navigationManager.NavigateTo(GetLocalCallbackUrl() ?? AccountsUrl);
    }

    private string? GetLocalCallbackUrl()
    {
        if (_callbackUrlParam is null)
        {
            return null;
        }
        var baseUri = new Uri(_navigationManager.BaseUri);
        // Relative paths resolve against the base; an absolute URL to another host resolves to
        // itself, fails IsBaseOf, and the caller falls back to the accounts list.
        if (!Uri.TryCreate(baseUri, _callbackUrlParam, out var target) || !baseUri.IsBaseOf(target))
        {
            return null;
        }
        return target.AbsoluteUri;
    }

    /// <summary>
    /// Without an id this needs AccountDto already set. The stored state is clamped to the table,
    /// e.g. 12 with nine steps gives index 8.
    /// </summary>
    private async Task LoadLastEditingStep()
    {
        if (_accountId.HasValue)
        {
            await LoadAccoutDetails(_accountId.Value);
        }
        var lastEditingIndex = (int)AccountDto.AccountCreateState;
        if (lastEditingIndex > Steps.Count - 1)
        {
            lastEditingIndex = Steps.Count - 1;
        }
        else if (lastEditingIndex < 0)
        {
            lastEditingIndex = 0;
        }
        LastEditingStep = Steps[lastEditingIndex];
    }

    private async Task LoadAccoutDetails(int accountId)
    {
        AccountDto = await _accountService.GetAsync(accountId);
    }

    /// <summary>
    /// Each step's view model is created once and reused, except Review, which is rebuilt on every
    /// visit. CurrentStep changes only after LoadAsync completes, then progress is persisted.
    /// </summary>
    private async Task LoadCurrentStep(WizardStepMapping step)
    {
        var url = GetStepUrlFromTemplate(step.RouteTemplate, _accountId);
        _navigationManager.NavigateTo(url);
        if (Steps[step.Index].ViewModel == null || step.AccountCreateState == AccountCreateState.Review)
        {
            var stepMapping = Steps[step.Index];
            var stepviewModel = await _viewModelFactory.Create(step.AccountCreateState, AccountDto, StepChange, IsEdit, _sectionQueryParam);
            stepMapping.SetViewModel(stepviewModel);
        }
        await Steps[step.Index].ViewModel.LoadAsync(_accountId);
        _sectionQueryParam = null;
        CurrentStep = step.Index;
        await SaveCreateAccountState();
    }

    private void UpdateLastEditingStep()
    {
        // Advances only from the frontier step; it is reached only on forward moves, where
        // CurrentStep is below the last index.
        if (CurrentStep != LastEditingStep.Index || LastEditingStep.Index >= Steps.Count) return;
        LastEditingStep = Steps[LastEditingStep.Index + 1];
    }

    private async Task SaveCreateAccountState()
    {
        // Persists only off the first step, while the stored state is below 8, and only forward:
        // stored 3 with current 5 writes 5, current 2 writes nothing. The local DTO changes only
        // when the service reports success.
        if ((CurrentStep != 0) && (int)AccountDto.AccountCreateState < 8)
        {
            if (CurrentStep > (int)AccountDto.AccountCreateState)
            {
              var updateAcctStatus =  await _accountService.SetAccountCreateState(_accountId ?? 0, (AccountCreateState)CurrentStep);
                if(updateAcctStatus is true)
                {
                    AccountDto.AccountCreateState = (AccountCreateState)CurrentStep;
                }
            }
        }
    }


    private async Task<bool> SaveCurrentStepAsync(bool closing)
    {
       var isSaved = await CurrentEditingStep.ViewModel.SaveAsync();
        if (!isSaved)
        {
            return false;
        }

        if (closing)
        {
            return true;
        }

        UpdateLastEditingStep();
          
        // The route is still the create URL here because navigation happens later in
        // LoadCurrentStep; the new account's id is taken from the details view model and the
        // account loaded, so later routes carry a real id.
        if (CurrentStep == 0 && _navigationManager.GetRelativeRouteUrl() == CreateNewAccountUrl && isSaved)
        {
            _accountId = ((AccountDetailsViewModel)CurrentEditingStep.ViewModel).AccountId;
            await LoadAccoutDetails(_accountId.Value);
        }

        return isSaved;
    }

    private string GetStepUrlFromTemplate(string urlTemplate, int? accountId)
    {
        // E.g. "/account/{0}/{1}/owners" with 42 and "Edit" gives "/account/42/edit/owners"; a
        // null id formats as empty, giving "/account//create/owners".
        return string.Format(urlTemplate, accountId, Mode).ToLower();
    }

    private void SetMode(string? mode)
    {
        // A missing mode means create; an unrecognised one triggers a page-not-found navigation.
        if (mode is null)
        {
            Mode = createMode;
            return;
        }

        if (new[] { editMode, createMode }.Contains(mode.ToLower()) is false)
        {
            _navigationManager.NavigateTo(PageNotFoundUrl);
        }

        Mode = mode;
    }
}
