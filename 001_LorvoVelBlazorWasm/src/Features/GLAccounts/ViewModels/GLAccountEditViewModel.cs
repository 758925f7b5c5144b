/*
 * Edit variant of the GL account form. Its save maps the form into an input DTO and sends an
 * update for the record whose Id the form holds.
 */
using AutoMapper;
using LorvoVel.BlazorWasm.Models;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.BlazorWasm.Utilities;
using LorvoVel.Shared.Dtos.GLAccountDtos;

namespace LorvoVel.BlazorWasm.Features.GLAccounts.ViewModels
{
    public class GLAccountEditViewModel : GLAccountAddOrEditViewModel
    {
        public override string Title => "Edit GL Account";
        public override FormType FormType => FormType.Edit;

        public GLAccountEditViewModel(GLAccountService gLAccountService,
            OrgService orgService, LookupService lookupService, IMapper mapper)
            : base(gLAccountService, orgService, lookupService, mapper)
        {
        }

        public override async Task<bool> SaveAsync()
        {
            var d = Mapper.Map<GLAccountInDto>(this);

            // The record key is the form's Id, which UpdateFrom filled when the edit form was
            // opened.
            return await GLAccountService.UpdateAsync(Id, d);
        }
    }
}
