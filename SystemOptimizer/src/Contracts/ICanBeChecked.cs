/*
 * A single settable flag for items that carry a checked state.
 */
namespace SystemOptimizer.Contracts
{
    public interface ICanBeChecked
    {
        bool IsChecked { get; set; }
    }
}
