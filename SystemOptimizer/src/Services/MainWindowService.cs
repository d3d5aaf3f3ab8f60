/*
 * Fills the main window's view model with per-module scan results, overall PC health, license type
 * and a system summary. It can also start a scan shortly after the window loads. FillForm and
 * OnWindowLoaded re-enter themselves on the UI thread before doing any work. FillForm runs its
 * steps in a fixed order: module info sets each module's health and the shared issue total, and PC
 * health is then derived from those module states. The report and clean buttons are enabled only
 * from both results.
 */
using intfs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using frc;
using GalaSoft.MvvmLight.Threading;
using Microsoft.VisualBasic.Devices;
using Microsoft.Win32;
using rf;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.ViewModel;

namespace SystemOptimizer.Services
{
    public class MainWindowService
    {
        /// <summary>
        /// Created only when auto-scan is on, and cleared after its first tick.
        /// </summary>
        private Timer _startScanTimer;
        private readonly MainWindowVM _mainWindowVM;
        /// <summary>
        /// Sum of module issue counts from the last FillForm; it is reset there before the modules
        /// add to it.
        /// </summary>
        private int _totalIssues;

        public MainWindowService(MainWindowVM mainWindowVM)
        {
            _mainWindowVM = mainWindowVM;
        }

        public int TotalIssues
        {
            get { return _totalIssues; }
        }

        public void OnWindowLoaded(bool changethread = true)
        {
            if (changethread)
            {
                // DispatcherHelper runs the call at once when already on the UI thread and posts
                // it there otherwise; the false argument stops the re-entered call from
                // dispatching again.
                DispatcherHelper.CheckBeginInvokeOnUI(() => OnWindowLoaded(false));
                return;
            }

            CheckAutoScanOption();
        }

        public void FillForm(bool changethread = true)
        {
            if (changethread)
            {
                DispatcherHelper.CheckBeginInvokeOnUI(() => FillForm(false));
                return;
            }

            // Reset first, since SetModuleInfo only adds to this total.
            _totalIssues = 0;
            SetModulesInfo();
            SetPCHealth();
            SetLicenseType();
            SetSystemInformation();
            CheckControls();
        }

        private void CheckControls()
        {
            // For example, three modules reporting 0 issues give a total of 0, which disables both
            // buttons even when health is known.
            if (_mainWindowVM.PCHealth.State == PCHealthState.Unknown
                || _totalIssues < 1)
            {
                _mainWindowVM.CanShowReport = false;
                _mainWindowVM.CanStartClean = false;
            }
            else
            {
                _mainWindowVM.CanShowReport = true;
                _mainWindowVM.CanStartClean = true;
            }
        }

        private void SetLicenseType()
        {
            RegEngineService.SetLicenseTypeToMainForm(_mainWindowVM);
        }

        private void SetPCHealth()
        {
            _mainWindowVM.PCHealth.State = GetPCHealth();
        }

        private void SetModulesInfo()
        {
            SetModuleInfo(ModuleType.RegistryFixer);
            SetModuleInfo(ModuleType.DiskCleaner);
            SetModuleInfo(ModuleType.PrivacySweeper);
        }

        private void SetModuleInfo(ModuleType moduleType)
        {
            var moduleInfo = new ModuleInfo2(moduleType);
            var issueCount = (int)moduleInfo.GetModuleParamValue(ModuleParam.IssuesCount);
            // The issue count is read a second time and mapped to a health state; see
            // GetHealthForModule for the bands.
            var healthState = GetHealthForModule((int)moduleInfo.GetModuleParamValue(ModuleParam.IssuesCount));
            var moduleLastScan = moduleInfo.LastScan;
            // The registry fixer shows its own assembly's version, while disk cleaner and privacy
            // sweeper both show the FileRegistryCleaner assembly's, formatted as Major.Minor.
            var regVersion = typeof(RegistryFixer).Assembly.GetName().Version;
            var frcVersion = typeof(FileRegistryCleaner).Assembly.GetName().Version;

            switch (moduleInfo.ModuleType)
            {
                case ModuleType.RegistryFixer:
                    _mainWindowVM.RegistryFixerModuleInfo.ModuleVersion = string.Format("{0}.{1}", regVersion.Major, regVersion.Minor);
                    _mainWindowVM.RegistryFixerModuleInfo.ModuleHealth.State = healthState;
                    _mainWindowVM.RegistryFixerModuleInfo.FoundIssuesCount = issueCount;
                    _mainWindowVM.RegistryFixerModuleInfo.LastScan = moduleLastScan;
                    break;
                case ModuleType.DiskCleaner:
                    _mainWindowVM.DiskCleanerModuleInfo.ModuleVersion = string.Format("{0}.{1}", frcVersion.Major, frcVersion.Minor);
                    _mainWindowVM.DiskCleanerModuleInfo.ModuleHealth.State = healthState;
                    _mainWindowVM.DiskCleanerModuleInfo.FoundIssuesCount = issueCount;
                    _mainWindowVM.DiskCleanerModuleInfo.LastScan = moduleLastScan;
                    break;
                case ModuleType.PrivacySweeper:
                    _mainWindowVM.PrivacySweeperModuleInfo.ModuleVersion = string.Format("{0}.{1}", frcVersion.Major, frcVersion.Minor);
                    _mainWindowVM.PrivacySweeperModuleInfo.ModuleHealth.State = healthState;
                    _mainWindowVM.PrivacySweeperModuleInfo.FoundIssuesCount = issueCount;
                    _mainWindowVM.PrivacySweeperModuleInfo.LastScan = moduleLastScan;
                    break;
            }

            // A count of -1, which GetHealthForModule maps to Unknown, adds nothing to the total,
            // though the view model above still receives -1.
            if (issueCount == -1)
            {
                issueCount = 0;
            }

            _totalIssues += issueCount;
        }

        private void SetSystemInformation()
        {
            var systemProduct = new ComputerInfo().OSFullName;
            var processorInfo = GetProcessorString();
            var ram = GetRAMCount();
            _mainWindowVM.SystemInformation = systemProduct + ", " + processorInfo + ", " + ram;
        }

        #region Inner Implementation

        private PCHealthState GetPCHealth()
        {
            var regFixerHealth = _mainWindowVM.RegistryFixerModuleInfo.ModuleHealth.State;
            var diskCleanerHealth = _mainWindowVM.DiskCleanerModuleInfo.ModuleHealth.State;
            var privacySweeperHealth = _mainWindowVM.PrivacySweeperModuleInfo.ModuleHealth.State;
            // PC health is the lowest numeric health value of the three modules, so the result
            // depends on the PCHealthState enum's numeric order.
            var pcHealth = (PCHealthState) Math.Min((int) regFixerHealth, (int) diskCleanerHealth);
            pcHealth = (PCHealthState) Math.Min((int) pcHealth, (int) privacySweeperHealth);
            return pcHealth;
        }

        private static string GetProcessorString()
        {
            // The CoreWord resource is used as a format string with the processor count as its
            // argument, and the result is wrapped in parentheses.
            var cores = " (" + string.Format(System.Windows.Application.Current.FindResource("MainWindow_CoreWord") as string, Environment.ProcessorCount) + ")";
            return GetProcessorDescription() + cores;
        }

        private static string GetProcessorDescription()
        {
            var root = Registry.LocalMachine;
            // Reads the name of the first processor only.
            root = root.OpenSubKey("HARDWARE\\DESCRIPTION\\System\\CentralProcessor\\0");
            var processorInfo = (string) root.GetValue("ProcessorNameString");
            root.Close();
            return processorInfo;
        }

        private static string GetRAMCount()
        {
            var total = new ComputerInfo().TotalPhysicalMemory;
            // TotalPhysicalMemory is in bytes, and two integer divisions by 1024 give whole
            // megabytes, so 8589934592 becomes 8192.
            return string.Format("{0} {1} {2}", (total / 1024 / 1024), System.Windows.Application.Current.FindResource("CommonResources_Mb") as string, System.Windows.Application.Current.FindResource("MainWindow_RamWord") as string);
        }

        private static PCHealthState GetHealthForModule(int issueCount)
        {
            var healthState = PCHealthState.Unknown;

            if (issueCount < 0)
            {
                return PCHealthState.Unknown;
            }

            // The bands are 0 to 10 Strong, 11 to 50 Weak and above 50 Poor; negatives were
            // already returned as Unknown.
            if (issueCount > -1 && issueCount <= 10)
            {
                healthState = PCHealthState.Strong;
            }
            else if (issueCount <= 50)
            {
                healthState = PCHealthState.Weak;
            }
            else
            {
                healthState = PCHealthState.Poor;
            }

            return healthState;
        }

        private void CheckAutoScanOption()
        {
            if (Options.StartScanOnProgramStart())
            {
                // The scan starts about 500 ms later on the UI thread, where this WinForms timer
                // raises Tick.
                _startScanTimer = new Timer();
                _startScanTimer.Interval = 500;
                _startScanTimer.Enabled = true;
                _startScanTimer.Tick += startAutoScan;
            }
        }

        private void startAutoScan(object sender, EventArgs e)
        {
            // The timer is stopped and dropped before scanning, so Tick fires only once.
            _startScanTimer.Stop();
            _startScanTimer.Enabled = false;
            _startScanTimer = null;
            _mainWindowVM.StartScan();
        }
        #endregion
    }
}
