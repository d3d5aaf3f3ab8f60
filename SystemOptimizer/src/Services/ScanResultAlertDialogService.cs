/*
 * Displays the scan-result alert window as a modal dialog bound to a ScanningResultAlertVM, which
 * the parameterless overload creates empty. The window is centred, kept off the taskbar and owned
 * by ParentWindow. It is stored in OwnerWindow before ShowDialog blocks and returns its
 * DialogResult.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class ScanResultAlertDialogService : IDialogService<ScanningResultAlertVM>
    {
        public bool? ShowDialog()
        {
            var model = new ScanningResultAlertVM();
            return ShowDialog(model);
        }

        public bool? ShowDialog(ScanningResultAlertVM viewModel)
        {
            var dialog = new ScanningResultDialog
                         {
                             DataContext = viewModel, 
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             Owner = viewModel.ParentWindow,
                             ShowInTaskbar = false
                         };
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
