/*
 * The edit form's concrete model: it maps itself to a SecurityInDto and updates the existing
 * security by its Id.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.SecurityDtos;

namespace LorvoVel.BlazorWasm.Features.Securities.ViewModels
{
    public class SecurityEditViewModel : SecurityAddOrEditViewModelBase
    {
        public override string Title => "Edit Security";
        public override FormType FormType => FormType.Edit;

        public SecurityEditViewModel(SecurityService securityService, GLAccountService glAccountService,
            LookupService lookupService, IMapper mapper) : base(securityService, glAccountService, lookupService, mapper)
        {
        }

        public override async Task<bool> SaveAsync()
        {
            var dto = Mapper.Map<SecurityInDto>(this);
            PrepareForSave(dto);
            // Id is populated by UpdateFrom when the edit form opens. The service's boolean result
            // decides whether the base class rebinds and closes.
            return await SecurityService.UpdateAsync(Id, dto);
        }
    }
}
