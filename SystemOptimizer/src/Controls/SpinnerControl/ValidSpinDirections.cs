/*
 * Bit flags: None is 0, and Increase | Decrease equals 3, which allows both directions.
 */
namespace SystemOptimizer.Controls.SpinnerControl
{
    using System;

    [Flags]
    public enum ValidSpinDirections
    {
        None = 0,
        Increase = 1,
        Decrease = 2
    }
}
