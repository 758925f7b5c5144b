using LorvoVel.Shared;
using LorvoVel.Shared.Dtos;

namespace LorvoVel.BlazorWasm.ViewModels
{
    public class AddressViewModel
    {
        public LookupDto Country { get; set; }

        //This is intentionally made nullable so that required field validation will kick in even on correct value set
        public int? CountryId { get; set; } = 1;        

        public string AddressLine1 { get; set; }

        public string AddressLine2 { get; set; }

        public string AddressLine3 { get; set; }

        public string City { get; set; }

        public int? StateId { get; set; }
        public LookupDto State { get; set; }

        public string Province { get; set; }

        public string ZipCode { get; set; }

        public string PostalCode { get; set; }
    }
}
