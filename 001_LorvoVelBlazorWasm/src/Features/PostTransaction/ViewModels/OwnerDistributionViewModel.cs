/*
 * Turns an owner DTO into an editable income-distribution row by copying its id, ownership share
 * and department and building a display name and description; the parameterless constructor leaves
 * every property at its default.
 */
using LorvoVel.Shared.Dtos.OwnerDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.PostTransaction.ViewModels;

public class OwnerDistributionViewModel {
    private readonly OwnerOutDto _dto;
    public int OwnerId { get; set; }
    public string? OwnerName { get; set; }
    public decimal Ownership { get; set; }
    public decimal CheckAmount { get; set; }
    public string? Description { get; set; }
    public int? DepartmentId { get; set; }
    public OwnerDistributionViewModel() { }
    public OwnerDistributionViewModel(OwnerOutDto dto) {
        _dto = dto;
        var ownerParty = _dto.OwnerParty;
        var ownerName = new PartyName(ownerParty.FirstName, ownerParty.LastName, ownerParty.OrgName).OrganizationAndNameInParentheses;
        OwnerId = dto.Id;
        OwnerName = ownerName;
        Description = CreateDescription(dto, ownerName);
        Ownership = _dto.Ownership;
        // Stays null when the DTO has no account.
        DepartmentId = dto.Account?.DepartmentId;
    }
    private static string CreateDescription(OwnerOutDto dto, string ownerName) {
        // The upper-cased name and the share go on separate lines, e.g. ownership 1234.5 prints as
        // "1,234.50" where the culture groups with commas.
        return $"{ownerName.ToUpper()}{Environment.NewLine}{dto.Ownership:#,##0.00} PERCENT INCOME DISTRIBUTION";
    } //CreateDescription
}
