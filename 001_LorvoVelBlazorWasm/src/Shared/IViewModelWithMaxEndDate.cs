/*
 * A view model with a latest allowed end date, read by BeforeMaxEndDateAttribute.
 */
namespace LorvoVel.BlazorWasm.Shared
{
    public interface IViewModelWithMaxEndDate
    {
        DateTime MaxEndDate { get; }
    }
}
