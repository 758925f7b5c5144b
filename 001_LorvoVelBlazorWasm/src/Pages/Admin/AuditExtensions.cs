// Display helpers for audit log entries in the admin grids.
using System.Text.RegularExpressions;

namespace LorvoVel.BlazorWasm.Pages.Admin;

public static class AuditExtensions
{
    /// <summary>
    /// The operation with its joined words spaced, e.g. "OFACQuery" gives "OFAC Query"; null gives "".
    /// </summary>
    public static string ToFriendlyOperationName(string operation) =>
        operation is null ? string.Empty : Regex.Replace(operation, "(?<=[a-z])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");
}
