/*
 * Mutable pair of an account id and a party id.
 */
namespace LorvoVel.Shared.Services.Report;

public class MailerSheetDto
{
    public int AccountId { get; set; }
    public int PartyId { get; set; }
}
