/*
 * Wraps one check register DTO and computes its display strings once, at construction: the payee
 * name, the issuer name, and the written and cleared dates as MM/dd/yyyy strings for export.
 */
using LorvoVel.Shared.Dtos.CheckDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.Checks.ViewModels;

public class CheckRegisterItemViewModel
{
    public CheckRegisterBaseDto Dto { get; }

    public string Payee { get; }
    public string IssuedBy { get; }
    public string? ExportDisplayPostWritten { get; }
    public string? ExportDisplayDateCleared { get; }

    /// <summary>
    /// A false or null RealEstate flag both give "Ag DDA".
    /// </summary>
    public string FmBankAccount => Dto.RealEstate == true ? "Real Estate" : "Ag DDA";

    public CheckRegisterItemViewModel(CheckRegisterBaseDto dto)
    {
        Dto = dto;

        Payee = new PartyName(dto.FirstName, dto.LastName, dto.OrgName).OrganizationOrNameWithComma;
        // With no display name, the issuer's first and last names are joined by a space.
        IssuedBy = dto.IssuerDisplayName ?? dto.IssuerFirstName + " " + dto.IssuerLastName;
        ExportDisplayPostWritten = dto.PostWritten?.ToString("MM/dd/yyyy");
        ExportDisplayDateCleared = dto.DateCleared?.ToString("MM/dd/yyyy");
    }
}
