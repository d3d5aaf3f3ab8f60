/*
 * A single settable flag for items that carry a selection state.
 */
namespace SystemOptimizer.Contracts
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
