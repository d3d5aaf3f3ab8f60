/*
 * Drives one cleaning run for the scan window. StartClean reuses a single instance, clears the
 * window, marks the main window as cleaning and starts the Cleaner with this instance as its
 * callback. As items are fixed, running totals kept in a CleaningSummaryReportVM are pushed to the
 * window, and issues are merged into one row per module and category. When the Cleaner reports the
 * end or a stop, Finish saves a report, refreshes the main window and shows the finished alert.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SystemOptimizer.Helpers;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;
using SystemOptimizer.Logic.Cleaner;
using SystemOptimizer.Services;
using SystemOptimizer.ViewModel;
using intfs;

namespace SystemOptimizer.ViewModelController
{
    /// <summary>
    /// Runs the Cleaner for the scan window in its Cleaning mode: the window lists what was cleaned,
    /// and at the end the cleaning report is saved and the cleaning-finished alert shown.
    /// </summary>
    public class CleanWindowService : BaseScanWindowService, ICleanerCallback
    {
        /// <summary>
        /// One shared instance serves every run; StartClean points it at the new window before
        /// starting.
        /// </summary>
        private static CleanWindowService _sInstance;

        private CleaningSummaryReportVM _summary;

        private CleanWindowService()
        {
        }

        public static void StartClean(ScanWindowVM viewModel, List<ModuleInfo2> moduleInfos)
        {
            if (_sInstance == null)
                _sInstance = new CleanWindowService();

            _sInstance.ViewModel = viewModel;
            // Runs on the caller's thread, so StartClean must be called from the UI thread; it
            // also gives the run a new, empty summary.
            _sInstance.ClearAllValues();

            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.Cleaning;

            Analytics.AddEvent(EventTypes.CleaningStarting, 0, null);

            // Set back to true in Finish once the run ends.
            Options.CanBeKilled = false;
            Cleaner.Start(_sInstance, moduleInfos);
        }

        public static void StopClean()
        {
            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.None;
            // The stop is logged here, which is why CleanupStopped logs nothing itself.
            Analytics.AddEvent(EventTypes.CleaningFinished, (int) FinishedParams.ByPressingStop, null);

            Cleaner.Stop();
        }

        protected override void ClearAllValues()
        {
            base.ClearAllValues();
            _summary = new CleaningSummaryReportVM();
        }

        #region ICleanerCallback

        public void IssueFixed(ModuleType moduleType, string strCategory, long size)
        {
            switch (moduleType)
            {
                case ModuleType.RegistryFixer:
                    // Counters grow on the worker's thread, and only their new values are sent to
                    // the UI. For example, after two registry fixes of 1000 bytes in all, a
                    // 4096-byte fix makes the count 3 and the size 5096.
                    SetModuleIssuesCount(moduleType, (int) ++_summary.RegistryFixerIssuesCount);
                    SetModuleSize(moduleType, _summary.RegistryFixerSize += size);
                    break;
                case ModuleType.DiskCleaner:
                    SetModuleIssuesCount(moduleType, (int) ++_summary.DiskCleanerIssuesCount);
                    SetModuleSize(moduleType, _summary.DiskCleanerSize += size);
                    break;
                case ModuleType.PrivacySweeper:
                    SetModuleIssuesCount(moduleType, (int) ++_summary.PrivacySweeperIssuesCount);
                    SetModuleSize(moduleType, _summary.PrivacySweeperSize += size);
                    break;
            }
            SetTotalIssuesCount((int) ++_summary.TotalIssuesCount);
            SetTotalSize(_summary.TotalSize += size);

            OnUI(() =>
                {
                    // The first fix in a module and category adds a row with one issue; each later
                    // fix raises that row's count and size and recomputes its problem level.
                    IssueInfoVM issue = ViewModel.Issues.FirstOrDefault(x => x.ModuleType == moduleType && x.CategoryTitle == strCategory);
                    if (issue == null)
                    {
                        ViewModel.Issues.Add(CreateIssueInfoVM(moduleType, strCategory, size, 1));
                        return;
                    }
                    issue.IssuesFound++;
                    issue.Size += size;
                    issue.ProblemLevel = ProblemLevelDeterminer.GetProblemLevel(ProblemLevelDeterminer.Domain.ForCategory, issue.IssuesFound, issue.Size);
                });
        }

        public void IssueFixedError(ModuleType moduleType, string strCategory)
        {
            // Failures are only flagged in the summary; they add nothing to the counts or sizes.
            _summary.HasUndeletedObjects = true;
        }

        public void CleanupFinished()
        {
            Analytics.AddEvent(EventTypes.CleaningFinished, (int) FinishedParams.CompletellyFinished, null);
            Finish();
        }

        public void CleanupStopped()
        {
            Finish();
        }

        #endregion

        /// <summary>
        /// Saves the report of what was cleaned, refreshes the main window, closes the scan window
        /// and shows the cleaning-finished alert.
        /// </summary>
        private void Finish()
        {
            Options.CanBeKilled = true;
            App.MainWindowVm.PCHealth.CurrentAction = OptimizerAction.None;

            SetPreScanState();
            // Copied to locals because the lambda runs later on the UI thread, by which time a new
            // StartClean could have replaced ViewModel and _summary.
            ScanWindowVM viewModel = ViewModel;
            CleaningSummaryReportVM summary = _summary;
            OnUI(() =>
                {
                    var report = new CleaningReportVM {ReportDate = DateTime.Now};
                    // Any issue not from RegistryFixer or DiskCleaner is filed under
                    // PrivacySweeperItems.
                    foreach (IssueInfoVM issue in viewModel.Issues)
                    {
                        if (issue.ModuleType == ModuleType.RegistryFixer)
                            report.RegistryFixerItems.Add(issue);
                        else if (issue.ModuleType == ModuleType.DiskCleaner)
                            report.DiskCleanerItems.Add(issue);
                        else
                            report.PrivacySweeperItems.Add(issue);
                    }
                    report.Serialize();

                    viewModel.MainWindow.Service.FillForm(true);
                    viewModel.CloseCommand.Execute(null);

                    var alertVM = new CleaningFinishedAlertWindowVM {ParentWindow = viewModel.ParentWindow, SummaryReport = summary};
                    // The alert is modal, so this queued UI action does not end until the alert is
                    // closed.
                    new CleaningFinishedAlertDialogService().ShowDialog(alertVM);
                });
        }
    }
}
