/*
 * Wraps one farm operator DTO for a grid row, building a PartyName from the party's name fields
 * and turning the primary-operator and M1099 flags into yes/no text.
 */
using LorvoVel.Shared.Dtos.FarmOperator;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Pages.AccountWizard.WizardSteps.FarmOperators;

public class FarmOperatorItemViewModel
{
    public FarmOperatorItemViewModel(FarmOperatorOutDto dto)
    {
        Dto = dto;
        PartyName = new PartyName(dto.Party.FirstName, dto.Party.LastName, dto.Party.OrgName);
    }
    public FarmOperatorOutDto Dto { get; }
    public PartyName PartyName { get; }
    public string PrimaryOperator => Dto.PrimaryOperator.ToYesNo();
    public string M1099 => Dto.Party.M1099.ToYesNo();
}
