/*
 * Builds the text of validation failures from a field name and the rule's limits. Every message
 * ends with a full stop.
 */
namespace LorvoVel.Shared.Validation;

/// <summary>
/// The wording of the validators' messages, one method a kind of rule.
/// </summary>
public static class ValidationMessages
{
    public static string RequiredFieldMessage(string fieldName) => $"{fieldName} is required.";

    /// <summary>
    /// A null value counts as 0 characters entered, so the message still forms.
    /// </summary>
    public static string MaxLengthMessage(string fieldName, int maxLength, string value) =>
        $"{fieldName} must be {maxLength} characters or fewer. You entered {value?.Length ?? 0} characters.";

    public static string UsZipCodeFormatMessage(string fieldName) => $"{fieldName} must have 5 or 9 digits.";

    public static string PhoneNumberRuleFormatMessage(string fieldName) => $"{fieldName} must have 10 digits.";

    public static string InclusiveBetweenMessage(string fieldName, decimal from, decimal to) =>
        $"{fieldName} must be between {from} and {to}.";

    /// <summary>
    /// precision is the total digit count and scale the digits after the point. For example,
    /// precision 10 and scale 2 give no more than 8 digits before the point and 2 after.
    /// </summary>
    public static string DecimalPrecisionMessage(string fieldName, int scale, int precision) =>
        $"{fieldName} must have no more than {precision - scale} digits before and {scale} after the decimal point.";

    public static string IntPrecisionMessage(string fieldName, int precision) =>
        $"{fieldName} must have no more than {precision} digits.";

    /// <summary>
    /// The slashes in the format follow the current culture's date separator.
    /// </summary>
    public static string DayBeforeSetDayMessage(string fieldName, DateOnly day) =>
        $"{fieldName} must be before {day:MM/dd/yyyy}.";

    public const string GLAccountsMustBeDifferent = "The debit and credit GL accounts must be different.";
}
