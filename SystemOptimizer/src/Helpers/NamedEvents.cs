using System.Threading;

namespace SystemOptimizer.Helpers
{
    public static class NamedEvents
    {
        /// <summary>
        /// Opens the system-wide event of that name, or creates it with the given state and mode
        /// when no process holds it yet.
        /// </summary>
        public static EventWaitHandle OpenOrCreate(string name, bool initialState, EventResetMode mode)
        {
            return new EventWaitHandle(initialState, mode, name);
        }
    }
}
