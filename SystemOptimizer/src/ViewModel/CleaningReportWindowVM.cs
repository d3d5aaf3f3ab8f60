/*
 * Backs the cleaning report window. At construction it loads every .crb report from the
 * CleaningReport folder beside the executable, newest first, with all reports checked and the
 * newest selected. A tri-state select-all flag and the per-report IsChecked values drive each
 * other, and the _process flag stops the two handlers from feeding back into one another. The
 * delete command is enabled while any report is checked; it asks for confirmation, then drops each
 * checked report from the list and calls its Remove.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using SystemOptimizer.Services;
using Application = System.Windows.Forms.Application;

namespace SystemOptimizer.ViewModel
{
    public class CleaningReportWindowVM : ClosableVM
    {
        private bool? _isAllChecked;
        private bool _process;
        private Visibility _reportSectionVisibility;
        private CleaningReportVM _selectedReport;

        public CleaningReportWindowVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());

            // Enabled only while at least one report's IsChecked is true; a null or false value
            // does not count.
            DeleteCleaningReport = new RelayCommand(deleteSelectedReports,
                                                    () =>
                                                    Reports.Any(
                                                        x => x.IsChecked != null && (bool)x.IsChecked));
            ReportSectionVisibility = Visibility.Collapsed;
            Reports = new ObservableCollection<CleaningReportVM>();

            LoadData();
        }

        public RelayCommand<RoutedEventArgs> SelectAllReports { get; set; }
        public System.Windows.Input.ICommand DeleteCleaningReport { get; set; }
        public RelayCommand<SelectionChangedEventArgs> ShowSelectedReport { get; set; }
        public ObservableCollection<CleaningReportVM> Reports { get; set; }

        public CleaningReportVM SelectedReport
        {
            get { return _selectedReport; }
            set
            {
                _selectedReport = value;
                // The report details section is hidden whenever nothing is selected, e.g. after
                // the last report is deleted or when the folder holds no reports.
                ReportSectionVisibility = _selectedReport == null ? Visibility.Collapsed : Visibility.Visible;
                RaisePropertyChanged(() => SelectedReport);
            }
        }

        public Visibility ReportSectionVisibility
        {
            get { return _reportSectionVisibility; }
            set
            {
                _reportSectionVisibility = value;
                RaisePropertyChanged(() => ReportSectionVisibility);
            }
        }

        public bool? IsAllChecked
        {
            get { return _isAllChecked; }
            set
            {
                _isAllChecked = value;
                // A null value means a mixed state set by backup_PropertyChanged and is not pushed
                // down. Setting _process first makes backup_PropertyChanged ignore the IsChecked
                // changes raised by this loop, so checking all does not recompute the flag once
                // per report.
                if (_isAllChecked != null && !_process)
                {
                    _process = true;
                    foreach (CleaningReportVM report in Reports)
                    {
                        report.IsChecked = _isAllChecked;
                    }
                    _process = false;
                }
                RaisePropertyChanged(() => IsAllChecked);
            }
        }

        private void deleteSelectedReports()
        {
            var dialog = new MessageBoxDialogService();
            bool? result =
                dialog.ShowDialog(
                    System.Windows.Application.Current.FindResource("CommonResources_FileDeletingDialogTitle").ToString(),
                    System.Windows.Application.Current.FindResource("ReportWindow_ReportsDeletingReguest").ToString(),
                    OwnerWindow, MessageBoxWindowVM.MessageBoxButtons.YesNo);
            if (result != null && (bool)result)
            {
                // Checked reports are copied to a list first because Reports is changed inside the
                // loop. A deleted selection moves to the first other report; if that one is also
                // checked, its own turn moves the selection again, and the last deletion leaves it
                // null.
                var backups = Reports.Where(x => x.IsChecked != null && (bool)x.IsChecked).ToList();
                foreach (CleaningReportVM backup in backups)
                {
                    if (backup == SelectedReport)
                    {
                        SelectedReport = Reports.FirstOrDefault(x => x != backup);
                    }
                    Reports.Remove(backup);
                    backup.Remove();
                }
            }
        }

        private void LoadData()
        {
            var backups = new ObservableCollection<CleaningReportVM>();
            string folderPath = Path.GetDirectoryName(Application.ExecutablePath) + "\\CleaningReport";

            if (Directory.Exists(folderPath))
            {
                foreach (string path in Directory.GetFiles(folderPath))
                {
                    CleaningReportVM backupVM = new CleaningReportVM(path);
                    // Files whose name gives no date or whose extension is not .crb leave FilePath
                    // unset and are skipped.
                    if (backupVM.FilePath != null)
                    {
                        backupVM.Deserialize();
                        backupVM.IsChecked = true;
                        backups.Add(backupVM);
                        // Subscribed after IsChecked is set to true, so the initial check does not
                        // run the handler.
                        backupVM.PropertyChanged += backup_PropertyChanged;
                    }
                }
            }

            Reports = new ObservableCollection<CleaningReportVM>(backups.OrderByDescending(x => x.ReportDate));
            IsAllChecked = true;
            SelectedReport = Reports.FirstOrDefault();
        }

        private void backup_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" && !_process)
            {
                _process = true;
                // Recomputes the select-all flag from every report, e.g. two checked and one
                // unchecked give null. _process stops the IsAllChecked setter from writing the
                // value back to the reports.
                if (Reports.All(x => x.IsChecked != null && (bool)x.IsChecked))
                {
                    IsAllChecked = true;
                }
                else if (Reports.All(x => x.IsChecked != null && !(bool)x.IsChecked))
                {
                    IsAllChecked = false;
                }
                else
                {
                    IsAllChecked = null;
                }
                _process = false;
            }
        }
    }
}
