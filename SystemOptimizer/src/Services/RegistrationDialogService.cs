/*
 * Opens the registration window modally, configuring it through one object initializer: centred,
 * bound to the view model, off the taskbar and owned by ParentWindow. The view model is then given
 * the window as OwnerWindow. The method blocks until the window closes and returns its
 * DialogResult.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class RegistrationDialogService : IDialogService<RegistrationWindowVM>
    {
        public bool? ShowDialog()
        {
            var viewModel = new RegistrationWindowVM();
            return ShowDialog(viewModel);
        }

        public bool? ShowDialog(RegistrationWindowVM viewModel)
        {
            var dialog = new RegistrationWindow
                         {
                             WindowStartupLocation = WindowStartupLocation.CenterScreen, 
                             DataContext = viewModel,
                             ShowInTaskbar = false,
                             Owner = viewModel.ParentWindow
                         };
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
