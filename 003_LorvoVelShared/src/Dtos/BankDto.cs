/*
 * A bank (department) as the pickers list it.
 */
namespace LorvoVel.Shared.Dtos;

public class BankDto : ILookupWithEnableDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Enabled { get; set; }
}
