/*
 * Shows the report window modally, by default for ModuleType.Total. When no parent window is
 * given, the application's main window becomes both the view model's ParentWindow and the report's
 * owner.
 */
using System.Windows;
using intfs;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Windows;

namespace SystemOptimizer.Services
{
    public class ReportDialogService : IDialogService<ReportWindowVM>
    {
        public bool? ShowDialog()
        {
            var model = new ReportWindowVM(ModuleType.Total);
            return ShowDialog(model);
        }

        public bool? ShowDialog(ReportWindowVM viewModel)
        {
            if (viewModel.ParentWindow == null)
            {
                // The fallback is written into the view model, so later code sees the main window
                // as the parent; if MainWindow is also null, the dialog has no owner.
                viewModel.ParentWindow = Application.Current.MainWindow;
            }

            var dialog = new ReportWindow
                         {
                             DataContext = viewModel, 
                             WindowStartupLocation = WindowStartupLocation.CenterScreen, 
                             Owner = viewModel.ParentWindow != null ? 
                             viewModel.ParentWindow : Application.Current.MainWindow,
                             ShowInTaskbar = false
                         };
            viewModel.OwnerWindow = dialog;
            return dialog.ShowDialog();
        }

        public bool? ShowDialog(Window parentWindow)
        {
            var model = new ReportWindowVM(ModuleType.Total);
            model.ParentWindow = parentWindow;
            return ShowDialog(model);
        }
    }
}
