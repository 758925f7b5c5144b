/*
 * Every menu field is optional; Items nests entries, so menus form a tree.
 */
namespace LorvoVel.BlazorWasm.Utilities;

record MenuItem(string? Text = null, string? Url = null, string? Icon = null, List<MenuItem>? Items = null, bool Separator = false, string? CommandName = null, bool Secondary = false);
