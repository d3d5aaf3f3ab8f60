/*
 * Poor starts at 1, so an unset default of 0 names no state.
 */
namespace SystemOptimizer.ViewModel
{
    public enum PCHealthState
    {
        Poor = 1,
        Weak,
        Strong,
        Unknown
    }
}
