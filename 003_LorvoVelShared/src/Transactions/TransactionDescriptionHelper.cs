namespace LorvoVel.Shared.Transactions;

public static class TransactionDescriptionHelper
{
    /// <summary>
    /// Separates the GL account name that a saved transaction description starts with from the
    /// description itself.
    /// </summary>
    public const string GLNameSeparator = " | ";

    /// <summary>
    /// The description as it was typed: the saved description without its leading GL account name.
    /// </summary>
    public static string GetDescriptionWithoutGLName(this string description)
    {
        if (string.IsNullOrEmpty(description)) return description;
        var i = description.IndexOf(GLNameSeparator, StringComparison.Ordinal);
        return i < 0 ? description : description[(i + GLNameSeparator.Length)..];
    }
}
