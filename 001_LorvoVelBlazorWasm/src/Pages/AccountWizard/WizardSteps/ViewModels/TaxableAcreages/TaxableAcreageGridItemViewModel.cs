/*
 * Wraps one taxable acreage DTO as a grid row. It copies the county party, farm and a masked zip
 * code from the DTO, and it derives a display name and a masked mobile phone only when a county
 * party is present. It also builds a link to the account review page that returns to the taxable
 * acreage list.
 */
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.FarmDtos;
using LorvoVel.Shared.Dtos.TaxableAcreageDtos;
using LorvoVel.Shared.Extensions;
using LorvoVel.Shared.Utilities;
using System;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.ViewModels.TaxableAcreages;

public class TaxableAcreageGridItemViewModel
{
    public TaxableAcreageOutDto Dto { get; }
    public PartyName? TaxableAcreageName { get; }
    public string? MobilePhone { get; }
    public PartyDtoBase? CountyParty { get; set; }
    public FarmOutDto Farm { get; set; }

    public string? ZipCode { get; set; }

    public TaxableAcreageGridItemViewModel(TaxableAcreageOutDto dto)
    {
        Dto = dto ?? throw new ArgumentNullException(nameof(dto));
        CountyParty = dto.CountyParty;
        Farm = dto.Farm;
        ZipCode = dto.ZipCode.ToMaskedZipCode(hidden: false);

        if (CountyParty is not null)
        {
            TaxableAcreageName = new PartyName(CountyParty.FirstName, CountyParty.LastName, CountyParty.OrgName);
            // Dashes are removed and whitespace is trimmed before masking. A party without a
            // mobile phone leaves MobilePhone null.
            MobilePhone = CountyParty.MobilePhone?.Replace("-", "").Trim().ToMaskedPhone();
        }
    }
    public string AccountReviewUrl
    {
        get
        {
            var callbackUrl = "/taxable-acreage";
            // For account 7 this yields
            // account/7/edit/review?section=TaxableAcreages&callbackUrl=/taxable-acreage, with the
            // callback inserted as-is.
            return $"account/{Dto.AccountId}/edit/review?section=TaxableAcreages&callbackUrl={callbackUrl}";
        }
    }
}
