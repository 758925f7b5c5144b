/*
 * A row of the check register: the check, its payee and issuer, status and dates.
 */
namespace LorvoVel.Shared.Dtos.CheckDtos;

public class CheckRegisterBaseDto
{
    public int? CheckNumber { get; set; }
    public int CheckStatusId { get; set; }
    public DateTime? DateCleared { get; set; }
    public DateTime? PostWritten { get; set; }
    public string FirstName { get; set; }
    public string LastName { get; set; }
    public string OrgName { get; set; }
    public string IssuerFirstName { get; set; }
    public string IssuerLastName { get; set; }
    public string IssuerDisplayName { get; set; }
    public decimal Amount { get; set; }
    public LookupDto CheckStatus { get; set; }
    public bool? RealEstate { get; set; }
}
