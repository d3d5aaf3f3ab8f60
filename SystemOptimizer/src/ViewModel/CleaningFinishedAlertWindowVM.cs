/*
 * Backs the cleaning-finished alert: the inherited close button is hidden, and closing closes only
 * this window.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class CleaningFinishedAlertWindowVM : ClosableVM
    {
        private CleaningSummaryReportVM _summaryReport;

        public CleaningFinishedAlertWindowVM()
        {
            CloseButtonVisibility = Visibility.Collapsed;
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());

            // Created up front, so bindings to SummaryReport start with an object rather than
            // null.
            SummaryReport = new CleaningSummaryReportVM();
        }

        public CleaningSummaryReportVM SummaryReport
        {
            get { return _summaryReport; }
            set
            {
                _summaryReport = value;
                RaisePropertyChanged(() => SummaryReport);
            }
        }
    }
}
