/*
 * Builds the application's top navigation bar: a menu whose entries depend on the signed-in user,
 * plus a set of modal windows that some entries open instead of navigating. On initialization it
 * loads the current user, sends users of the "Customer" group to the customer portal, and
 * subscribes to location changes that hide the menu on account pages and show it elsewhere. Every
 * assignment to ShowNavigation rebuilds the items list, which is empty while navigation is hidden.
 * Menu clicks go to OnMenuItemClick, which either opens one of the modals captured by reference
 * during rendering or navigates to the item's Url.
 */
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using LorvoVel.BlazorWasm.Features.Budgeting;
using LorvoVel.BlazorWasm.Features.Components.ActualInventory;
using LorvoVel.BlazorWasm.Features.Components.Dialogs;
using LorvoVel.BlazorWasm.Features.Components.InterestRates;
using LorvoVel.BlazorWasm.Features.Components.ManualCheck;
using LorvoVel.BlazorWasm.Features.Components.ProjectedYield;
using LorvoVel.BlazorWasm.Features.Components.SalesCommitment;
using LorvoVel.BlazorWasm.Features.Components.TaxBillComponent;
using LorvoVel.BlazorWasm.Features.Holidays;
using LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.Investment;
using LorvoVel.BlazorWasm.Features.InvestmentReturnAnalysis.Land;
using LorvoVel.BlazorWasm.Features.PostTransaction;
using LorvoVel.BlazorWasm.Features.Users;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Settings;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Shared.dto;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.User;

namespace LorvoVel.BlazorWasm.Shared
{
    public class NavMenu : ComponentBase, IDisposable
    {
        [Inject] private UsersService UsersService { get; set; }
        [Inject] private NavigationManager NavigationManager { get; set; }
        [Inject] private IOptions<AuthOptions> AuthOptionsAccessor { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }
        /// <summary>
        /// These component references, up to HangfireDialog, are filled by reference-capture
        /// callbacks in BuildRenderTree. They exist only after the authorized branch has rendered.
        /// The click handler can only run from that same branch, so it reaches them once they are
        /// set.
        /// </summary>
        private ChooseAccountDialog ChooseAccountDialog { get; set; }
        private PostTransactionWindow PostTransactionModal { get; set; }
        private TaxBillModal TaxBillModal { get; set; }
        private InterestRatesModal InterestRatesModal { get; set; }
        private AddAdjustProjectedYieldModal AddAdjustProjectedYieldModal { get; set; }
        private AddSalesCommitmentsModal AddSalesCommitmentsModal { get; set; }
        private AdjustSalesCommitmentsModal AdjustSalesCommitmentsModal { get; set; }
        private AddActualInventoryModal AddActualInventoryModal { get; set; }
        private AdjustActualInventoryModal AdjustActualInventoryModal { get; set; }
        private ManualCheckModal ManualCheckModal { get; set; }
        private ConfirmationDialog HangfireDialog { get; set; }
        private Land Land { get; set; }
        private Investment Investment { get; set; }
        private HolidayWindow HolidayWindow { get; set; }
        private BudgetFactorsWindow BudgetFactorsWindow { get; set; }
        /// <summary>
        /// Backing field for ShowNavigation. It starts true, which matters to
        /// NavigationManagerOnLocationChanged until OnInitializedAsync assigns the real value.
        /// </summary>
        private bool _showNavigation = true;
        /// <summary>
        /// True when the current user's group name is exactly "Customer". Such users are kept on
        /// the customer portal and never have the menu re-enabled by location changes.
        /// </summary>
        private bool IsUserCustomerPortal { get; set; }
        /// <summary>
        /// Menu data bound to the TelerikMenu. It stays null until the first assignment to
        /// ShowNavigation, because only InitMenuItems sets it.
        /// </summary>
        private List<MenuItem> items;
        /// <summary>
        /// Relative URL, so NavigateTo resolves it against the application's base URI.
        /// </summary>
        private const string CustomerPortalUrl = "customer-portal";

        /// <summary>
        /// Setting this property, whether from a parent, from OnInitializedAsync or from the
        /// location handler, rebuilds the whole menu and requests a re-render. A value passed in by
        /// a parent is overwritten when OnInitializedAsync finishes.
        /// </summary>
        [Parameter]
        public bool ShowNavigation
        {
            get => _showNavigation;
            set
            {
                _showNavigation = value;
                InitMenuItems();
                StateHasChanged();
            }
        }

        public AuthOptions AuthOptions => AuthOptionsAccessor.Value;
        /// <summary>
        /// Null if UsersService.GetCurrentUser returns null. The null-conditional checks in this
        /// class then make the user neither a customer nor an IT Admin.
        /// </summary>
        public UserOutDto CurrentUser { get; set; }

        /// <summary>
        /// The steps run in order: load the user, derive the customer flag, subscribe to location
        /// changes, redirect customers, and finally assign ShowNavigation. The last step is what
        /// builds the first menu.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            CurrentUser = await UsersService.GetCurrentUser();
            // Both a null user and a user without a group count as non-customers, so they get the
            // full menu.
            IsUserCustomerPortal = CurrentUser?.UserGroup != null && CurrentUser.UserGroup.Name == "Customer";
            // Subscribes before the customer redirect below, so that navigation is also seen by
            // NavigationManagerOnLocationChanged. Dispose removes the handler again.
            NavigationManager.LocationChanged += NavigationManagerOnLocationChanged;
            if (IsUserCustomerPortal)
            {
                NavigationManager.NavigateTo(CustomerPortalUrl);
            }

            // For customers this yields an empty items list; for all others the full menu.
            ShowNavigation = !IsUserCustomerPortal;
        }

        /// <summary>
        /// Rebuilds the menu from scratch on every call. Items with a Url navigate there. Items
        /// with null Url and a command name (sixth argument) are handled by the switch in
        /// OnMenuItemClick. The parameterless-looking entries with true as fifth argument carry
        /// neither.
        /// </summary>
        private void InitMenuItems()
        {
            var adminItems = new List<MenuItem>
            {
                new ("Users", "users"),
                new ("Permissions", "permissions"),
                new ("Holidays", null, null, null,false, "open-holidays-modal"),
                new ("1099 Pro Export", "export-1099"),
                new (null, null, null, null, true),
                new ("Audit Log", "audit-log"),
                new ("OFAC Audit Log", "ofac-audit-log"),
                new ("System Tables", "system-tables"),
                new("System Information", "system-information")
            };

            // The Hangfire entry is appended to the Admin submenu only for the "IT Admin" group.
            // OnMenuItemClick checks the group again before opening it.
            if(CurrentUser?.UserGroup?.Name == "IT Admin")
                adminItems.Add(new("Hangfire", null, null, null, false, "Hangfire"));

            // When ShowNavigation is false, the menu gets an empty list rather than null.
            items = ShowNavigation
            ? new List<MenuItem>
            {
                new ("Accounting", null,  null, new List<MenuItem>
                {
                    new ("Transactions", "transactions"),
                    new ("Chart of Accounts", "glaccounts"),
                    new ("Check Register", "check-register"),
                    new("Interest Rates", null, null, null,false, "interest-rates"),
                    new ("Department Balancing", "DepartmentBalancing"),
                    new ("Division Balancing", "DivisionBalancing"),
                    new (null, null, null, null, true),
                    new ("Post Transaction", null, null, null, false, "add-post-transaction"),
                    new ("Manual Check", null, null, null, false, "add-manual-check"),
                    new ("Budget Maintenance", "budgeting"),
                    new ("Create Budget", null, null, null, false, "create-budget")
                }),
                new ("Operations", null, null, new List<MenuItem>
                {
                    new ("Accounts", "accounts"),
                    new ("Farms", "farms"),
                    new ("Parties", "parties"),
                    new ("Securities", "securities"),
                    new ("Taxable Acreage", "taxable-acreage"),
                    new ("Ticklers", "ticklers"),
                    new (null, null, null, null, true),
                    new ("New Account", "account/create"),
                    new ("New Tax Bill", null, null, null, false, "add-tax-bill"),
                    new ("Update Land Value", null, null, null, false, "update-land-value"),
                    new ("Update Investment Values", null, null, null, false, "update-investment-values")
                }),
                new ("Grain Management", null, null, new List<MenuItem>
                {
                    new ("Grain Sales Quick View", "grain-sales"),
                    new (null, null, null, null, true),
                    new ("Add/Adjust Projected Yield", null, null, null,  false, "add-adjust-projected-yield"),
                    new ("Add Actual Inventory", null, null, null,  false, "add-actual-inventory"),
                    new ("Adjust Actual Inventory", null, null, null,  false, "adjust-actual-invenotry"),
                    new ("Add Sales Commits", null, null, null,  false, "add-sales-commitments"),
                    new ("Adjust Sales Commits", null, null, null,  false, "adjust-sales-commitments")
                }),
                new ("Reports", "reports"),
                new("Admin", null, null, adminItems),
                new ("Post Transaction", null, null, null, false,  "add-post-transaction", true)
            }
            : new List<MenuItem>();
        }

        /// <summary>
        /// Each literal sequence number must stay fixed for its frame so the renderer can diff
        /// renders correctly. When adding frames, give them new numbers rather than renumbering
        /// existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "nav");
            builder.AddAttribute(1, "class", "main-navigation navbar");
            builder.AddAttribute(2, "b-prqz9j8ubc");
            builder.AddMarkupContent(3, "<a class=\"navbar-brand\" href=\"#\" b-prqz9j8ubc><img alt=\"Logo\" src=\"./../css/images/PELSATRA_logo_white.svg\" height=\"32\" class=\"d-inline-block align-top\" b-prqz9j8ubc></a>\n    ");
            // Everything inside Authorized, including the menu and all modal references, is
            // rendered only for users who satisfy the named policy. UserIdentity below is rendered
            // regardless.
            builder.OpenComponent<AuthorizeView>(4);
            builder.AddAttribute(5, "Policy", "CydeNexUser");
            builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(context => authorizedBuilder =>
            {
                authorizedBuilder.OpenComponent<Telerik.Blazor.Components.TelerikMenu<MenuItem>>(7);
                authorizedBuilder.AddAttribute(8, "Class", "main-menu navbar-nav mr-auto");
                authorizedBuilder.AddAttribute(9, "Data", items);
                // Every non-secondary item reaches OnMenuItemClick through this menu-level
                // callback, including those whose link click is prevented in the template.
                authorizedBuilder.AddAttribute(10, "OnClick", EventCallback.Factory.Create<MenuItem>(this, item => OnMenuItemClick(item)));
                authorizedBuilder.AddAttribute(11, "ItemTemplate", (RenderFragment<MenuItem>)(item => itemBuilder =>
                {
                    // Secondary items bypass NavLink and call OnMenuItemClick from the button's
                    // own click handler.
                    if (item.Secondary)
                    {
                        itemBuilder.OpenComponent<Telerik.Blazor.Components.TelerikButton>(12);
                        itemBuilder.AddAttribute(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuItemClick(item)));
                        itemBuilder.AddAttribute(14, "Rounded", "full");
                        itemBuilder.AddAttribute(15, "Class", "main-menu-secondary-link");
                        itemBuilder.AddAttribute(16, "ChildContent", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.AddContent(17, item.Text);
                        }));
                        itemBuilder.CloseComponent();
                    }
                    else
                    {
                        // NavLink supplies active-link styling from href. The browser's default
                        // link navigation is suppressed on the next lines, so the actual
                        // navigation happens in OnMenuItemClick. For command items, href is null.
                        itemBuilder.OpenComponent<NavLink>(18);
                        itemBuilder.AddAttribute(19, "href", item.Url);
                        itemBuilder.AddEventPreventDefaultAttribute(20, "onclick", true);
                        itemBuilder.AddAttribute(21, "class", "main-menu-link");
                        itemBuilder.AddAttribute(22, "style", "text-decoration: none; color: #333333");
                        itemBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(contentBuilder =>
                        {
                            contentBuilder.AddContent(24, item.Text);
                        }));
                        itemBuilder.CloseComponent();
                    }
                }));
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(25, "\n            ");
                // Each modal below is rendered once and kept hidden. Its reference capture stores
                // the instance in the matching property so OnMenuItemClick can open it later.
                authorizedBuilder.OpenComponent<ChooseAccountDialog>(26);
                authorizedBuilder.AddComponentReferenceCapture(27, component =>
                {
                    ChooseAccountDialog = (ChooseAccountDialog)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(28, "\n            ");
                // The window's content is a PostTransactionAdd component supplied through the
                // WindowContent fragment.
                authorizedBuilder.OpenComponent<PostTransactionWindow>(29);
                authorizedBuilder.AddAttribute(30, "WindowContent", (RenderFragment)(windowBuilder =>
                {
                    windowBuilder.OpenComponent<PostTransactionAdd>(31);
                    windowBuilder.CloseComponent();
                }));
                authorizedBuilder.AddComponentReferenceCapture(32, component =>
                {
                    PostTransactionModal = (PostTransactionWindow)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(33, "\n            ");
                authorizedBuilder.OpenComponent<TaxBillModal>(34);
                authorizedBuilder.AddComponentReferenceCapture(35, component =>
                {
                    TaxBillModal = (TaxBillModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(36, "\n            ");
                authorizedBuilder.OpenComponent<InterestRatesModal>(37);
                authorizedBuilder.AddComponentReferenceCapture(38, component =>
                {
                    InterestRatesModal = (InterestRatesModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(39, "\n            ");
                authorizedBuilder.OpenComponent<AddAdjustProjectedYieldModal>(40);
                authorizedBuilder.AddComponentReferenceCapture(41, component =>
                {
                    AddAdjustProjectedYieldModal = (AddAdjustProjectedYieldModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(42, "\n            ");
                authorizedBuilder.OpenComponent<AddSalesCommitmentsModal>(43);
                authorizedBuilder.AddComponentReferenceCapture(44, component =>
                {
                    AddSalesCommitmentsModal = (AddSalesCommitmentsModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(45, "\n            ");
                authorizedBuilder.OpenComponent<AdjustSalesCommitmentsModal>(46);
                authorizedBuilder.AddComponentReferenceCapture(47, component =>
                {
                    AdjustSalesCommitmentsModal = (AdjustSalesCommitmentsModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(48, "\n            ");
                authorizedBuilder.OpenComponent<AddActualInventoryModal>(49);
                authorizedBuilder.AddComponentReferenceCapture(50, component =>
                {
                    AddActualInventoryModal = (AddActualInventoryModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(51, "\n            ");
                authorizedBuilder.OpenComponent<AdjustActualInventoryModal>(52);
                authorizedBuilder.AddComponentReferenceCapture(53, component =>
                {
                    AdjustActualInventoryModal = (AdjustActualInventoryModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(54, "\n            ");
                authorizedBuilder.OpenComponent<ManualCheckModal>(55);
                authorizedBuilder.AddComponentReferenceCapture(56, component =>
                {
                    ManualCheckModal = (ManualCheckModal)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(57, "\n            ");
                authorizedBuilder.OpenComponent<HolidayWindow>(58);
                authorizedBuilder.AddComponentReferenceCapture(59, component =>
                {
                    HolidayWindow = (HolidayWindow)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(60, "\n            ");
                authorizedBuilder.OpenComponent<BudgetFactorsWindow>(61);
                authorizedBuilder.AddComponentReferenceCapture(62, component =>
                {
                    BudgetFactorsWindow = (BudgetFactorsWindow)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(63, "\n            ");
                // NotificationBadge is rendered without a reference capture, because no menu
                // command addresses it.
                authorizedBuilder.OpenComponent<NotificationBadge>(64);
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(65, "\n            ");
                authorizedBuilder.OpenComponent<Land>(66);
                authorizedBuilder.AddComponentReferenceCapture(67, component =>
                {
                    Land = (Land)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(68, "\n            ");
                authorizedBuilder.OpenComponent<Investment>(69);
                authorizedBuilder.AddComponentReferenceCapture(70, component =>
                {
                    Investment = (Investment)component;
                });
                authorizedBuilder.CloseComponent();
                authorizedBuilder.AddMarkupContent(71, "\n            ");
                // This dialog is used only by the Hangfire command, to show the refusal message to
                // users outside the IT Admin group.
                authorizedBuilder.OpenComponent<ConfirmationDialog>(72);
                authorizedBuilder.AddComponentReferenceCapture(73, component =>
                {
                    HangfireDialog = (ConfirmationDialog)component;
                });
                authorizedBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(74, "\n    ");
            builder.OpenComponent<UserIdentity>(75);
            builder.CloseComponent();
            builder.CloseElement();
        }

        /// <summary>
        /// After the switch, any item with a non-null Url is navigated to. Command cases that break
        /// fall through to that check, but their items have null Url. Example: "Users" has no
        /// command, matches no case and navigates to "users". "Interest Rates" opens its modal and
        /// then skips navigation.
        /// </summary>
        private async Task OnMenuItemClick(MenuItem menuItem)
        {
                    switch (menuItem.CommandName)
            {
                case "add-farm":
                    ChooseAccountDialog.Show("Select an account to add farms", accountId =>
                    {
                        NavigationManager.NavigateTo($"/account/{accountId}/edit/farms");
                    });
                    break;
                // Returns early, so the Url check is skipped. StateHasChanged re-renders this
                // component after the window is shown.
                case "add-post-transaction":
                    PostTransactionModal.Show(null, ModalMode.Add);
                    StateHasChanged();
                    return;
                case "add-tax-bill":
                    TaxBillModal.Show();
                    break;
                case "add-adjust-projected-yield":
                    AddAdjustProjectedYieldModal.Show(ModalMode.Add, null);
                    break;
                case "add-sales-commitments":
                    AddSalesCommitmentsModal.Show();
                    break;
                case "adjust-sales-commitments":
                    AdjustSalesCommitmentsModal.Show(null, null, null, null);
                    break;
                case "add-actual-inventory":
                    AddActualInventoryModal.Show();
                    break;
                // The case label must match the menu item's command string exactly as written in
                // InitMenuItems, or the click does nothing.
                case "adjust-actual-invenotry":
                    AdjustActualInventoryModal.Show(ModalMode.Add, null, true);
                    break;
                case "interest-rates":
                    await InterestRatesModal.Show();
                    break;
                case "open-holidays-modal":
                    await HolidayWindow.OpenAsync();
                    break;
                case "add-manual-check":
                    ManualCheckModal.Show();
                    break;
                case "create-budget":
                    await BudgetFactorsWindow.OpenAsync();
                    break;
                case "update-land-value":
                    await Land.OpenAsync();
                    break;
                case "update-investment-values":
                    await Investment.OpenAsync();
                    break;
                case "Hangfire":
                    // Session-storage key of the browser-side OIDC user record, built from the
                    // configured authority and client ID. Example: Authority "A" and ClientId "C"
                    // give "oidc.user:A:C".
                    var storageKey = $"oidc.user:{AuthOptions.Authority}:{AuthOptions.ClientId}";

                    // Users outside the group get a confirmation dialog whose OK action does
                    // nothing, and the method returns without navigating.
                    if (CurrentUser?.UserGroup.Name != "IT Admin")
                    {
                        HangfireDialog.Show("Hangfire", "Only ITAdmin can open Hangfire."
                            , async () => { await Task.CompletedTask; }, "Ok", "Cancel");
                        return;
                    }

                    // Reads the stored JSON through JS interop. The entry must exist:
                    // sessionStorage.getItem returns null for a missing key, and
                    // JsonSerializer.Deserialize throws on a null string.
                    var accessTokenResult = await JSRuntime.InvokeAsync<string>("sessionStorage.getItem", storageKey);
                    var session = JsonSerializer.Deserialize<SessionStorageDto>(accessTokenResult);
                    // The second argument forces a full page load, so the request goes to the
                    // server's /hangfire endpoint rather than the client-side router. If the
                    // record deserializes to null, the query parameter is sent empty.
                    NavigationManager.NavigateTo($"/hangfire?access_token={session?.AccessToken}", true);
                    break;
            }
            if (menuItem.Url != null)
            {
                NavigationManager.NavigateTo(menuItem.Url);
            }
        }

        /// <summary>
        /// Toggles the menu by URL. A location containing "/account/" hides it, and any other
        /// location shows it again unless the user is a customer. Example: "New Account" navigates
        /// to "account/create", whose absolute URL contains "/account/", so the menu hides. Going
        /// back to "reports" restores it. Each change goes through the ShowNavigation setter and
        /// rebuilds the items.
        /// </summary>
        private void NavigationManagerOnLocationChanged(object sender, LocationChangedEventArgs eventArgs)
        {
            // Checking the current value first avoids rebuilding and re-rendering when the menu is
            // already hidden.
            if (eventArgs.Location.Contains("/account/") && ShowNavigation)
            {
                ShowNavigation = false;
            }

            // The customer check keeps the menu hidden for customers on every page, not only
            // account pages.
            if (!eventArgs.Location.Contains("/account/") && !ShowNavigation && !IsUserCustomerPortal)
            {
                ShowNavigation = true;
            }
        }

        /// <summary>
        /// Unsubscribing is required because NavigationManager outlives this component. Without it,
        /// the handler would keep running and setting state on a disposed component.
        /// </summary>
        public void Dispose()
        {
            NavigationManager.LocationChanged -= NavigationManagerOnLocationChanged;
        }
    }
}
