/*
 * Shows the unregistered-version window modally, centred on screen, kept out of the taskbar and
 * owned by the view model's ParentWindow; the parameterless overload supplies a new view model.
 */
using GalaSoft.MvvmLight.Messaging;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class UnregisteredDialogService : IDialogService<UnregisteredWindowVM>
    {
        public bool? ShowDialog()
        {
            var nVm = new UnregisteredWindowVM();
            
            return ShowDialog(nVm);
        }

        public bool? ShowDialog(UnregisteredWindowVM viewModel)
        {
            var nWindow = new UnregisteredVersionWindow
                {
                    DataContext = viewModel,
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    ShowInTaskbar = false,
                    Owner = viewModel.ParentWindow                  
                };
            // The view model holds its window before ShowDialog blocks, so code running while the
            // dialog is open can reach it.
            viewModel.OwnerWindow = nWindow;

            return nWindow.ShowDialog();
        }      
    }
}
