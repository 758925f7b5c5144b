/*
 * Holds one holiday row for the holiday window, whether it is saved or still pending.
 */
using System;

using LorvoVel.BlazorWasm.Features.Holidays.ViewModels;
using LorvoVel.Shared.Dtos.Holidays;

using Microsoft.AspNetCore.Components;

namespace LorvoVel.BlazorWasm.Features.Holidays.ViewModels
{
    public class HolidayViewModel
    {
        public int Id { get; set; }

        public int TypeId { get; set; }

        public DateTime Date { get; set; }

        public string Name { get; set; }

        public int? SecurityId { get; set; }

        /// <summary>
        /// A zero Id marks a pending entry, and HandleOnDelete uses this to skip the server call.
        /// </summary>
        public bool IsNew => Id == 0;
    }
}
