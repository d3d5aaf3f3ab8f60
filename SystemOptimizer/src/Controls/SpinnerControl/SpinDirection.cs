namespace SystemOptimizer.Controls.SpinnerControl
{
    /// <summary>
    /// Implicit values: Increase is 0 and Decrease is 1.
    /// </summary>
    public enum SpinDirection
    {
        Increase, // Spin direction that increases the current value.
        Decrease, // Spin direction that decreases the current value.
    }
}
