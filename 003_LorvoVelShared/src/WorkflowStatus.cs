/*
 * The state of a background run (end of day, budgeting). Running and Completed are the names the
 * budgeting screen uses for InProcess and Success.
 */
namespace LorvoVel.Shared;

public enum WorkflowStatus
{
    InProcess = 1,
    Success = 2,
    Failed = 3,
    Running = InProcess,
    Completed = Success
}
