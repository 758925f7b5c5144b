/*
 * Reply record wrapping the resulting yield projection sequence, derived from ApiResponse.
 */
using System.Collections.Generic;
using LorvoVel.Shared.Api;
using LorvoVel.Shared.Dtos.YieldProjections;

/// <summary>
/// Positional parameter becomes an init-only property holding the sequence reference as passed.
/// </summary>
public record AddOrAdjustYieldProjectionCommandResponse(IEnumerable<YieldProjectionOutDto> YieldProjections) : ApiResponse;
