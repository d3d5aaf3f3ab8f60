/*
 * Opens the Settings window modally for a SettingsWindowVM, owned by the view model's
 * ParentWindow, centred and kept off the taskbar. The window is stored in OwnerWindow before
 * showing, and the call blocks until it closes, returning its DialogResult. The parameterless form
 * uses a new view model.
 */
using System.Windows;
using SystemOptimizer.ViewModel.Settings;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class SettingsDialogService : IDialogService<SettingsWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new SettingsWindowVM();
            return ShowDialog(model);
        }

        public bool? ShowDialog(SettingsWindowVM viewModel)
        {
            var dialog = new Settings
                         {
                             Owner = viewModel.ParentWindow,
                             DataContext = viewModel, 
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             ShowInTaskbar = false
                         };

            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
