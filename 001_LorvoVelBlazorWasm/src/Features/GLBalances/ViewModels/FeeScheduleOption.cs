/*
 * A choice of the fee schedule's "Apply changes to" radio group: all farms of the account or one farm.
 */
namespace LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;

public record FeeScheduleOption(int Id, string Text);
