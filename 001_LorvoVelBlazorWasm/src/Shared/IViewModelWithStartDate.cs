/*
 * A view model with a start date, read by AfterStartDateAttribute.
 */
namespace LorvoVel.BlazorWasm.Shared
{
    public interface IViewModelWithStartDate
    {
        DateTime? StartDate { get; }
    }
}
