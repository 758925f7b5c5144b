/*
 * One suggestion of an autocomplete search: id and text, with the GL account or farm fields some
 * searches fill.
 */
namespace LorvoVel.Shared.Dtos.AutocompleteDtos;

public class AutocompleteItemDto
{
    public int Id { get; set; }
    public string Name { get; set; }
    public string FarmName { get; set; }
    public int? GlAccountNumber { get; set; }
    public int? GlAccountTypeId { get; set; }
    public int? GlAccountNonFarmLevel { get; set; }
    public string DisplayValue { get; set; }
}
