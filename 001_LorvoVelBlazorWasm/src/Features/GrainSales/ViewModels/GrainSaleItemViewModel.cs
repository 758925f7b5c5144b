/*
 * Wraps one grain sale record so a grid row can expose its DTO.
 */
using LorvoVel.Shared.Dtos.GrainSaleDtos;

namespace LorvoVel.BlazorWasm.Features.GrainSales.ViewModels;

public class GrainSaleItemViewModel
{
    public GrainSaleOutDto Dto { get; }
    public GrainSaleItemViewModel(GrainSaleOutDto dto)
    {
        Dto = dto;
    }
}
