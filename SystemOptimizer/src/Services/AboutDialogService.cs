/*
 * Shows the About window as a modal dialog owned by the view model's ParentWindow, centred on
 * screen and kept out of the taskbar. The parameterless overload builds a fresh view model first.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class AboutDialogService : IDialogService<AboutWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new AboutWindowVM();
            return ShowDialog(model);
        }

        /// <summary>
        /// Shows the About window modally over ParentWindow. The view model keeps the dialog in
        /// OwnerWindow.
        /// </summary>
        public bool? ShowDialog(AboutWindowVM viewModel)
        {
            var dialog = new AboutWindow
                         {
                             Owner = viewModel.ParentWindow,
                             DataContext = viewModel,
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             ShowInTaskbar = false
                         };

            // This is set before ShowDialog, which blocks until the window closes, so the view
            // model can reach the dialog while it is open.
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
