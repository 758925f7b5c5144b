/*
 * Exposes a settable ErrorHandler through IErrorHandlerAccessor for other code.
 */
using LorvoVel.BlazorWasm.Services;

namespace LorvoVel.BlazorWasm.Shared;

public class ErrorHandlerAccessor : IErrorHandlerAccessor
{
    public ErrorHandler ErrorHandler { get; set; }
}
