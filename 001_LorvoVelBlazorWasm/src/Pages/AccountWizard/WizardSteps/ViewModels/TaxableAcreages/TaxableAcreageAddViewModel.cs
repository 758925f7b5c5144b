/*
 * Saves a new taxable acreage by copying the form into a create DTO and reporting success when the
 * service returns a non-null result.
 */
using System.Threading.Tasks;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

public class TaxableAcreageAddViewModel : TaxableAcreageAddOrEditViewModel
{
    public override string Title => "Add Taxable Acreage";

    public override FormType FormType => FormType.Add;
   
    public TaxableAcreageAddViewModel(TaxableAcreageService taxableAcreageService, NamedPartyService namedPartyService, FarmService farmService)
        : base(taxableAcreageService, namedPartyService, farmService)
    {
    }

    public override async Task<bool> SaveAsync()
    {
        var created = new TaxableAcreageCreateDto();
        UpdateTo(created);
        // A null result from CreateAsync counts as a failed save and yields false.
        var result = await TaxableAcreageService.CreateAsync(created);
        return result != null;
    }
}
