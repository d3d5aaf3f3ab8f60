/*
 * Drives the main window of the optimizer. It builds the health and per-module view models,
 * exposes the menu and tray commands, and, once the window has loaded, wires the tray icon and
 * starts the background jobs. A BackgroundWorker checks the license off the UI thread. Back on the
 * UI thread, the result decides whether to retry, nag about an unregistered copy, or show expiry
 * dialogs. Windows Forms timers repeat the issue balloon, the unregistered balloon and the
 * scheduled scan. Scans, cleans and dialogs all close the windows owned by the main window before
 * showing the new one.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using GalaSoft.MvvmLight.Messaging;
using intfs;
using SystemOptimizer.Logic.RegEngine;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.ViewModel.Settings;
using Timer = System.Windows.Forms.Timer;
using ToolTipIcon = System.Windows.Forms.ToolTipIcon;
using System.Diagnostics;

namespace SystemOptimizer.ViewModel
{
    public class MainWindowVM : ClosableVM
    {
        #region Private members
        /// <summary>
        /// Opened through Process.Start by the three page commands near the end of the class.
        /// </summary>
        private static string SUPPORT_PAGE = "http://vendor.example/?q=support";
        private static string MANUAL_PAGE = "http://vendor.example/?q=support";
        private static string DOWNLOAD_PAGE = "http://vendor.example/?q=downloads";

		private string _systemInformation;
        private MainWindowService _mainWindowService;
        private bool _canStartClean;
        private bool _canShowReport;
        /// <summary>
        /// Holds the current scheduled-scan timer so UpdateSheduler can stop it before building a
        /// new one, or when scheduling is turned off.
        /// </summary>
        private Timer _scheduleTimer;
        /// <summary>
        /// Re-created after each license check that reports an error; the previous one is stopped
        /// first.
        /// </summary>
        private Timer _checkLicenseTimer;
        /// <summary>
        /// The same worker is re-run by every license retry; its DoWork and RunWorkerCompleted
        /// handlers are attached once, in CheckLicense.
        /// </summary>
        private BackgroundWorker _checkLicenseWorker;

        /// <summary>
        /// Converted to milliseconds for Windows Forms timers, which take an int: 6 hours is
        /// 21,600,000, 15 minutes 900,000, one day 86,400,000 and 12 hours 43,200,000, all far
        /// below Int32.MaxValue.
        /// </summary>
        private readonly Int32 _checkIssuesInterval = (int)TimeSpan.FromHours(6).TotalMilliseconds;
        private readonly Int32 _checkLicenseRetryInterval = (int)TimeSpan.FromMinutes(15).TotalMilliseconds;
        private readonly Int32 _checkLicenseInterval = (int)TimeSpan.FromDays(1).TotalMilliseconds;
        private readonly Int32 _showUnregisteredMessageInterval = (int)TimeSpan.FromHours(12).TotalMilliseconds;
        #endregion
        public MainWindowVM(RegistrationDialogService registrationDialogService,
                            ScanDialogService scanDialogService,
                            ReportDialogService reportDialogService)
        {
            IsClosable = false;

            RegistrationState = new RegistrationVM(registrationDialogService);
            PCHealth = new PCHealthVM(scanDialogService);
            // Each PCHealthVM gets a back-reference to this view model, set right after
            // construction.
            PCHealth.MainWindow = this;

            // ModuleInfoVM's constructor creates its own IssuesVM with a private
            // ReportDialogService; the object initializer replaces it with one built on the
            // injected reportDialogService, so all three modules use the caller's report service.
            RegistryFixerModuleInfo = new ModuleInfoVM(ModuleType.RegistryFixer)
            {
                ModuleHealth = new PCHealthVM(scanDialogService),
                Issues = new IssuesVM(reportDialogService, ModuleType.RegistryFixer)
            };
            RegistryFixerModuleInfo.ModuleHealth.MainWindow = this;
            DiskCleanerModuleInfo = new ModuleInfoVM(ModuleType.DiskCleaner)
            {
                ModuleHealth = new PCHealthVM(scanDialogService),
                Issues = new IssuesVM(reportDialogService, ModuleType.DiskCleaner)
            };
            DiskCleanerModuleInfo.ModuleHealth.MainWindow = this;
            PrivacySweeperModuleInfo = new ModuleInfoVM(ModuleType.PrivacySweeper)
            {
                ModuleHealth = new PCHealthVM(scanDialogService),
                Issues = new IssuesVM(reportDialogService, ModuleType.PrivacySweeper)
            };
            PrivacySweeperModuleInfo.ModuleHealth.MainWindow = this;

            // Settings and registration view models are created once and reused, so their show
            // commands can test whether the window is already visible; the About view model is
            // rebuilt on each opening.
            SettingsWindowVM = new SettingsWindowVM();
            RegistrationWindowVM = new RegistrationWindowVM();

            //Subscribe to actions

            ShowSettingsDialog = new RelayCommand(showSettings);
            ShowRegisterDialog = new RelayCommand(showRegisterDialog);

            //Control registry issues menu commands
            //Subscribe to actions
            RunClean = new RelayCommand(startClean, canExecuteClean);

            // The CanExecute delegates read CanStartClean and CanShowReport, so setting those
            // properties is how other code enables or disables these two commands.
            ShowReport = new RelayCommand(showReport, canShowReport);

            RunScan = new RelayCommand(StartScan);
            Stop = new RelayCommand(StopAction);

            ShowUpdateDialog = new RelayCommand(showUpdateDialog);
            ShowAboutDialog = new RelayCommand(showAboutDialog);
            ShowSupportPage = new RelayCommand(showSupportPage);
            ShowManualPage = new RelayCommand(showManualPage);
            ShowDownloadPage = new RelayCommand(showDownloadPage);
            RegistrationState.PropertyChanged += RegistrationState_PropertyChanged;
        }

        /// <summary>
        /// Re-raises any change inside RegistrationState as a change of this view model's
        /// RegistrationState property, whatever the inner property name, so bindings rooted here
        /// re-read it.
        /// </summary>
        void RegistrationState_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(() => RegistrationState);
        }

        #region Properties



        public ICommand ShowSettingsDialog { get; set; }
        public ICommand ShowRegisterDialog { get; set; }
        public ICommand ShowUpdateDialog { get; set; }
        public ICommand ShowAboutDialog { get; set; }
        public ICommand ShowManualPage { get; set; }
        public ICommand ShowDownloadPage { get; set; }
        public ICommand ShowSupportPage { get; set; }

        public RegistrationVM RegistrationState { get; set; }

        public PCHealthVM PCHealth { get; set; }

        //Current submenu
        public ModuleInfoVM RegistryFixerModuleInfo { get; set; }
        public ModuleInfoVM DiskCleanerModuleInfo { get; set; }
        public ModuleInfoVM PrivacySweeperModuleInfo { get; set; }

        public SettingsWindowVM SettingsWindowVM { get; set; }
        public AboutWindowVM AboutWindowVM { get; set; }
        public RegistrationWindowVM RegistrationWindowVM { get; set; }
        public SplashWindowVM SplashWindowVM { get; set; }

        public string SystemInformation
        {
            get { return _systemInformation; }
            set
            {
                _systemInformation = value;
                RaisePropertyChanged(() => SystemInformation);
            }
        }

        public MainWindowService Service
        {
            get
            {
                // Created lazily on first access with this view model passed in; OnWindowLoaded
                // and the issue balloon both reach it through this getter.
                if (_mainWindowService == null)
                {
                    _mainWindowService = new MainWindowService(this);
                }
                return _mainWindowService;
            }
        }

        /// <summary>
        /// The scan or clean window view model last shown, replaced by each StartScan or
        /// startClean; StopAction reads it to stop a running scan.
        /// </summary>
        protected ScanWindowVM ScanWindowVM { get; set; }

        public ICommand RunScan { get; set; }

        public ICommand Stop { get; set; }

        public RelayCommand RunClean { get; set; }

        public RelayCommand ShowReport { get; set; }

        public bool CanStartClean
        {
            get
            {
                return _canStartClean;
            }
            set
            {
                _canStartClean = value;
                RaisePropertyChanged(() => CanStartClean);
            }
        }

        public bool CanShowReport
        {
            get
            {
                return _canShowReport;
            }
            set
            {
                _canShowReport = value;
                RaisePropertyChanged(() => CanShowReport);
            }
        }

        #endregion

        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);

            // The first-run dialog appears only when Options.LaunchCount is exactly 1, before the
            // tray icon is wired.
            if (Options.LaunchCount == 1)
            {
                var firstRunWidnowVm = new FirstRunWindowVM();
                firstRunWidnowVm.ParentWindow = OwnerWindow;
                var frdService = new FirstRunDialogService();
                frdService.ShowDialog(firstRunWidnowVm);
            }

            // The tray icon gets the window and the same command objects the menus use, so tray
            // clicks behave like menu clicks; StartStopAction starts as RunScan and is swapped to
            // Stop while a scan or clean window is being shown.
            App.TrayIcon.MainWindow = OwnerWindow;
            App.TrayIcon.RegistrationState = RegistrationState;
            App.TrayIcon.ShowSettingsDialog = ShowSettingsDialog;
            App.TrayIcon.ShowRegisterDialog = ShowRegisterDialog;
            App.TrayIcon.ShowAboutDialog = ShowAboutDialog;
            App.TrayIcon.StartStopAction = RunScan;
            Application.Current.MainWindow = OwnerWindow;
            App.MainWindowVm = this;
            Options.CanBeKilled = true;
            Service.OnWindowLoaded(true);
            setParentWindows();
            // With MinimizeToTray set, the tray's show/hide toggle is called right after loading.
            if (Options.MinimizeToTray)
            {
                App.TrayIcon.ShowHideMainWindow();
            }

            // The background jobs start only after the tray icon is wired, since the issue and
            // unregistered balloons go through App.TrayIcon.
            CheckIssuesCount();
            CheckLicense();
            UpdateSheduler();
        }

        private void CheckIssuesCount()
        {
            // Shows the balloon immediately and then again on every 6-hour tick.
            var timer = new Timer();
            timer.Interval = _checkIssuesInterval;
            timer.Tick += (_, __) => { ShowIssueNotificationMessage(); };
            timer.Start();

            ShowIssueNotificationMessage();
        }

        private void CheckLicense()
        {
            // The license check runs on a worker thread in DoWork; RunWorkerCompleted is raised
            // back on the UI thread, where the balloons and dialogs are shown.
            _checkLicenseWorker = new BackgroundWorker();
            _checkLicenseWorker.DoWork += _checkLicenseWorker_DoWork;
            _checkLicenseWorker.RunWorkerCompleted += _checkLicenseWorker_RunWorkerCompleted;
            _checkLicenseWorker.RunWorkerAsync();
        }

        private void _checkLicenseWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            LicenseCheckError checkResult = (LicenseCheckError)e.Result;
            RegEngine regEngine = RegEngine.GetInstance();
            RegEngineService.SetLicenseTypeToMainForm(null);

            // Any error result schedules another check: connection and server errors retry after
            // 15 minutes, every other error after one day. NONE schedules nothing further. Each
            // completion replaces the earlier retry timer, so only one is pending.
            if (checkResult != LicenseCheckError.NONE)
            {
                if (_checkLicenseTimer != null)
                {
                    _checkLicenseTimer.Stop();
                }
                _checkLicenseTimer = new Timer();
                _checkLicenseTimer.Interval = (checkResult == LicenseCheckError.CONNECTION_ERROR || checkResult == LicenseCheckError.SERVER_ERROR)
                                                    ? _checkLicenseRetryInterval : _checkLicenseInterval;

                _checkLicenseTimer.Tick += (_, __) =>
                {
                    // Re-runs the same worker, so DoWork and this handler run again and, on
                    // another error, replace this timer.
                    _checkLicenseWorker.RunWorkerAsync();
                };
                _checkLicenseTimer.Start();
            }

            // After a connection or server error no registration message is shown, so a network
            // failure yields no unregistered or expiry notice; NONE and every other error fall
            // through to the checks below.
            if (checkResult != LicenseCheckError.CONNECTION_ERROR && checkResult != LicenseCheckError.SERVER_ERROR)
            {
                // An unregistered copy shows the balloon now and every 12 hours while it stays
                // unregistered; a tick that finds it registered stops its own timer. The return
                // skips the expiry checks.
                if (regEngine.IsUnregistered())
                {
                    var timer = new Timer();
                    timer.Interval = _showUnregisteredMessageInterval;
                    timer.Tick += (_, __) =>
                    {
                        if (RegEngine.GetInstance().IsUnregistered())
                        {
                            ShowUnregisteredMessage();
                        }
                        else
                        {
                            timer.Stop();
                        }
                    };
                    timer.Start();

                    ShowUnregisteredMessage();
                    return;
                }

                // An expired license shows the expired dialog and skips the about-to-expire check.
                if (regEngine.IsExipired())
                {
                    var licenseNotificationDialogService = new LicenseNotificationDialogService();
                    licenseNotificationDialogService.ShowDialog(new LicenseNotificationWindowVM
                    {
                        LicenseExpiredVisibility = Visibility.Visible,
                        RegistrationVM = RegistrationState,
                        ParentWindow = this.OwnerWindow
                    });

                    return;
                }

                // A null day count shows nothing; otherwise any count of 5 or fewer, including 0
                // or negative, shows the about-to-expire dialog with that number.
                var licenseExpDays = regEngine.GetLicenseExirationDayCount();
                if (licenseExpDays != null && licenseExpDays <= 5)
                {
                    var service = new LicenseNotificationDialogService();
                    service.ShowDialog(new LicenseNotificationWindowVM
                    {
                        LicenseAboutToExpireVisibility = Visibility.Visible,
                        RegistrationVM = RegistrationState,
                        ParentWindow = OwnerWindow,
                        DaysToExpire = licenseExpDays.Value
                    });
                }
            }
        }

        private void _checkLicenseWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs off the UI thread. Only registered and unregistered-but-full copies are
            // checked; any other state reports NONE without a check, which schedules no retry.
            var regEngine = RegEngine.GetInstance();
            LicenseCheckError checkResult = LicenseCheckError.NONE;
            if (regEngine.IsRegistered())
            {
                checkResult = regEngine.SetLicense(null);
            }
            else if (regEngine.IsUnregisteredButFull())
            {
                checkResult = regEngine.SetUnregButFullLicense();
            }
            e.Result = checkResult;
        }

        void UpdateSheduler()
        {
            // Rebuilds the scheduled-scan timer from Options.ScheduleInfo; called once after load
            // and again after the settings dialog returns.
            var sInfo = Options.ScheduleInfo;

            if (sInfo.IsEnable)
            {
                TimeSpan shift = new TimeSpan();
                // Indexed Monday = 0 through Sunday = 6; a daily schedule keeps all seven days
                // enabled.
                bool[] days = { true, true, true, true, true, true, true };
                if (sInfo.ScheduleFreq == Options.EScheduleFreq.EVERY_DAY)
                {
                    shift = sInfo.DailyTime.TimeOfDay;
                }
                else
                {
                    shift = sInfo.WeeklyTime.TimeOfDay;
                    days = sInfo.Days;
                }

                // Delay until the next occurrence of the scheduled time. Example: time 02:00, now
                // 14:30, so 02:00 − 14:30 + 24h = 11h30, an interval of 41,400,000 ms. A time
                // equal to now waits a full 24 hours.
                var timeLeftForJob = shift > DateTime.Now.TimeOfDay
                    ? (shift - DateTime.Now.TimeOfDay)
                    : (shift - DateTime.Now.TimeOfDay + TimeSpan.FromHours(24));

                // The earlier schedule timer is stopped, so only one runs at a time.
                _scheduleTimer?.Stop();
                _scheduleTimer = new Timer();
                _scheduleTimer.Interval = (int)timeLeftForJob.TotalMilliseconds;
                _scheduleTimer.Tick += (o, args) =>
                {
                    // After the first tick the timer repeats every 24 hours (86,400,000 ms),
                    // keeping later runs at the same time of day.
                    _scheduleTimer.Interval = (int)TimeSpan.FromHours(24).TotalMilliseconds;

                    // DayOfWeek counts Sunday as 0, so Sunday maps to 6 and Monday..Saturday
                    // (1..6) to 0..5. Example: Wednesday is 3, giving index 2. Ticks on days not
                    // selected start no scan.
                    int day = (int)DateTime.Now.DayOfWeek;
                    if (days[(day == 0) ? 6 : day - 1])
                    {
                        StartScan();
                    }

                };
                _scheduleTimer.Start();
            }
            else if (_scheduleTimer != null)
            {
                _scheduleTimer.Stop();
            }
        }

        /// <summary>
        /// NotifyIcon is shared by both balloon kinds, so each click handler unsubscribes itself
        /// and acts only when Tag still names its own balloon; a click on the issues balloon runs
        /// RunClean.
        /// </summary>
        private void checkIssuesBaloonClicked(object sender, EventArgs e)
        {
            App.TrayIcon.NotifyIcon.BalloonTipClicked -= checkIssuesBaloonClicked;
            if (App.TrayIcon.NotifyIcon.Tag.ToString() == "IssueNotification")
            {
                RunClean.Execute(null);
            }
        }

        /// <summary>
        /// Opens the registration dialog only when the clicked balloon was the unregistered one;
        /// like the issues handler, it unsubscribes itself first.
        /// </summary>
        private void checkRegisterBaloonClicked(object sender, EventArgs e)
        {
            App.TrayIcon.NotifyIcon.BalloonTipClicked -= checkRegisterBaloonClicked;
            if (App.TrayIcon.NotifyIcon.Tag.ToString() == "Unregistered")
            {
                ShowRegisterDialog.Execute(null);
            }
        }

        public void ShowUnregisteredMessage()
        {
            // Tag marks this as the latest balloon, so a still-subscribed issues handler ignores a
            // click on it. Title and text come from application resources; the timeout is 3000 ms.
            App.TrayIcon.NotifyIcon.BalloonTipClicked += checkRegisterBaloonClicked;
            App.TrayIcon.NotifyIcon.Tag = "Unregistered";
            App.TrayIcon.ShowBalloonTip((string)Application.Current.FindResource("UnregisteredVersionWindow_WindowTitle"),
                                    (string)Application.Current.FindResource("YouHaveUnregisteredCopyBallonMessage"),
                                    3000,
                                    ToolTipIcon.Warning);
        }

        public void ShowIssueNotificationMessage()
        {
            // Nothing is shown when there are no issues; otherwise the count is passed as the
            // first String.Format argument to the resource text.
            if (Service.TotalIssues > 0)
            {
                // Subscribed once, however many balloons go unclicked.
                App.TrayIcon.NotifyIcon.BalloonTipClicked -= checkIssuesBaloonClicked;
                App.TrayIcon.NotifyIcon.BalloonTipClicked += checkIssuesBaloonClicked;
                App.TrayIcon.NotifyIcon.Tag = "IssueNotification";
                App.TrayIcon.ShowBalloonTip((string)Application.Current.FindResource("ScanningResultWindow_SystemScanningResultLabel"),
                                        String.Format((string)Application.Current.FindResource("YouHaveIsssuesBallonMessage"),
                                        Service.TotalIssues),
                                        3000,
                                        ToolTipIcon.Warning);
            }
        }

        private bool canExecuteClean()
        {
            return CanStartClean;
        }

        /// <summary>
        /// Closes the owned windows, then shows a cleaning window for PCHealth. The tray's
        /// start/stop action points at Stop meanwhile and is set back to RunScan once
        /// ShowCleanWindow returns.
        /// </summary>
        private void startClean()
        {
            CloseOpenedWindows();
            App.TrayIcon.StartStopAction = Stop;
            App.TrayIcon.StopButtonEnabled = true;
            ScanWindowVM = new ScanWindowVM(PCHealth, ScanWindowVM.WindowMode.Cleaning);
            PCHealth.ShowCleanWindow(ScanWindowVM);
            App.TrayIcon.StartStopAction = RunScan;
            App.TrayIcon.StopButtonEnabled = false;
        }

        private bool canShowReport()
        {
            return CanShowReport;
        }

        private void showReport()
        {
            RegistryFixerModuleInfo.Issues.ShowReport.Execute(null);
        }

        /// <summary>
        /// Same sequence as startClean but in scanning mode; public because the schedule timer and
        /// the tray both invoke it.
        /// </summary>
        public void StartScan()
        {
            CloseOpenedWindows();
            App.TrayIcon.StartStopAction = Stop;
            App.TrayIcon.StopButtonEnabled = true;
            ScanWindowVM = new ScanWindowVM(PCHealth, ScanWindowVM.WindowMode.Scanning);
            PCHealth.ShowScanWindow(ScanWindowVM);
            App.TrayIcon.StartStopAction = RunScan;
            App.TrayIcon.StopButtonEnabled = false;
        }

        /// <summary>
        /// Does nothing unless a scan window exists and its stop button is enabled. Otherwise it
        /// runs that window's StopScan and resets the tray to RunScan.
        /// </summary>
        private void StopAction()
        {
            if (ScanWindowVM != null && ScanWindowVM.StopButtonEnabled)
            {
                ScanWindowVM.StopScan.Execute(null);
                App.TrayIcon.StartStopAction = RunScan;
                App.TrayIcon.StopButtonEnabled = false;
            }
        }

        /// <summary>
        /// Opens only when the settings window is not already shown. UpdateSheduler runs afterwards
        /// so changed schedule options take effect.
        /// </summary>
        private void showSettings()
        {
            if (SettingsWindowVM.OwnerWindow == null || !SettingsWindowVM.OwnerWindow.IsVisible)
            {
                CloseOpenedWindows();
                SettingsDialogService service = new SettingsDialogService();
                SettingsWindowVM.ParentWindow = OwnerWindow;
                service.ShowDialog(SettingsWindowVM);
                UpdateSheduler();
            }
        }

        /// <summary>
        /// Same visibility guard as settings, reusing the single RegistrationWindowVM.
        /// </summary>
        private void showRegisterDialog()
        {
            if (RegistrationWindowVM.OwnerWindow == null || !RegistrationWindowVM.OwnerWindow.IsVisible)
            {
                CloseOpenedWindows();
                var service = new RegistrationDialogService();
                RegistrationWindowVM.ParentWindow = OwnerWindow;
                service.ShowDialog(RegistrationWindowVM);
            }
        }

        private void showUpdateDialog()
        {
        }

        /// <summary>
        /// A fresh AboutWindowVM is built on each opening; the null test covers the first opening.
        /// </summary>
        private void showAboutDialog()
        {
            if (AboutWindowVM == null || AboutWindowVM.OwnerWindow == null || !AboutWindowVM.OwnerWindow.IsVisible)
            {
                CloseOpenedWindows();
                this.AboutWindowVM = new AboutWindowVM();
                AboutWindowVM.RegistrationState = RegistrationState;
                AboutWindowVM.ParentWindow = this.OwnerWindow;
                var service = new AboutDialogService();
                service.ShowDialog(AboutWindowVM);
            }
        }

        private void showSupportPage()
        {
            Process.Start(SUPPORT_PAGE);
        }

        private void showManualPage()
        {
            Process.Start(MANUAL_PAGE);
        }

        private void showDownloadPage()
        {
            Process.Start(DOWNLOAD_PAGE);
        }

        private void setParentWindows()
        {
            RegistrationState.ParentWindow = OwnerWindow;
        }

        /// <summary>
        /// Closes every window owned by the main window; OwnerWindow must already be set, as it is
        /// after load.
        /// </summary>
        private void CloseOpenedWindows()
        {
            foreach (Window window in OwnerWindow.OwnedWindows)
            {
                window.Close();
            }
        }
    }
}
