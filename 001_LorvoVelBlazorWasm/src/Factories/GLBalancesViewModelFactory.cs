/*
 * Hands the injected GL balance and farm services, the AutoMapper mapper, and the error-handler
 * and loader accessors to a new FeeScheduleListViewModel on each CreateAsync call.
 */
using LorvoVel.BlazorWasm.Features.GLBalances.ViewModels;
using LorvoVel.BlazorWasm.Services;
using AutoMapper;
using LorvoVel.BlazorWasm.Shared;

namespace LorvoVel.BlazorWasm.Factories;

public class GLBalancesViewModelFactory
{
    private readonly IMapper _mapper;
    private readonly IErrorHandlerAccessor _errorHandlerAccessor;
    private readonly ILoaderAccessor _loaderAccessor;
    private readonly GLBalanceService _glBalanceService;
    private readonly FarmService _farmService;
  
    public GLBalancesViewModelFactory(
      GLBalanceService glBalanceService, 
      FarmService farmService, 

      IMapper mapper, 
      IErrorHandlerAccessor errorHandlerAccessor, 
      ILoaderAccessor loaderAccessor
    )
    {
        _glBalanceService = glBalanceService;
        _farmService = farmService;

        _mapper = mapper;
        _errorHandlerAccessor = errorHandlerAccessor;
        _loaderAccessor = loaderAccessor;
    }

    public async Task<FeeScheduleListViewModel> CreateAsync()
    {
        // Each call returns a new view model sharing the same service instances; nothing is
        // awaited, so the task is already complete when returned.
        return new FeeScheduleListViewModel(_glBalanceService, _farmService, _mapper, _errorHandlerAccessor, _loaderAccessor);
    }
}
