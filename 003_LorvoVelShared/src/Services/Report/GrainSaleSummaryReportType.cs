/*
 * Layouts of the grain sale summary; EnumHelpers can turn their Display names into labels and
 * back.
 */
using System.ComponentModel.DataAnnotations;

namespace LorvoVel.Shared.Services.Report;

public enum GrainSaleSummaryReportType
{
    [Display(Name = "By Location")]
    ByLocation,
    [Display(Name = "By Officer")]
    ByOfficer,
    [Display(Name = "Status Detail")]
    StatusDetail
}
