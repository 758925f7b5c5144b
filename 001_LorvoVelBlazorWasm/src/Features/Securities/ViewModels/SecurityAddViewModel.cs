/*
 * The add form's concrete model: it maps itself to a SecurityCreateDto, normalizes that DTO, and
 * sends it to SecurityService.CreateAsync.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.SecurityDtos;

namespace LorvoVel.BlazorWasm.Features.Securities.ViewModels
{
    public class SecurityAddViewModel : SecurityAddOrEditViewModelBase
    {
        public override string Title => "Add Security";
        public override FormType FormType => FormType.Add;

        public SecurityAddViewModel(SecurityService securityService, GLAccountService glAccountService,
            LookupService lookupService, IMapper mapper) : base(securityService, glAccountService, lookupService, mapper)
        {
        }

        public override async Task<bool> SaveAsync()
        {
            var dto = Mapper.Map<SecurityCreateDto>(this);
            PrepareForSave(dto);
            // A non-null response counts as success, and that tells the base class whether to
            // rebind and close or reset.
            return await SecurityService.CreateAsync(dto) != null;
        }
    }
}
