/*
 * Account type for remote authentication, with no members beyond its base.
 */
namespace LorvoVel.BlazorWasm.Utilities;

using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

public class CustomUserAccount : RemoteUserAccount
{
}
