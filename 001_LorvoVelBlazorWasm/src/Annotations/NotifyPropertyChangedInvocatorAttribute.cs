/*
 * Marks the method that raises PropertyChanged in a view model, for code analysis tools.
 */
namespace LorvoVel.BlazorWasm.Annotations;

[AttributeUsage(AttributeTargets.Method)]
public sealed class NotifyPropertyChangedInvocatorAttribute : Attribute
{
}
