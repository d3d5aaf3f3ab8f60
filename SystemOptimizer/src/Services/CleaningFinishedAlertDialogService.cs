/*
 * Shows the cleaning-finished alert modally, owned by the view model's ParentWindow and centred on
 * screen. The parameterless overload starts from a new, empty view model.
 */
using System.Windows;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class CleaningFinishedAlertDialogService : IDialogService<CleaningFinishedAlertWindowVM>
    {
        public bool? ShowDialog()
        {
            var viewModel = new CleaningFinishedAlertWindowVM();
            return ShowDialog(viewModel);
        }

        /// <summary>
        /// Shows the cleaning-finished alert modally over ParentWindow and returns the dialog's result.
        /// </summary>
        public bool? ShowDialog(CleaningFinishedAlertWindowVM viewModel)
        {
            var dialog = new CleaningFinishedAlertWindow
                         {
                             DataContext = viewModel,
                             WindowStartupLocation = WindowStartupLocation.CenterScreen,
                             Owner = viewModel.ParentWindow,
                             ShowInTaskbar = false
                         };
            // Must come before ShowDialog, which does not return until the alert is closed; set
            // afterwards, the view model would never see the open window.
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }
    }
}
