/*
 * A service for department records that adds no methods of its own; it only points the inherited
 * calls at the "DepartmentModule/departments" endpoint with the department DTO types.
 */
using LorvoVel.BlazorWasm.Api;
using LorvoVel.BlazorWasm.Shared;
using LorvoVel.Shared.Dtos.Department;
using System.Net.Http;

namespace LorvoVel.BlazorWasm.Services
{
    public class DepartmentService : EntityFeatureService<DepartmentOutDto, DepartmentCreateDto, DepartmentUpdateDto>
    {
        public DepartmentService(HttpClient httpClient, IErrorHandlerAccessor errorHandlerAccessor) : base(httpClient, "DepartmentModule/departments", errorHandlerAccessor)
        {
        }        
    }
}
