/*
 * Shows the PC health state on the main window and runs the action recommended for it. Setting
 * State refreshes the two title strings, raises PropertyChanged and then StateChanged. The
 * RecommendedAction command sends Strong and Unknown to ShowScanWindow and every other state to
 * ShowCleanWindow. Scanning first checks the saved module options and can send the user to
 * settings instead. Cleaning checks the license, refreshes module infos behind a wait dialog, runs
 * a registry backup and only then reopens the scan dialog in cleaning mode. Both paths read
 * MainWindow, so it must be assigned before the command runs.
 */
#region

using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Logic;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.ViewModel.Settings;
using intfs;

#endregion

namespace SystemOptimizer.ViewModel
{
    public class PCHealthVM : ViewModelBase
    {
        /// <summary>
        /// Injected through the constructor and shared by the scan and clean paths, which both show
        /// a ScanWindowVM through it.
        /// </summary>
        private readonly ScanDialogService _scanDialogService;
        private string _healthStateTitle;
        private OptimizerAction _currentAction;
        private PCHealthState _state;
        private string _recommendedActionTitle;
        /// <summary>
        /// Must be set before ShowScanWindow or ShowCleanWindow reaches a branch that reads its
        /// OwnerWindow, RegistrationState or RegistryFixerModuleInfo.
        /// </summary>
        public MainWindowVM MainWindow { get; set; }

        public PCHealthState State
        {
            get { return _state; }
            // The titles are refreshed before either notification, so handlers already see the new
            // titles. No equality check is made, so assigning the same value re-raises both
            // notifications.
            set
            {
                _state = value;
                setRecommendations();
                RaisePropertyChanged(() => State);
                raiseStateChangedEvent();
            }
        }

        public string HealthStateTitle
        {
            get { return _healthStateTitle; }
            // Written only by setRecommendations.
            private set
            {
                _healthStateTitle = value;
                RaisePropertyChanged(() => HealthStateTitle);
            }
        }

        public string RecommendedActionTitle
        {
            get { return _recommendedActionTitle; }
            private set
            {
                _recommendedActionTitle = value;
                RaisePropertyChanged(() => RecommendedActionTitle);
            }
        }

        public OptimizerAction CurrentAction
        {
            get { return _currentAction; }
            set
            {
                _currentAction = value;
                RaisePropertyChanged(() => CurrentAction);
            }
        }

        public event EventHandler StateChanged;
        

        private void raiseStateChangedEvent()
        {
            // The delegate is copied first, so a handler that unsubscribes between the null check
            // and the call cannot cause a null call.
            var handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        public PCHealthVM(ScanDialogService scanDialogService)
        {
            _scanDialogService = scanDialogService;
            // The command has no CanExecute predicate, so it is always enabled. Poor, Weak and any
            // other value fall through to cleaning.
            RecommendedAction = new RelayCommand(() =>
                {
                    if (State == PCHealthState.Strong || State == PCHealthState.Unknown)
                    {
                        ShowScanWindow();
                    }
                    else
                    {
                        ShowCleanWindow();
                    }
                });
        }

        public ICommand RecommendedAction { get; set; }

        /// <summary>
        /// Returns the model it was given or created. On the nothing-to-scan path it returns the
        /// argument unchanged, which may be null.
        /// </summary>
        public ScanWindowVM ShowScanWindow(ScanWindowVM model = null)
        {
            var mko = new ModuleOptionsKeeper(ModuleType.RegistryFixer);
            // Each loaded option set is enumerated as entries whose bool Value tells whether that
            // option is switched on.
            var registryModule = mko.LoadOptions(false);

            mko = new ModuleOptionsKeeper(ModuleType.DiskCleaner);
            var diskModule = mko.LoadOptions(false);

            mko = new ModuleOptionsKeeper(ModuleType.PrivacySweeper);
            var privacyModule = mko.LoadOptions(false);

            // The prompt appears only when all three sets loaded and no option in any set is on.
            // If any set is null, scanning proceeds. Example: registry {a:false}, disk {b:false},
            // privacy {c:true} gives Any true, so the scan window opens.
            if (registryModule != null && diskModule != null && privacyModule != null &&
                !(registryModule.Any(x => x.Value) || diskModule.Any(x => x.Value) || privacyModule.Any(x => x.Value)))
            {
                var mdd = new MessageBoxDialogService();

                var dresult = mdd.ShowDialog(
                    (string) Application.Current.FindResource("MessageBox_Header_NothingToScan"),
                    (string) Application.Current.FindResource("MessageBox_Text_NothingToScan"),
                    MainWindow.OwnerWindow,
                    (string) Application.Current.FindResource("MessgeBox_Button_GotoOptionWindow"),
                    (string) Application.Current.FindResource("MessageBox_Button_KeepModulesOff"));

                // dresult is a nullable bool. Only true, the go-to-options button, opens settings;
                // false or null leaves everything as it is.
                if (dresult != null && (bool) (dresult))
                {
                    var settingsVm = new SettingsWindowVM();
                    var settingsDialogService = new SettingsDialogService();
                    settingsVm.ParentWindow = MainWindow.OwnerWindow;
                    settingsDialogService.ShowDialog(settingsVm);
                }
            }

            else
            {
                // A model passed in by the caller is shown again instead of a new one in Scanning
                // mode.
                if (model == null)
                    model = new ScanWindowVM(this, ScanWindowVM.WindowMode.Scanning);
                _scanDialogService.ShowDialog(model);
            }

            return model;
        }
        public void ShowCleanWindow(ScanWindowVM scanModel = null)
        {
            // When the license does not allow cleaning, the unregistered dialog is shown instead
            // of any cleaning step.
            if (RegEngineService.IsLicenseSutableForCleaning())
            {
                if (scanModel == null)
                    scanModel = new ScanWindowVM(this, ScanWindowVM.WindowMode.Cleaning);
                var waitDialogService = new WaitDialogService();
                // UpdateModuleInfos runs while the wait dialog is up, so ModuleInfos is filled
                // before the check below reads it.
                waitDialogService.ShowDialog((string) Application.Current.FindResource("MessageBox_Message_PleaseWait"),
                                             () => scanModel.UpdateModuleInfos(), MainWindow.OwnerWindow);
                // Cleaning goes ahead if any module info is null, or if any issue has an object
                // marked for deletion that is not a folder (folders are not counted as issues).
                if (scanModel.ModuleInfos.Any(x => x == null || x.ListIssues.Any(y => y.ListObjectsForDelete.Any(z => z.CheckForDelete && z.EType != intfs.EObjectType.otFolder))))
                {
                    var bvm= new RegistryBackupWindowVM();
                    bvm.ParentWindow = MainWindow.OwnerWindow;
                    var bvmDialog = new RegistryBackupDialogService();
                    // The backup runs before its dialog is shown. The cleaning dialog opens only
                    // after the backup dialog has returned.
                    bvm.Backup();
                    bvmDialog.ShowDialog(bvm);
                    _scanDialogService.ShowDialog(scanModel);
                   
                }
                else
                {
                    var mdd = new MessageBoxDialogService();

                    var dresult = mdd.ShowDialog(
                        (string) Application.Current.FindResource("MessageBox_Header_NothingToClean"),
                        (string) Application.Current.FindResource("MessageBox_Text_NothingToClean"),
                        MainWindow.OwnerWindow,
                        (string) Application.Current.FindResource("MessgeBox_Button_GotoReportWindow"),
                        (string) Application.Current.FindResource("MessageBox_Button_KeepIssuesOff"));

                    // Only a true result, the go-to-report button, opens the registry fixer
                    // report; otherwise nothing else happens.
                    if (dresult != null && (bool) (dresult))
                    {
                        MainWindow.RegistryFixerModuleInfo.Issues.ShowReport.Execute(null);
                    }
                }
            }
            else
            {
                var unregVm = new UnregisteredWindowVM();
                unregVm.RegistrationVM = MainWindow.RegistrationState;
                unregVm.ParentWindow = MainWindow.OwnerWindow;
                var unregSs = new UnregisteredDialogService();
                unregSs.ShowDialog(unregVm);
                // When the user chose to register, the StartRegistration command of the
                // application-wide main window view model is executed.
                if (unregVm.NeedShowRegisterDialog) App.MainWindowVm.RegistrationState.StartRegistration.Execute(null);
            }
        }
        
       
        private void setRecommendations()
        {
            // Poor and Weak get the clean action title, and Strong and Unknown the scan one, which
            // matches the branch taken by RecommendedAction. Any other value leaves both titles
            // unchanged.
            switch (State)
            {
                    
                case PCHealthState.Poor:
                    HealthStateTitle = (string)Application.Current.FindResource("MainWindow_HealthStatePoor");
                    RecommendedActionTitle = (string)Application.Current.FindResource("MainWindow_RecommendedActionClean");
                    break;
                case PCHealthState.Weak:
                    HealthStateTitle = (string) Application.Current.FindResource("MainWindow_HealthStateWeak");
                    RecommendedActionTitle = (string)Application.Current.FindResource("MainWindow_RecommendedActionClean");
                    break;
                case PCHealthState.Strong:
					HealthStateTitle = (string) Application.Current.FindResource("MainWindow_HealthStateStrong");
                    RecommendedActionTitle = (string)Application.Current.FindResource("MainWindow_RecommendedActionScan");                      
                    break;
                case PCHealthState.Unknown :
					HealthStateTitle = (string) Application.Current.FindResource("MainWindow_HealthStateUnknown");
                    RecommendedActionTitle = (string)Application.Current.FindResource("MainWindow_RecommendedActionScan");                 
                    break;
                default:
                    break;
            }
        }
    }
}
