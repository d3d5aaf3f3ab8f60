/*
 * Opens the scan window modally for a supplied ScanWindowVM, centred, off the taskbar and owned by
 * its ParentWindow, and returns the DialogResult. The parameterless overload opens nothing and
 * simply returns false.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class ScanDialogService : IDialogService<ScanWindowVM>
    {
        public bool? ShowDialog()
        {
            return false;
        }

        public bool? ShowDialog(ScanWindowVM viewModel)
        {
            var dialog = new ScanWindow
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
