/*
 * Runs Action on a background thread once the window has loaded and closes the window when the
 * work ends. The window closes whether Action completed or threw, because the completion handler
 * does not inspect the error.
 */
using System.ComponentModel;
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class WaitWindowVM : ClosableVM
    {
        private readonly BackgroundWorker _worker;
        public string Message { get; set; }
        public System.Action Action { get; set; }

        public WaitWindowVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());

            _worker = new BackgroundWorker { WorkerReportsProgress = true };
            _worker.DoWork += worker_DoWork;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);

            _worker.RunWorkerAsync();
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CloseCommand.Execute(null);
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread, so Action must be set before the window loads and must not
            // touch UI objects directly.
            Action.Invoke();
        }

    }
}
