/*
 * Opens the first-run window modally, centred, kept off the taskbar and owned by the view model's
 * ParentWindow. The window is stored back in the view model's OwnerWindow, and ShowDialog blocks
 * until it closes, returning its DialogResult.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class FirstRunDialogService : IDialogService<FirstRunWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new FirstRunWindowVM();
            return ShowDialog(model);
        }

        public bool? ShowDialog(FirstRunWindowVM viewModel)
        {
            var dialog = new FirstRunWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
