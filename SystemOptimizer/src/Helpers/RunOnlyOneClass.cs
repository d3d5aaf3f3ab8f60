using System.Threading;

namespace SystemOptimizer.Helpers
{
    public static class RunOnlyOneClass
    {
        // Held for the life of the process, so later copies find the name taken.
        private static Mutex _sMutex;

        /// <summary>
        /// True when another process already runs under this name.
        /// </summary>
        public static bool CheckRunProgram(string name)
        {
            bool createdNew;
            var mutex = new Mutex(true, name, out createdNew);
            if (createdNew)
                _sMutex = mutex;
            else
                mutex.Dispose();
            return !createdNew;
        }
    }
}
