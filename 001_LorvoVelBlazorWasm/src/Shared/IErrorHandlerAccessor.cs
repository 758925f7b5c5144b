/*
 * Holds the ErrorHandler component once it has rendered, so services and view models outside the
 * component tree can show error and success notices through it.
 */
namespace LorvoVel.BlazorWasm.Shared;

public interface IErrorHandlerAccessor
{
    ErrorHandler ErrorHandler { get; set; }
}
