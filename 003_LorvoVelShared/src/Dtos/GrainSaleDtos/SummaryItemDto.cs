/*
 * One label and value pair for a summary, where the value can be any kind of figure.
 */
namespace LorvoVel.Shared.Dtos.GrainSaleDtos;

public class SummaryItemDto
{
    public SummaryItemDto()
    {
    }

    public SummaryItemDto(string label, object value)
    {
        Label = label;
        Value = value;
    }

    public string Label { get; set; }
    /// <summary>
    /// Typed as object, so System.Text.Json reads it back as a JsonElement and not as the original
    /// type.
    /// </summary>
    public object Value { get; set; }
}
