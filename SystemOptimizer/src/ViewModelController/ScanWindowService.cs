/*
 * Drives a scan from the UI. StartScan lazily creates the single instance, binds it to a scan
 * window view model, resets its state and hands it to Scanner as the callback. The scanner reports
 * findings through AddNewIssue, which re-posts itself to the UI thread and either adds a row or
 * folds the finding into the last one. ScanFinished and ScanStopped restore the idle state, refill
 * the main form and, on the UI thread, close the scan window and show an alert.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using SystemOptimizer.Helpers;
using SystemOptimizer.Logic.Cleaner;
using SystemOptimizer.Logic.Scanner;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.ViewModel;
using intfs;

namespace SystemOptimizer.ViewModelController
{
    public class ScanWindowService : BaseScanWindowService, IScannerCallback
    {
        #region Singletone

        private static ScanWindowService _sInstance;

        private ScanWindowService()
        {
        }

        #endregion

        #region Static methods

        /// <summary>
        ///     Start scann
        /// </summary>
        /// <param name="viewModel"></param>
        public static void StartScan(ScanWindowVM viewModel)
        {
            if (_sInstance == null)
                _sInstance = new ScanWindowService();

            _sInstance.ViewModel = viewModel;
            // Reset on every start, so the previous scan's last category cannot merge into this
            // scan's first row.
            _sInstance.ClearAllValues();

            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.Scaning;

            Analytics.AddEvent(EventTypes.ScanningStarted, 0, null);

            // Stays false for the whole scan; ScanFinished and ScanStopped set it back to true.
            Options.CanBeKilled = false;
            Scanner.Start(_sInstance);
        }

        public static void StopScan()
        {
            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.None;
            // StopScan logs the finish here; ScanStopped logs nothing further.
            Analytics.AddEvent(EventTypes.ScanningFinished, (int) FinishedParams.ByPressingStop, null);

            Scanner.Stop();
        }

        #endregion

        #region Overriden methods

        private ModuleType _lastModuleType;
        private string _lastCategoryName;

        protected override void ClearAllValues()
        {
            base.ClearAllValues();

            _lastModuleType = ModuleType.None;
            _lastCategoryName = string.Empty;
        }

        #endregion

        #region IScannerCallback

        public void ScanFinished()
        {
            Options.CanBeKilled = true;
            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.None;

            Analytics.AddEvent(EventTypes.ScanningFinished, (int) FinishedParams.CompletellyFinished, null);

            SetPreScanState();
            ViewModel.MainWindow.Service.FillForm(true);

            ShowAlertWindowAsync();
        }

        protected void ShowAlertWindowAsync()
        {
            // BeginInvoke returns at once, and the windows are created on the UI thread even when
            // the scanner calls from another thread.
            DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() =>
                {
                    ViewModel.CloseCommand.Execute(null);

                    // Issues counts rows, not findings, so a single row holding many merged
                    // findings still leads to the results alert.
                    if (ViewModel.Issues.Count == 0)
                    {
                        var vm = new NoIssuesFoundWindowVM
                            {
                                ParentWindow = ViewModel.ParentWindow
                            };
                        var dlg = new NoIssuesFoundDialogService();
                        dlg.ShowDialog(vm);

                        return;
                    }

                    var scanningResultAlertVM = new ScanningResultAlertVM{ParentWindow = ViewModel.ParentWindow};
                    var scanResultAlertDialogService = new ScanResultAlertDialogService();
                    scanResultAlertDialogService.ShowDialog(scanningResultAlertVM);
            }));
        }

        /// <summary>
        ///     Stop scan, close window
        /// </summary>
        public void ScanStopped()
        {
            Options.CanBeKilled = true;
            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.None;

            SetPreScanState();
            ViewModel.MainWindow.Service.FillForm(true);

            ShowAlertWindowAsync();
        }

        /// <summary>
        ///     Add Info about Threat to Model in UIThread
        /// </summary>
        /// <param name="moduleType"></param>
        /// <param name="categoryName"></param>
        /// <param name="size"></param>
        public int AddNewIssue(ModuleType moduleType = ModuleType.None, string categoryName = "", long size = 0, bool checkthread = true)
        {
            if (checkthread)
            {
                // This call only queues a copy of itself with checkthread false and returns 0. The
                // queued call does the work, so ViewModel.Issues changes only on the UI thread.
                DispatcherHelper.UIDispatcher.BeginInvoke(new Action(() => AddNewIssue(moduleType, categoryName, size, false)));
                return 0;
            }

            // Merging relies on findings arriving grouped. Calls A/"Temp", A/"Temp", B/"Temp" give
            // two rows, the first absorbing the second call; an empty category name never merges.
            if (moduleType == _lastModuleType && categoryName.Equals(_lastCategoryName) && categoryName.Length > 0)
            {
                var moduleName = ModuleInfoHelper.GetModuleName(_lastModuleType);

                IssueInfoVM last = ViewModel.Issues.Last();
                last.IssuesFound = last.IssuesFound + 1;
                last.Size += size;
                // After each merge, the problem level is recomputed from the running count and
                // total size.
                last.ProblemLevel = ProblemLevelDeterminer.GetProblemLevel(ProblemLevelDeterminer.Domain.ForCategory, last.IssuesFound, last.Size);
            }
            else
            {
                _lastModuleType = moduleType;
                _lastCategoryName = categoryName;

                int Valid = 1;
                // A negative size marks the row invalid (0) rather than valid (1); the size itself
                // is passed on unchanged.
                if (size < 0)
                    Valid = 0;

                IssueInfoVM newIssue = CreateIssueInfoVM(moduleType, categoryName, size, Valid);

                ViewModel.Issues.Add(newIssue);
            }
            return 0;
        }

        #endregion
    }
}
