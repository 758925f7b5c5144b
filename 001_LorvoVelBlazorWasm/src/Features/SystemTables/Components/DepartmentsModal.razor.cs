/*
 * Code-behind for a Blazor modal that lets the user pick an existing department to edit or start a
 * new one, then saves it through DepartmentService after a confirmation dialog. On startup it
 * loads every department into a dictionary keyed by id and a lookup list, loads countries and
 * states, then builds the form state through ReloadDetails. Changing the selected id reloads
 * SelectedDepartment from that cached dictionary, rebuilds the EditContext and switches ActionName
 * between Add and Edit. Country id 1 sets a flag used for a state-specific address selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.BlazorWasm.Shared.Components.Dialogs;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Department;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;

namespace LorvoVel.BlazorWasm.Features.SystemTables.Components;

public partial class DepartmentsModal
{
    private const string ActionNameAdd = "Add";
    private const string ActionNameEdit = "Edit";
    private EditContext? _editContext;

    [Inject] public DepartmentService DepartmentService { get; set; } = null!;
    [Inject] public LookupService LookupService { get; set; } = null!;
    [Inject] protected IErrorHandlerAccessor ErrorHandlerAccessor { get; set; } = null!;
    [Parameter] public Action? Close { get; set; }

    public ConfirmationDialog? ConfirmationDialog { get; set; }

    public DepartmentUpdateDto SelectedDepartment { get; set; } = new();
    public string ActionName { get; set; } = ActionNameAdd;

    public Dictionary<int, DepartmentOutDto>? Departments;
    public List<LookupWithEnableDto>? DepartmentsLookup { get; set; }
    public List<LookupDto> Countries { get; set; } = new();
    public List<LookupDto> States { get; set; } = new();

    private bool _statesSpecificAddress = true;

    /// <summary>
    /// Maps the DTO's 0 to null for binding, and null back to 0; id 0 means add mode everywhere
    /// below.
    /// </summary>
    public int? Id
    {
        get => SelectedDepartment.Id is 0 ? null : SelectedDepartment.Id;
        set => SelectedDepartment.Id = value ?? 0;
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await LoadDataAsync();
    }

    private async Task LoadDataAsync()
    {
        var departments = await DepartmentService.GetAllAsync();
        // Keyed by Id so ReloadDetails can fetch the selected department without another service
        // call.
        Departments = departments?.Items.ToDictionary(d => d.Id, d => d) ?? new Dictionary<int, DepartmentOutDto>();
        DepartmentsLookup = departments?.Items.Select(d => new LookupWithEnableDto(d.Id, d.Name, string.Empty, d.Enabled)).ToList();

        var lookups = await LookupService.GetLookupsAsync();
        Countries = lookups.Countries.ToList();
        States = lookups.States.ToList();

        // Must run after Departments is filled, because for a nonzero id ReloadDetails indexes
        // that dictionary.
        await ReloadDetails();

        _editContext = new(SelectedDepartment);
        // In add mode ReloadDetails has just set CountryId to 1, so the flag starts true.
        _statesSpecificAddress = SelectedDepartment.CountryId is 1;
    }

    public async Task SaveOrEdit()
    {
        // Validates against the EditContext built for the current SelectedDepartment instance.
        if (!_editContext!.Validate())
        {
            return;
        }

        var result = false;
        var title = ActionName == ActionNameAdd
            ? "Are you sure you want to add new department?"
            : "Are you sure you want to update department?";
        var message = ActionName == ActionNameAdd
            ? $"Proceeding will add new '{SelectedDepartment.Name}' department"
            : $"Proceeding will update '{SelectedDepartment.Name}' department";

        // The save runs only inside the confirm callback; result stays false when the service
        // reports failure, so the modal stays open and only a success calls Close.
        ConfirmationDialog!.Show(title, message, async () =>
        {
            if (ActionName == ActionNameEdit)
            {
                var updated = await DepartmentService.UpdateAsync(SelectedDepartment.Id, SelectedDepartment);

                if (updated)
                {
                    ErrorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Values Updated");
                    result = true;
                }
            }
            else
            {
                var created = await DepartmentService.CreateAsync(SelectedDepartment);

                if (created is not null)
                {
                    ErrorHandlerAccessor.ErrorHandler?.ShowSuccessMessage("Values Added");
                    result = true;
                }
            }

            if (result)
            {
                Close!();
            }
        }, ActionName, "Cancel");
    }

    /// <summary>
    /// Relies on Id already being written to SelectedDepartment, which ReloadDetails reads to
    /// choose add or edit mode.
    /// </summary>
    private async void OnDepartmentIdChange(object value)
    {
        await ReloadDetails();
        SetStatesSpecificAddressSelector(SelectedDepartment.CountryId.GetValueOrDefault());
    }

    private async Task ReloadDetails()
    {
        // Example: Id 0 gives a blank DTO in add mode; Id 7 copies department 7 from the cache,
        // dropping any unsaved edits to the previous selection.
        SelectedDepartment = SelectedDepartment.Id is 0
            ? new()
            : MapDepartmentUpdateDto(Departments![SelectedDepartment.Id]);

        // Validation state is tied to the model instance, so replacing SelectedDepartment needs a
        // new EditContext.
        _editContext = new(SelectedDepartment);
        ActionName = SelectedDepartment.Id is 0 ? ActionNameAdd : ActionNameEdit;

        // Must follow the ActionName assignment, since it checks that value.
        SetDefaultCountryIfAddNew();

        StateHasChanged();

        await Task.CompletedTask;
    }

    private DepartmentUpdateDto MapDepartmentUpdateDto(DepartmentOutDto dto)
    {
        // Gives the cached DTO an empty address when it has none, so the copies below never
        // dereference null; those address fields then take that object's defaults.
        dto.Address ??= new();

        return new DepartmentUpdateDto
        {
            Id = dto.Id,
            Name = dto.Name,
            AddressLine1 = dto.Address.AddressLine1,
            AddressLine2 = dto.Address.AddressLine2,
            AddressLine3 = dto.Address.AddressLine3,
            ZipCode = dto.Address.ZipCode,
            Province = dto.Address.Province,
            StateId = dto.Address.StateId,
            City = dto.Address.City,
            CountryId = dto.Address.CountryId,
            PostalCode = dto.Address.PostalCode,
            Enabled = dto.Enabled
        };
    }

    public void OnClose()
    {
        Close!();
    }

    private void SetStatesSpecificAddressSelector(int countryId)
    {
        // Only country id 1 sets the flag; any other id, including 0 from a missing value, clears
        // it.
        _statesSpecificAddress = countryId is 1;
    }

    private void SetDefaultCountryIfAddNew()
    {
        if (ActionName is ActionNameAdd)
        {
            SelectedDepartment.CountryId = 1;
        }
    }

    private void OnCountryChange(object value)
    {
        // A value that is not an int becomes 0, which clears the flag; StateHasChanged re-renders
        // so the markup sees the new flag.
        SetStatesSpecificAddressSelector(value as int? ?? 0);
        StateHasChanged();
    }
}
