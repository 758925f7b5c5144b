/*
 * Lets a permitted user browse lookup lists by category. On initialisation it checks the current
 * user's permissions, then fetches every lookup collection from the lookup service into
 * LoadedLookups. From that it builds Data, a menu of category headings whose labels each open one
 * lookup. OpenLookup copies the chosen collection into Lookup, sets its display name and shows the
 * panel. The panel's visibility is held in IsBasicLookupVisible.
 */
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Domain;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.UserGroup;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor.Components;

namespace LorvoVel.BlazorWasm.Features.SystemTables
{
	public partial class SystemTables
	{
		[Inject] public IErrorHandlerAccessor ErrorHandler { get; set; }
		[Inject] public UsersService UsersService { get; set; }
		[Inject] public LookupService _lookupService { get; set; }
		public LoadLookupsModel LoadedLookups { get; set; }
		/// <summary>
		/// Outer key is the category heading; inner key is the label shown to the user, mapped to
		/// an action that calls OpenLookup with a type key. It stays empty until a load succeeds
		/// and is replaced as a whole after each one.
		/// </summary>
		public Dictionary<string, IDictionary<string, Action>> Data { get; protected set; } = new Dictionary<string, IDictionary<string, Action>>();
		public IEnumerable<LookupWithEnableDto> Lookup { get; set; }
		public string LookupType { get; set; }
		public string LookupName { get; set; }

		/// <summary>
		/// Called with changed false, it hides the open lookup panel before reloading. If the fetch
		/// throws, the message is shown and the method returns, leaving the previous LoadedLookups
		/// and Data in place.
		/// </summary>
		public async void LoadLookups(bool changed = true)
		{
			if (!changed)
			{
				OnVisibilityChange(false);
			}
			// The service's held LoadedLookups is cleared before the fetch is requested again.
			_lookupService.LoadedLookups = null;
			try
			{
				LoadedLookups = await _lookupService.GetLookupsAsync();
			}
			catch (Exception ex)
			{
				ErrorHandler.ErrorHandler.ShowErrorMessage(ex.Message);
				return;
			}
			Data = new Dictionary<string, IDictionary<string, Action>>()
			{
				{ "Account And Farm", new Dictionary<string, Action>()
					{
						{ "Open Reason", () => OpenLookup("OpenReason") },
						{ "Close Reason", () => OpenLookup("CloseReason") },
						{ "Account Type", () => OpenLookup("AccountType") },
						{ "Capacity Codes", () => OpenLookup("ManagementCapacity") },
						{ "Farm Class", () => OpenLookup("FarmClass") },
						{ "Farm Feature", () => OpenLookup("FarmFeature") },
						{ "Interested Party Types", () => OpenLookup("InterestedPartyType") },
						{ "Operator Arrangement Code", () => OpenLookup("ArrangementCode") },
						{ "Owner Type", () => OpenLookup("OwnerType") },
						{ "Power", () => OpenLookup("InvestmentPower") },
						{ "Projects", () => OpenLookup("Project") },
						{ "Security Type", () => OpenLookup("SecurityType") },
						{ "Vendor Type", () => OpenLookup("VendorType") },
						{ "Description Code", () => OpenLookup("PostingCode") },
					}
				},
				{ "Operations", new Dictionary<string, Action>()
					{
						{ "Bank Balance Accounts", () => OpenLookup("BankAccount") },
						{ "Department", () => OpenLookup("Department") }
					}
				},
			};
			// LoadLookups is async void and is not awaited by OnInitializedAsync, so the first
			// render can happen before this point. This explicit call renders the finished menu.
			StateHasChanged();
		}

		public async Task<bool> IsUserHavePermission()
		{
			var user = await UsersService.GetCurrentUser();

			// A null user or a null permission list gives false; the result is true only when some
			// permission has Id 2704.
			return user?.UserGroup.PermissionDtos?.FirstOrDefault(x => x.Id == 2704) != null;     
		}

		/// <summary>
		/// LookupType is set before the switch, so even an unmatched key is recorded. An unmatched
		/// key hits the default case, which returns without touching Lookup or the panel.
		/// </summary>
		public void OpenLookup(string lookUpType)
		{
			LookupType = lookUpType;

			switch (lookUpType)
			{
				case "AccountType":
					// Each case needs LoadedLookups to be set already. Data's actions satisfy
					// this, since Data is only built after a successful load. ToList gives Lookup
					// its own list copied from the loaded collection.
					Lookup = LoadedLookups.AccountTypes.ToList();
					LookupName = "Account Type";
					break;
				case "SecurityType":
					Lookup = LoadedLookups.SecurityTypes.ToList();
					LookupName = "Security Type";
					break;
				case "OpenReason":
					Lookup = LoadedLookups.OpenReasons.ToList();
					LookupName = "Open Reason";
					break;
				case "CloseReason":
					Lookup = LoadedLookups.CloseReasons.ToList();
					LookupName = "Close Reason";
					break;
				case "ArrangementCode":
					Lookup = LoadedLookups.ArrangementCodes.ToList();
					LookupName = "Operator Arrangement Code";
					break;
				case "FarmFeature":
					Lookup = LoadedLookups.FarmFeatures.ToList();
					LookupName = "Farm Feature";
					break;
				case "OwnerType":
					Lookup = LoadedLookups.OwnerTypes.ToList();
					LookupName = "Owner Type";
					break;
				case "InvestmentPower":
					Lookup = LoadedLookups.InvestmentPowers.ToList();
					LookupName = "Power";
					break;
				case "Project":
					Lookup = LoadedLookups.Projects.ToList();
					LookupName = "Projects";
					break;
				case "ManagementCapacity":
					Lookup = LoadedLookups.ManagementCapacities.ToList();
					LookupName = "Capacity Codes";
					break;
				case "VendorType":
					Lookup = LoadedLookups.VendorTypes.ToList();
					LookupName = "Vendor Type";
					break;
				case "FarmClass":
					Lookup = LoadedLookups.FarmClasses.ToList();
					LookupName = "Farm Class";
					break;
				case "InterestedPartyType":
					Lookup = LoadedLookups.InterestedPartyTypes.ToList();
					LookupName = "Interested Party Types";
					break;
				case "BankAccount":
					Lookup = LoadedLookups.BankAccounts.ToList();
					LookupName = "Bank Balance Accounts";
					break;
				case "PostingCode":
					Lookup = LoadedLookups.PostingCodes.ToList();
					LookupName = "Description Code";
					break;
				case "Department":
					break;
				default:
					return;
			}

			if (!string.IsNullOrEmpty(lookUpType))
				OnVisibilityChange(true);
		}

		public bool IsBasicLookupVisible { get; set; }

		/// <summary>
		/// Without the permission nothing is loaded, Data stays empty and only an error message is
		/// shown.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			if (await IsUserHavePermission())
			{
				LoadLookups();
			}
			else
			{
				ErrorHandler.ErrorHandler.ShowErrorMessage("Action is not permitted");
			}
		}

		/// <summary>
		/// Re-renders straight away; LoadLookups passes false to close the panel before a reload,
		/// and OpenLookup passes true.
		/// </summary>
		public void OnVisibilityChange(bool visible)
		{
			IsBasicLookupVisible = visible;
			StateHasChanged();
		}
	}
}
