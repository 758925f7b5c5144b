/*
 * The state of an end-of-day (or other background) run: its status and the last step it executed.
 */
namespace LorvoVel.Shared.Dtos.DivisionBalancing;

public class EndOfDayStateDto
{
    public WorkflowStatus Status { get; set; }
    public string LastExecutedStepName { get; set; }
}
