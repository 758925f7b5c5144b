/*
 * Routed Blazor page that creates or edits an account through a Telerik wizard with nine steps. On
 * initialization it builds one AccountWizardViewModel that holds the wizard state, and each
 * parameter update passes the route's account id to it. Rendering reads the step map and the
 * current and last-edited steps from that view model, and each step's content component gets its
 * own step view model. The stepper's step changes and the footer buttons for save, back and next
 * all go back to the view model, which can veto a step change.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard
{
    /// <summary>
    /// The create route binds no accountId, so AccountId stays null there. Every other route binds
    /// both accountId and mode, and the policy applies to all of them.
    /// </summary>
    [Authorize(Policy = "CydeNexUser")]
    [Route("/account/create")]
    [Route("/account/{accountId:int}/{mode}/details")]
    [Route("/account/{accountId:int}/{mode}/owners")]
    [Route("/account/{accountId:int}/{mode}/interestedParties")]
    [Route("/account/{accountId:int}/{mode}/farms")]
    [Route("/account/{accountId:int}/{mode}/operators")]
    [Route("/account/{accountId:int}/{mode}/taxableAcreage")]
    [Route("/account/{accountId:int}/{mode}/ticklers")]
    [Route("/account/{accountId:int}/{mode}/fee-schedule")]
    [Route("/account/{accountId:int}/{mode}/review")]
    public class AccountWizard : ComponentBase
    {
        /// <summary>
        /// Assigned synchronously at the start of OnInitializedAsync, before any render, so
        /// BuildRenderTree can dereference it.
        /// </summary>
        private AccountWizardViewModel _viewModel;
        [Inject] private AccountService _accountService { get; set; }
        [Inject] private AccountWizardViewModelFactory ViewModelFactory { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Parameter] public int? AccountId { get; set; }
        /// <summary>
        /// Read only once, when the view model is constructed; later parameter updates reach the
        /// view model only through AccountId.
        /// </summary>
        [Parameter] public string mode { get; set; }
        [CascadingParameter] public ErrorHandler ErrorHandler { get; set; }

        /// <summary>
        /// Lookups by CurrentStep and by the indices given to RenderStep expect these keys to
        /// exist; a missing key throws KeyNotFoundException.
        /// </summary>
        private Dictionary<int, WizardStepMapping> Steps => _viewModel.Steps;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Nothing to show until the account's steps and the current step's view model are loaded.
            if (_viewModel.LastEditingStep == null || Steps[_viewModel.CurrentStep].ViewModel == null) return;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "account-wizard");

            // Edit mode shows breadcrumbs with the title and account number; create mode shows a
            // fixed heading instead.
            if (_viewModel.IsEdit)
            {
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "party-profile-breadcrumbs");
                builder.AddMarkupContent(4, "<a href=\"accounts\">Accounts</a>\n            <i class=\"fa-solid fa-angle-right\"></i>\n            ");
                builder.OpenElement(5, "span");
                builder.AddContent(6, _viewModel.Title);
                builder.CloseElement();
                builder.CloseElement();
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "party-profile-header-id");
                builder.AddContent(9, _viewModel.AccountNumber);
                builder.CloseElement();
            }
            else
            {
                builder.AddMarkupContent(10, "<h3 class=\"account-wizard-title\">Create Account</h3>");
            }

            // Value and ValueChanged form a hand-written two-way binding to CurrentStep, and the
            // pager is hidden, so the stepper and footer buttons are the only navigation.
            builder.OpenComponent<TelerikWizard>(11);
            builder.AddAttribute(12, "ShowPager", false);
            builder.AddAttribute(13, "Value", _viewModel.CurrentStep);
            builder.AddAttribute(14, "ValueChanged", EventCallback.Factory.Create<int>(this, (int value) =>
            {
                _viewModel.CurrentStep = value;
            }));
            builder.AddAttribute(15, "WizardSettings", (RenderFragment)(settingsBuilder =>
            {
                settingsBuilder.OpenComponent<WizardStepperSettings>(0);
                // A non-linear stepper lets the user click any step that is not disabled, so
                // gating relies only on the Disabled flag set in RenderStep.
                settingsBuilder.AddAttribute(1, "Linear", false);
                settingsBuilder.CloseComponent();
            }));
            builder.AddAttribute(16, "WizardSteps", (RenderFragment)(stepsBuilder =>
            {
                // Steps 0 and 1 are never disabled, and step k needs LastEditingStep.Index of at
                // least k-1. For example, with Index 3, steps 0–4 are enabled and Taxable Acreage
                // (5) onward is disabled.
                RenderStep(stepsBuilder, 0, "Account Details", null, typeof(WizardSteps.AccountDetails));
                RenderStep(stepsBuilder, 1, "Owners", null, typeof(WizardSteps.Owners.Owners));
                RenderStep(stepsBuilder, 2, "Interested Parties", 1, typeof(WizardSteps.InterestedPartiesStep.InterestedParties));
                RenderStep(stepsBuilder, 3, "Farms", 2, typeof(WizardSteps.Farms.Farms));
                RenderStep(stepsBuilder, 4, "Operators", 3, typeof(WizardSteps.FarmOperators.FarmOperators));
                RenderStep(stepsBuilder, 5, "Taxable Acreage", 4, typeof(WizardSteps.TaxableAcreages.TaxableAcreages));
                RenderStep(stepsBuilder, 6, "Ticklers", 5, typeof(Features.Ticklers.Components.TicklersWizard));
                RenderStep(stepsBuilder, 7, "Fee Schedule", 6, typeof(Features.GLBalances.FeeSchedule));
                RenderStep(stepsBuilder, 8, "Review", 7, typeof(WizardSteps.Review.ReviewStep));
            }));
            // Returning an empty fragment for every index suppresses the wizard's built-in buttons
            // in favour of the footer below.
            builder.AddAttribute(17, "WizardButtons", (RenderFragment<int>)(index => buttonsBuilder => { }));
            builder.CloseComponent();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "account-wizard-footer");

            builder.OpenComponent<TelerikButton>(20);
            builder.AddAttribute(21, "class", "primary-transparent");
            builder.AddAttribute(22, "Rounded", "full");
            // Handlers are bound to methods of the view model instance current at render time.
            builder.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(_viewModel.OnSaveAndClose)));
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(0, "Save and Exit")));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(25);
            builder.AddAttribute(26, "class", "primary-transparent");
            builder.AddAttribute(27, "Rounded", "full");
            builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(_viewModel.OnBack)));
            // Enabled flags are recomputed from the view model on every render.
            builder.AddAttribute(29, "Enabled", _viewModel.BackIsEnabled);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(0, "Back")));
            builder.CloseComponent();

            builder.OpenComponent<TelerikButton>(31);
            builder.AddAttribute(32, "class", "mr-1");
            builder.AddAttribute(33, "ThemeColor", "primary");
            builder.AddAttribute(34, "Rounded", "full");
            builder.AddAttribute(35, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(_viewModel.OnNext)));
            builder.AddAttribute(36, "Enabled", _viewModel.NextIsEnabled);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)(contentBuilder => contentBuilder.AddContent(0, "Next")));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        private void RenderStep(RenderTreeBuilder builder, int stepIndex, string label, int? requiredLastEditingStep, Type componentType)
        {
            // The region keyed by stepIndex gives each step its own sequence-number scope, so the
            // repeated sequence numbers 0–5 from each call do not collide in diffing.
            builder.OpenRegion(stepIndex);
            builder.OpenComponent<WizardStep>(0);
            builder.AddAttribute(1, "Label", label);
            builder.AddAttribute(2, "Text", "");
            builder.AddAttribute(3, "OnChange", EventCallback.Factory.Create<WizardStepChangeEventArgs>(this, new Func<WizardStepChangeEventArgs, Task>(OnStepChange)));
            if (requiredLastEditingStep.HasValue)
            {
                // Disabled while the furthest edited step is before the required one; the
                // comparison uses the Index of LastEditingStep, which the render guard has already
                // checked is non-null.
                builder.AddAttribute(4, "Disabled", _viewModel.LastEditingStep.Index < requiredLastEditingStep.Value);
            }
            // The step view model is looked up when the content renders, not when RenderStep runs.
            // The component type must accept a ViewModel parameter that fits that object.
            builder.AddAttribute(5, "Content", (RenderFragment)(contentBuilder =>
            {
                object stepViewModel = Steps[stepIndex].ViewModel;
                contentBuilder.OpenComponent(0, componentType);
                contentBuilder.AddAttribute(1, "ViewModel", stepViewModel);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        protected override async Task OnInitializedAsync()
        {
            // Passing StateHasChanged lets the view model request a rerender after its own async
            // work.
            _viewModel = new AccountWizardViewModel(NavigationManager, ViewModelFactory, ErrorHandler, _accountService,
                StateHasChanged, mode);
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Runs after initialization and again whenever route parameters change, such as moving
            // between step URLs on the same component instance; AccountId is null on the create
            // route.
            await _viewModel.OnAccountIdInitialized(AccountId);
        }

        private async Task OnStepChange(WizardStepChangeEventArgs args)
        {
            // If the change is already cancelled, the view model is not asked.
            if (args.IsCancelled) return;

            // A false result from StepChange cancels the event, so the wizard stays on its current
            // step instead of moving to TargetIndex.
            if (!await _viewModel.StepChange(args.TargetIndex))
            {
                args.IsCancelled = true;
            }
        }
    }
}
