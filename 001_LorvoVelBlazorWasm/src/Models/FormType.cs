/*
 * Whether a form adds a new item or edits an existing one.
 */
namespace LorvoVel.BlazorWasm.Models;

public enum FormType
{
    Add,
    Edit
}
