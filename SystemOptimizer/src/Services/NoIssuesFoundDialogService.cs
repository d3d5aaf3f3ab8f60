/*
 * Shows the no-issues-found window modally, centred and off the taskbar, owned by the view model's
 * ParentWindow; a null parent leaves it unowned. The window is written to OwnerWindow before
 * ShowDialog, which blocks and returns the DialogResult.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class NoIssuesFoundDialogService : IDialogService<NoIssuesFoundWindowVM>
    {
        public bool? ShowDialog()
        {
            var viewModel = new NoIssuesFoundWindowVM();
            return ShowDialog(viewModel);
        }

        public bool? ShowDialog(NoIssuesFoundWindowVM viewModel)
        {
            var dialog = new NoIssuesFoundWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
