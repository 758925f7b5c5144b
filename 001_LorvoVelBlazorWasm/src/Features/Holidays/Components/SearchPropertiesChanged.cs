/*
 * Callback of AddHolidayForm when the holiday type or the security picked in it changes,
 * so that the holiday window reloads the holidays for that choice.
 */
namespace LorvoVel.BlazorWasm.Features.Holidays.Components;

public delegate Task SearchPropertiesChanged(int typeId, int? securityId);
