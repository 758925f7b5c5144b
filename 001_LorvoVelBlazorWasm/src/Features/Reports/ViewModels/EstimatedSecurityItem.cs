/*
 * Holds a security identifier paired with an estimated price, either of which may be null.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvoVel.BlazorWasm.Features.Reports.ViewModels
{
    public class EstimatedSecurityItem
    {
        public int? SecurityId { get; set; }

        public decimal? EstimatedPrice { get; set; }
    }
}
