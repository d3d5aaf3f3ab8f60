using System.Windows;
using System.Windows.Controls;

namespace SystemOptimizer.Helpers
{
	/// <summary>
	/// This class represents utility to draw CustomTreeViewItem
	/// </summary>
	public class CustomTreeView : TreeView
	{
		/// <summary>
		/// Every container is a CustomTreeViewItem, so its expand, focus and Space-key handling
		/// applies to top-level items.
		/// </summary>
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new CustomTreeViewItem();
		}

		/// <summary>
		/// This one is necessary for CustomizableVirtualizingPanel to take part in for scrolling 
		/// (at every job item expand/collapse)
		/// </summary>
		protected override bool HandlesScrolling
		{
			get { return false; }
		}
	}
}
