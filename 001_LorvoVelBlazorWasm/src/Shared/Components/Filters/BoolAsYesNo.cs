/*
 * A choice of a yes/no grid filter: its boolean value, shown as "Yes" or "No".
 */
namespace LorvoVel.BlazorWasm.Shared.Components.Filters;

public class BoolAsYesNo
{
    public BoolAsYesNo(bool value) => Value = value;

    public bool? Value { get; set; }

    public string Text => ToString();

    public override string ToString() => Value == true ? "Yes" : "No";
}
