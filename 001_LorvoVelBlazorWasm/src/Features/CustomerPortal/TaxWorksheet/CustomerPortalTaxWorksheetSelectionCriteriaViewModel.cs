/*
 * Drives the selection screen for the customer-portal tax worksheet. InitializeAsync resets state
 * and loads the user's accounts, and it picks the account automatically when there is only one.
 * Any change to AccountId raises PropertyChanged, and the handler then notifies the edit context
 * and starts OnAccountUpdate. That method loads owners, the account record and a default tax year,
 * then redraws through the stored callback. GenerateReport relies on that account record and tax
 * year to build the end date before calling the report service.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FluentValidation;
using LorvoVel.BlazorWasm.Annotations;
using LorvoVel.BlazorWasm.Features.CustomerPortal.ViewModels;
using LorvoVel.BlazorWasm.Features.Reports.ViewModels;
using LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Services.Report;
using LorvoVel.Shared.Utilities;
using Microsoft.AspNetCore.Components.Forms;
using Telerik.DataSource.Extensions;

namespace LorvoVel.BlazorWasm.Features.CustomerPortal.TaxWorksheet;

public class CustomerPortalTaxWorksheetSelectionCriteriaViewModel : ReportSelectionCriteriaViewModelBase, INotifyPropertyChanged
{
	private readonly IReportService _reportService;
	private readonly CustomerPortalViewModel _parent;
	private readonly OwnerService _ownerService;
	private readonly AccountService _accountService;
	private int _accountId;

	public CustomerPortalTaxWorksheetSelectionCriteriaViewModel(CustomerPortalViewModel parent, IErrorHandlerAccessor errorHandlerAccessor, AccountService accountService, IReportService reportService,
		UsersService usersService, OrgService orgService, BlazorDownloadFile.IBlazorDownloadFileService blazorDownloadFileService,
		ProcessingDateService processingDateService, OwnerService ownerService, ILoaderAccessor loaderAccessor)
		: base(processingDateService, usersService, orgService, blazorDownloadFileService, errorHandlerAccessor, loaderAccessor)
	{
		_parent = parent;
		_accountService = accountService;
		_reportService = reportService;
		_ownerService = ownerService;
		// Subscribing to its own event means every AccountId change runs the account-loading flow,
		// including changes made by Reset and LoadAccounts.
		PropertyChanged += PropertyChangedHandler;
	}

	public bool IsLoading { get; set; }

	public ObservableCollection<AccountOutDto> Accounts { get; } = new();

	public ObservableCollection<AccountOwner> Owners { get; set; } = new();

	public AccountOutDto? AccountOutDto { get; private set; }

	public int AccountId
	{
		get => _accountId;
		set
		{
			// Returning early on an equal value means setting the same account again neither
			// reloads owners nor recurses when Reset sets 0 while it is already 0.
			if (value == _accountId) return;

			_accountId = value;
			OnPropertyChanged();
		}
	}

	public int OwnerId { get; set; }

	public int? TaxYear { get; set; }

	/// <summary>
	/// True only when both an account and an owner have nonzero ids.
	/// </summary>
	public bool AccountOwnerSelected => AccountId != 0 && OwnerId != 0;

	public override ReportSelectionCriteriaType Type => ReportSelectionCriteriaType.CustomerPortalTaxWorksheets;

	public override string Name => "Tax Worksheet";
	private Action StateHasChanged { get; set; }

	public async Task InitializeAsync(Action stateHasChanged)
	{
		Reset();
		// Stored before LoadAccounts because the single-account path invokes it.
		StateHasChanged = stateHasChanged;
		IsLoading = true;
		await LoadAccounts();
		IsLoading = false;
	}

	private async Task LoadAccounts()
	{
		Accounts.Clear();
		Accounts.AddRange(await _accountService.GetUserAssociatedAccounts());
		if (Accounts.Count == 1)
		{
			// With exactly one account, this setter triggers OnAccountUpdate, so its owners load
			// without a user choice.
			AccountId = Accounts.First().Id;
			StateHasChanged.Invoke();
		}
	}

	private void Reset()
	{
		AccountId = 0;
		Owners.Clear();
		// A fresh EditContext bound to this instance discards earlier field and validation state.
		EditContext = new EditContext(this);
	}

	public event PropertyChangedEventHandler? PropertyChanged;

	public void Cancel()
	{
		_parent.Cancel();
	}

	[NotifyPropertyChangedInvocator]
	protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
	{
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	private void PropertyChangedHandler(object? sender, PropertyChangedEventArgs args)
	{
		if (args.PropertyName == "AccountId")
		{
			EditContext?.NotifyFieldChanged(new FieldIdentifier(this, "AccountId"));

			// The returned task is not awaited, so this handler returns before owners and account
			// data arrive.
			OnAccountUpdate();
		}
	}

	protected override async Task<(bool, string, byte[]?)> GenerateReport(string format)
	{
		DateTime? endDatetime = null;
		if (AccountOutDto?.TaxYearEndMonth is null)
		{
			throw new ValidationException("Account Tax Year End Month is not set");
		}
		else
		{
			// The end date is the last day of the end month in the year before TaxYear; for
			// example, TaxYear 2025 with month 2 gives 2024-02-29, and TaxYear 2024 with month 6
			// gives 2023-06-30.
			endDatetime = new DateTime(TaxYear!.Value - 1, AccountOutDto.TaxYearEndMonth.Value,
				DateTime.DaysInMonth(TaxYear!.Value - 1, AccountOutDto.TaxYearEndMonth.Value));
		}
		
		return await _reportService.GetTaxWorksheetReport(new TaxWorksheetReport
		{
			AccountId = AccountId, OwnerId = OwnerId, EndDate = endDatetime, Options = new ReportsOptions(format)
		});
	}

	private async Task OnAccountUpdate()
	{
		if (AccountId == 0)
		{
			Reset();
			return;
		}

		var accountId = AccountId;
		OwnerId = 0;
		var owners = await _ownerService.GetUserRelatedOwners(accountId);
		if (accountId != AccountId) return;
		if (owners != null)
		{
			var accountOwners = owners.Select(i => new AccountOwner(i.Id,
				new PartyName(i.OwnerParty.FirstName, i.OwnerParty.LastName, i.OwnerParty.OrgName)
					.OrganizationAndNameWithCommaInParentheses)).ToList();
			Owners.Clear();
			Owners.AddRange(accountOwners);

			// Only a lone owner is preselected; with several, OwnerId stays unselected.
			if (Owners.Count == 1) OwnerId = Owners.First().Id;
		}

		var accountOutDto = await _accountService.GetAsync(accountId)!;
		if (accountId != AccountId) return;
		AccountOutDto = accountOutDto;
		if (AccountOutDto != null)
		{
			// Defaults to the opening year when it is after 2021, otherwise 2021; an account
			// opened in 2023 gives 2023, while one opened in 2019 or with no open date gives 2021.
			TaxYear = AccountOutDto.OpenDate?.Year > 2021 ? AccountOutDto.OpenDate.Value.Year : 2021;
		}

		// The redraw is needed because this work finishes after the UI event that changed
		// AccountId has already rendered.
		StateHasChanged.Invoke();
	}
}
