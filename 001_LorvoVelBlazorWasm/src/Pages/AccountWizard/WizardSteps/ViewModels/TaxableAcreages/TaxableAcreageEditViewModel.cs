/*
 * Saves changes to an existing taxable acreage by copying the form into an input DTO and sending
 * it with the record's Id.
 */
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

public class TaxableAcreageEditViewModel : TaxableAcreageAddOrEditViewModel
{
    public override string Title => "Edit Taxable Acreage";

    public override FormType FormType => FormType.Edit;

    public TaxableAcreageEditViewModel(TaxableAcreageService taxableAcreageService, NamedPartyService namedPartyService, FarmService farmService)
        : base(taxableAcreageService, namedPartyService, farmService)
    {
    }

    public override async Task<bool> SaveAsync()
    {
        var updated = new TaxableAcreageInDto();
        UpdateTo(updated);
        // The Id loaded by UpdateFrom picks the record to change, and the service's boolean is
        // returned unchanged as the save outcome.
        var result = await TaxableAcreageService.UpdateAsync(Id, updated);
        return result;
    }
}
