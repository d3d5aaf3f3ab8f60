/*
 * Shows the registry backup dialog modally over the view model's ParentWindow, centred and off the
 * taskbar, after storing the dialog in OwnerWindow; the result is its DialogResult. The class has
 * no access modifier, so it is internal and usable only within this assembly.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    class RegistryBackupDialogService : IDialogService<RegistryBackupWindowVM>
    {
        public bool? ShowDialog()
        {
            var viewModel = new RegistryBackupWindowVM();
            return ShowDialog(viewModel);
        }

        public bool? ShowDialog(RegistryBackupWindowVM viewModel)
        {
            var dialog = new RegistryBackupDialog
                         {
                             DataContext = viewModel,
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             ShowInTaskbar = false,
                             Owner = viewModel.ParentWindow
                         };
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
