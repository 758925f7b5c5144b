/*
 * Wraps a TicklerOutDto as a grid row, exposing its display strings and a link to the tickler
 * section of the account review page.
 */
using LorvoVel.Shared.Dtos;
using LorvoVel.Shared.Dtos.Tickler;
using System;

namespace LorvoVel.BlazorWasm.Features.Ticklers.ViewModels
{
    public class TicklerItemViewModel
    {
        public TicklerItemViewModel(TicklerOutDto dto)
        {
            Dto = dto;
            Recipients = dto.RecipientsString;
            ReportTypes = dto.ReportTypesString;
            Description = dto.Description;
            TermFrequencyLookupDto = dto.TermFrequencyLookupDto;
        }

        public TicklerOutDto Dto { get; }
        public DateTime EffectiveDate => Dto.EffectiveDate;
        public string Recipients { get; }
        public string ReportTypes { get; }
        public string Description { get; }
        public LookupDto TermFrequencyLookupDto { get; }

        /// <summary>
        /// For account 42 this gives
        /// "account/42/edit/review?section=ticklers&amp;callbackUrl=/ticklers", whose callback
        /// points back to the tickler list.
        /// </summary>
        public string AccountReviewUrl
        {
            get
            {
                var callbackUrl = "/ticklers";
                return $"account/{Dto.Account.Id}/edit/review?section=ticklers&callbackUrl={callbackUrl}";
            }
        }
    }
}
