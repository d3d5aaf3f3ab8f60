/*
 * Has no members; RegistryFixer.Start catches it to end the sub-module loop.
 */
using System;

namespace rf.SubModules
{
    class StopException : Exception
    {
        public StopException()
        {
        }
    }
}
