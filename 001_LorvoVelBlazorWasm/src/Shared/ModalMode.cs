/*
 * The mode a modal opens in: adding a new item, editing one or only viewing it.
 */
namespace LorvoVel.BlazorWasm.Shared;

public enum ModalMode
{
    Add,
    Edit,
    View
}
