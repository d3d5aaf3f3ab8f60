/*
 * Shows the wait window modally through overloads that build a WaitWindowVM and end in the
 * view-model overload. That overload centres the window, keeps it off the taskbar, makes
 * ParentWindow its owner and records it in OwnerWindow. ShowDialog blocks the caller until the
 * window closes and returns its DialogResult.
 */
using System;
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class WaitDialogService : IDialogService<WaitWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new WaitWindowVM();
            return ShowDialog(model);
        }

        public bool? ShowDialog(Window parentWindow)
        {
            var model = new WaitWindowVM();
            model.ParentWindow = parentWindow;
            return ShowDialog(model);
        }

        public bool? ShowDialog(WaitWindowVM viewModel)
        {
            var dialog = new WaitDialog();
            dialog.DataContext = viewModel;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            dialog.ShowInTaskbar = false;
            dialog.Owner = viewModel.ParentWindow;
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }

        /// <summary>
        /// This class does not run the action itself; it only hands it, with the message and
        /// parent, to the view model.
        /// </summary>
        public bool? ShowDialog(string message, Action action, Window parentWindow)
        {
            var model = new WaitWindowVM
                        {
                            Message = message, 
                            Action = action, 
                            ParentWindow = parentWindow
                        };
            return ShowDialog(model);
        }
    }
}
