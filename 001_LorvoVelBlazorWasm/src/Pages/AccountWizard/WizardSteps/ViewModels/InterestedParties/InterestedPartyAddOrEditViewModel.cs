/*
 * Holds the shared state of the add and edit forms for one interested party of a given account;
 * derived classes supply the title, the form type and the save. The constructor, LoadAsync,
 * UpdateFrom and Reset all reapply the account defaults (AccountId and the summary text), so a
 * later UpdateFrom is what puts a row's own values in place. LoadAsync fills the owner choices,
 * and UpdateTo copies the edited fields back into a DTO for saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.AccountDtos;
using LorvoVel.Shared.Dtos.InterestedPartyDtos;
using LorvoVel.Shared.Queries;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.InterestedParties;

public abstract class InterestedPartyAddOrEditViewModel
{
    private readonly NamedPartyService _namedPartyService;
    private readonly OwnerService _ownerService;

    /// <summary>
    /// Holds the ids of the owners chosen for this party, taken from the DTO's Owners in
    /// UpdateFrom; UpdateTo does not write them.
    /// </summary>
    public List<int> SelectedOwners { get; set; } = new();

    protected InterestedPartyService InterestedPartyService { get; init; }

    public abstract string Title { get; }

    public int Id { get; set; }

    public abstract FormType FormType { get; }

    public bool IsEdit => FormType == FormType.Edit;

    public AccountOutDto Account { get; set; }

    public int AccountId { get; set; }

    public int NamedPartyId { get; set; }

    public LookupWithEnableDto? Type { get; set; }

    public int TypeId { get; set; }

    public IEnumerable<LookupWithEnableDto> Types { get; set; }

    public ICollection<AccountOwner>? AccountOwners { get; set; }

    public string? Notes { get; set; }

    public Action Close { get; set; } = default!;

    public string? AccountSummary { get; set; }

    protected InterestedPartyAddOrEditViewModel(InterestedPartyService interestedPartyService, NamedPartyService namedPartyService, OwnerService ownerService, AccountOutDto account)
    {
        _namedPartyService = namedPartyService;
        _ownerService = ownerService;
        Account = account;

        InterestedPartyService = interestedPartyService;
        Types = new List<LookupWithEnableDto>();
        Types = new List<LookupWithEnableDto>();
        SetDefaultValues();
    }

    public virtual void Reset()
    {
        // Copies from a freshly built DTO to clear the fields, then restores the account defaults
        // that the copied AccountId replaced.
        UpdateFrom(new());
        SetDefaultValues();
    }

    public void UpdateFrom(InterestedPartyOutDto interestedParty)
    {
        SetDefaultValues();
        Id = interestedParty.Id;
        AccountId = interestedParty.AccountId;
        NamedPartyId = interestedParty.NamedPartyId;
        TypeId = interestedParty.TypeId;
        Notes = interestedParty.Notes;
        SelectedOwners = interestedParty.Owners.Select(o => o.Id).ToList();
    }

    public async Task LoadAsync()
    {
        SetDefaultValues();

        await GetOwnersAsync();
    }

    public abstract Task<bool> SaveAsync();

    protected virtual void UpdateTo<P, A>(InterestedPartyDtoBase<P, A> interestedParty) where P : PartyDtoBase where A : AccountBaseDto
    {
        interestedParty.Id = Id;
        interestedParty.AccountId = AccountId;
        interestedParty.NamedPartyId = NamedPartyId;
        interestedParty.TypeId = TypeId;
        interestedParty.Notes = Notes;
    }

    private async Task GetOwnersAsync()
    {
        // Owners are looked up by AccountId, which SetDefaultValues has just set from Account in
        // LoadAsync.
        var filter = new List<QueryFilter>
        {
            new("AccountId", "eq", AccountId)
        };

        var searchRequest = new SearchRequest(0, 0, null, filter);
        var listResult = await _ownerService.SearchAsync(searchRequest);
        // Each owner becomes an id plus a display label (organization and name with a comma, in
        // parentheses), built from its owner party.
        AccountOwners = listResult.Items.Select(i =>
                new AccountOwner(i.Id,
                    new PartyName(i.OwnerParty.FirstName, i.OwnerParty.LastName, i.OwnerParty.OrgName)
                        .OrganizationAndNameWithCommaInParentheses
                )
            ).ToList();
    }

    private void SetDefaultValues()
    {
        AccountId = Account.Id;
        // For example, internal id A-12 and short name Smith give "A-12 Smith".
        AccountSummary = $"{Account.InternalId} {Account.ShortName}";
    }
}
