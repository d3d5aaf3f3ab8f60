/*
 * Shows the license notification window as a modal dialog over the view model's ParentWindow,
 * centred on screen and absent from the taskbar. The parameterless overload supplies a new view
 * model. The dialog is written to OwnerWindow before showing, and the call returns the window's
 * DialogResult when it closes.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class LicenseNotificationDialogService : IDialogService<LicenseNotificationWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new LicenseNotificationWindowVM();
            return ShowDialog(model);
        }

        public bool? ShowDialog(LicenseNotificationWindowVM viewModel)
        {
            var dialog = new LicenseNotificationWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
