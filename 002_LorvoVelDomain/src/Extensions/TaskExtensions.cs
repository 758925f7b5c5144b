/*
 * Wraps values in completed tasks and attaches a side effect to an existing task.
 */
namespace LorvoVel.Domain.Extensions
{
    public static class TaskExtensions
    {
        public static Task WithAction(this Task source, Action action)
        {
            // Runs the action at once on the calling thread, without waiting for source, and
            // returns the same task.
            action();
            return source;
        }

        public static Task<object> AsTask(this object source) => Task.FromResult(source);
        /// <summary>
        /// Casts the object to T, so a mismatched type throws InvalidCastException before any task
        /// is created.
        /// </summary>
        public static Task<T> AsTask<T>(this object source) => Task.FromResult((T)source);
        public static Task<T> AsTask<T>(this T source) => Task.FromResult(source);
        public static ValueTask<T> AsValueTask<T>(this T source) => ValueTask.FromResult(source);
    }
}
