/*
 * Opens the saved cleaning reports window as a modal dialog over the view model's ParentWindow,
 * centred and without a taskbar button. Without an argument, a new view model is made.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class CleaningReportsDialogService : IDialogService<CleaningReportWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new CleaningReportWindowVM();
            return ShowDialog(model);
        }

        /// <summary>
        /// Shows the saved cleaning reports modally over ParentWindow. The view model keeps the
        /// dialog in OwnerWindow.
        /// </summary>
        public bool? ShowDialog(CleaningReportWindowVM viewModel)
        {
            var dialog = new CleaningReportsWindow
                         {
                             Owner = viewModel.ParentWindow,
                             DataContext = viewModel,
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             ShowInTaskbar = false
                         };

            // Assigned before the blocking ShowDialog call, so the view model holds the dialog
            // while it is open.
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
