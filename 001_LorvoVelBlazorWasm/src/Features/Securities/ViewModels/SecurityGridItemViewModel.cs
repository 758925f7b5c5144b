/*
 * A grid row built from a SecurityOutDto. It copies the identity and account fields and
 * pre-formats the prices, active flag and maturity date as display strings. The source DTO is kept
 * so the list view can open the edit form from a row.
 */
using LorvoVel.Shared.Dtos.GLAccountDtos;
using LorvoVel.Shared.Dtos.SecurityDtos;
using LorvoVel.Shared.Utilities;

namespace LorvoVel.BlazorWasm.Features.Securities.ViewModels
{
    public class SecurityGridItemViewModel
    {
        public SecurityGridItemViewModel(SecurityOutDto dto)
        {
            // Throws on a null DTO, so a row can never exist without its source.
            if (dto is null) throw new ArgumentNullException(nameof(dto));
            Dto = dto;

            Id = dto.Id;
            // The row's Name comes from DisplayName.
            Name = dto.DisplayName;
            ShortName = dto.ShortName;
            InternalId = dto.InternalId;
            TypeId = dto.TypeId;
            GLAccount = dto.GLAccount;
            IncomeGLAccount = dto.IncomeGLAccount;
            CropYear = dto.CropYear;
            // "C4" formats as currency with four decimals in the current culture; for example,
            // 12.5 becomes "$12.5000" under en-US.
            UnitPrice = dto.UnitPrice.ToString("C4");
            SecurityDescription = dto.SecurityDescription;
            UnitDescription = dto.UnitDescription;
            MaxPrice = dto.MaxPrice.ToString("C4");
            IsActive = dto.IsActive.ToYesNo();
            // A missing maturity date stays null rather than becoming an empty string.
            MaturityDate = dto.MaturityDate?.ToString("MM/dd/yyyy");
        }

        /// <summary>
        /// The list view passes this untouched DTO to ShowEditForm, so edits start from the server
        /// values rather than the formatted strings.
        /// </summary>
        public SecurityOutDto Dto { get; }

        public int Id { get; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public string InternalId { get; set; }
        public int? TypeId { get; set; }
        public GLAccountOutDto GLAccount { get; set; }
        public GLAccountOutDto IncomeGLAccount { get; set; }
        public short? CropYear { get; set; }
        public string UnitPrice { get; set; }
        public string MaturityDate { get; set; }
        public string SecurityDescription { get; set; }
        public string UnitDescription { get; set; }
        public string MaxPrice { get; set; }
        public string IsActive { get; set; }
    }
}
