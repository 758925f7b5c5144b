/*
 * Add variant of the GL account form. It fixes the title and form type, and saves by mapping the
 * form into a create DTO and sending it through the GL account service.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels
{
    public class GLAccountAddViewModel : GLAccountAddOrEditViewModel
    {
        public override string Title => "Add GL Account";
        public override FormType FormType => FormType.Add;

        public GLAccountAddViewModel(GLAccountService gLAccountService,
            OrgService orgService, LookupService lookupService, IMapper mapper)
            : base(gLAccountService, orgService, lookupService, mapper)
        {
        }

        public override async Task<bool> SaveAsync()
        {
            var createDto = Mapper.Map<GLAccountCreateDto>(this);
            var response = await GLAccountService.CreateAsync(createDto);
            // Success is judged only by a non-null response.
            return response != null;
        }
    }
}
