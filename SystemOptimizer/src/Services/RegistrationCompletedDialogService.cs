/*
 * Displays the registration-completed window as a modal dialog owned by the view model's
 * ParentWindow, centred and hidden from the taskbar. Without an argument, a fresh view model is
 * used. Either way, OwnerWindow receives the window, and the call returns its DialogResult once it
 * closes.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class RegistrationCompletedDialogService : IDialogService<RegistrationCompletedWindowVM>
    {
        public bool? ShowDialog()
        {
            var viewModel = new RegistrationCompletedWindowVM();
            return ShowDialog(viewModel);
        }

        public bool? ShowDialog(RegistrationCompletedWindowVM viewModel)
        {
            var dialog = new RegistrationCompletedWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
