/*
 * Creates the main window, binds it to a MainWindowVM and records it in OwnerWindow. ShowDialog
 * blocks until the window closes and returns its DialogResult, while Show returns at once. Unlike
 * the other dialogs, neither method sets an owner or hides the window from the taskbar.
 */
using System.Windows;
using SystemOptimizer.ViewModel;

namespace SystemOptimizer.Services
{
    public class MainWindowDialogService : IDialogService<MainWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new MainWindowVM(new RegistrationDialogService(), new ScanDialogService(), new ReportDialogService());
            return ShowDialog(model);
        }

        public bool? ShowDialog(MainWindowVM viewModel)
        {
            var dialog = new MainWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }

        public void Show(MainWindowVM viewModel)
        {
            var dialog = new MainWindow();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            viewModel.OwnerWindow = dialog;
            dialog.Show();
        }
    }
}
