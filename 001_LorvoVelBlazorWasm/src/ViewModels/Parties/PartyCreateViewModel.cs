/*
 * Create variant of the party form with a fixed title, a visible save-and-another button and a
 * hidden party id. SaveAsync builds a PartyCreateDto from the form and treats a non-null service
 * result as success. Reset clears the form and then applies caller-supplied defaults.
 */
using LorvoVel.BlazorWasm.Features.Components.OFAC.ViewModels;
using LorvoVel.BlazorWasm.Services;
using LorvoVel.Shared.Dtos;
using System;
using System.Threading.Tasks;

namespace LorvoVel.BlazorWasm.ViewModels.Parties
{
    public class PartyCreateViewModel : PartyCreateOrEditViewModel
    {
        private OFACResultsViewModel _ofacResultsViewModel;
        public override string Title => "Create Party";
        public override bool IsSaveAndAnotherButtonHidden => false;
        public override bool IsPartyIdHidden => true;
        public Action<PartyCreateOrEditViewModel> SetDefaultValues { get; set; }

        public PartyCreateViewModel(NamedPartyService namedPartyService) : base(namedPartyService)
        {
            // A no-op default lets Reset invoke the callback without a null check.
            SetDefaultValues = _ => { };
        }

        public override OFACResultsViewModel OFACResultsViewModel
        {
            get => _ofacResultsViewModel;
            set
            {
                _ofacResultsViewModel = value;
            }
        }

        public override async Task<bool> SaveAsync()
        {
            var party = new PartyCreateDto();

            UpdateTo(party);

            // True when CreateAsync returns any object, and false when it returns null.
            return await NamedPartyService.CreateAsync(party) is not null;
        }

        public override void Reset()
        {
            base.Reset();
            // This runs after the base clear, so the defaults override the emptied values.
            SetDefaultValues(this);
        }
    }
}
