/*
 * None comes first, so a default value of 0 means no action.
 */
namespace SystemOptimizer.ViewModel
{
    public enum OptimizerAction
    {
        None,
        Scaning,
        Cleaning
    }
}
