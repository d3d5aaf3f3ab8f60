/*
 * Base for the services that feed a scan or cleaning run into a ScanWindowVM. A subclass sets
 * ViewModel, calls ClearAllValues, and passes itself to a worker as its callback. Each progress
 * method, called from the worker's thread, queues its change through OnUI, so the bound properties
 * change on the UI thread. SetPreScanState restores the buttons when a run ends, and
 * CreateIssueInfoVM builds issue rows with their problem level.
 */
using System;
using GalaSoft.MvvmLight.Threading;
using SystemOptimizer.Helpers;
using SystemOptimizer.ViewModel;
using intfs;

namespace SystemOptimizer.ViewModelController
{
    /// <summary>
    /// Shows a scan's or a cleaning's progress in the scan window. The workers call in from their
    /// own thread, so every value is set on the UI thread.
    /// </summary>
    public abstract class BaseScanWindowService
    {
        public ScanWindowVM ViewModel { get; set; }

        /// <summary>
        /// Empties the window before a run; called on the UI thread.
        /// </summary>
        protected virtual void ClearAllValues()
        {
            // Touches the view model directly rather than through OnUI, so the caller must already
            // be on the UI thread.
            ViewModel.Issues.Clear();
            ViewModel.ProcessInfo.CurrentModuleType = ModuleType.None;
            ViewModel.ProcessInfo.CurrentOperatonTitle = string.Empty;
            ViewModel.ProcessInfo.ModuleProgress = 0;
            ViewModel.ProcessInfo.TotalProgress = 0;
            ScanSummaryReportVM summary = ViewModel.SummaryReport;
            // The chained assignments zero all four counts, then all four sizes, so no figure from
            // a previous run survives.
            summary.RegistryFixerIssuesCount = summary.DiskCleanerIssuesCount = summary.PrivacySweeperIssuesCount = summary.TotalIssuesCount = 0;
            summary.RegistryFixerSize = summary.DiskCleanerSize = summary.PrivacySweeperSize = summary.TotalSize = 0;
        }

        /// <summary>
        /// Start on, Stop off, as before a run.
        /// </summary>
        protected void SetPreScanState()
        {
            OnUI(() =>
                {
                    ViewModel.StartButtonEnabled = true;
                    ViewModel.StopButtonEnabled = false;
                });
        }

        /// <summary>
        /// A row of the issue list; with no issues (issuesCount 0) it has no problem level.
        /// </summary>
        protected IssueInfoVM CreateIssueInfoVM(ModuleType moduleType, string categoryName, long size, int issuesCount)
        {
            // ProblemLevelDeterminer is asked only for rows that have issues; a category with 0
            // issues gets ProblemLevel.None whatever its size.
            ProblemLevel problemLevel = issuesCount > 0
                ? ProblemLevelDeterminer.GetProblemLevel(ProblemLevelDeterminer.Domain.ForCategory, issuesCount, size)
                : ProblemLevel.None;
            return new IssueInfoVM(moduleType, categoryName, size, problemLevel);
        }

        protected void OnUI(Action action)
        {
            // MvvmLight runs the action at once when already on the UI thread, and otherwise posts
            // it to the dispatcher without waiting. Worker calls therefore return immediately, and
            // their updates run in the order they were queued.
            DispatcherHelper.CheckBeginInvokeOnUI(action);
        }

        #region Progress (IScannerCallback, ICleanerCallback)

        public void SetTotalProgress(int progress)
        {
            // The lambda captures this call's progress value, so each queued update applies the
            // value it was given even when later calls follow quickly.
            OnUI(() => ViewModel.ProcessInfo.TotalProgress = progress);
        }

        public void SetModuleProgress(int progress)
        {
            OnUI(() => ViewModel.ProcessInfo.ModuleProgress = progress);
        }

        public void ChangeModule(ModuleType moduleType)
        {
            OnUI(() => ViewModel.ProcessInfo.CurrentModuleType = moduleType);
        }

        public void ChangeOperation(string moduleOperation)
        {
            OnUI(() => ViewModel.ProcessInfo.CurrentOperatonTitle = moduleOperation);
        }

        public void SetModuleIssuesCount(ModuleType mt, int issuesCnt)
        {
            OnUI(() =>
                {
                    // Only the three cleaner modules have a summary field; any other module type,
                    // such as None, is ignored.
                    switch (mt)
                    {
                        case ModuleType.RegistryFixer:
                            ViewModel.SummaryReport.RegistryFixerIssuesCount = issuesCnt;
                            break;
                        case ModuleType.DiskCleaner:
                            ViewModel.SummaryReport.DiskCleanerIssuesCount = issuesCnt;
                            break;
                        case ModuleType.PrivacySweeper:
                            ViewModel.SummaryReport.PrivacySweeperIssuesCount = issuesCnt;
                            break;
                    }
                });
        }

        public void SetModuleSize(ModuleType mt, long size)
        {
            OnUI(() =>
                {
                    switch (mt)
                    {
                        case ModuleType.RegistryFixer:
                            ViewModel.SummaryReport.RegistryFixerSize = size;
                            break;
                        case ModuleType.DiskCleaner:
                            ViewModel.SummaryReport.DiskCleanerSize = size;
                            break;
                        case ModuleType.PrivacySweeper:
                            ViewModel.SummaryReport.PrivacySweeperSize = size;
                            break;
                    }
                });
        }

        public void SetTotalIssuesCount(int issuesCnt)
        {
            OnUI(() => ViewModel.SummaryReport.TotalIssuesCount = issuesCnt);
        }

        public void SetTotalSize(long size)
        {
            OnUI(() => ViewModel.SummaryReport.TotalSize = size);
        }

        #endregion
    }
}
