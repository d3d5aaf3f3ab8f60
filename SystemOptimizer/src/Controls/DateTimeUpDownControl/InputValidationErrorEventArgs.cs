using System;

namespace SystemOptimizer.Controls.DateTimeUpDownControl
{
    /// <summary>
    /// Carries the exception that input validation raised.
    /// </summary>
    public class InputValidationErrorEventArgs : EventArgs
    {
        public InputValidationErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
