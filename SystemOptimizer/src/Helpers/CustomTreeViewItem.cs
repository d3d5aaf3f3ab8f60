using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SystemOptimizer.Contracts;
using SystemOptimizer.ViewModel;

namespace SystemOptimizer.Helpers
{
	/// <summary>
	/// This class represents custom tree view item to show expanded items 
	/// that contains items which are checked.
	/// </summary>
	public class CustomTreeViewItem : TreeViewItem
	{
		protected override DependencyObject GetContainerForItemOverride()
		{
			return new CustomTreeViewItem();
		}

		#region Overridden methods

		/// <summary>
		/// Runs when the template is applied, so the expansion below happens once when the
		/// container is created or re-templated, not on later selection changes.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// Code to make expanded items that contains item which are checked
			if (this.Items != null && this.HasItems == true)
			{
				foreach (var item in Items)
				{
					var vm = item as CategoryInfoVM;
					if (vm != null && vm.IsSelected == true)
					{
						this.IsExpanded = true;
						break;
					}
				}
			}

			// Code to set the focus to the item which is selected
			if (this.HasItems == false && this.IsSelected == true)
				Focus();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The base handler runs first, so a Space or Right key it has already handled never
			// reaches the checks below.
			base.OnKeyDown(e);

			// Code to change the Checked status of the data item by pressing Space key.
			if (!e.Handled && e.Key == Key.Space
				&& this.IsSelected == true
				&& this.DataContext is ICanBeChecked)
			{
				var item = this.DataContext as ICanBeChecked;
				// Toggles only the selected item's own data, and only when that data implements
				// ICanBeChecked.
				item.IsChecked = !item.IsChecked;
			}
			
			// Code to move focus to next item on hitting the right arrow key 
			// when the selected item has no child.
			if (!e.Handled && e.Key == Key.Right 
				&& this.IsSelected == true
				&& this.HasItems == false)
			{
				// Applies only to leaf items.
				this.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
			}
		}

		#endregion
	}
}
