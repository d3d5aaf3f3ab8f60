using SystemOptimizer.Services.Controllers;
using System.Windows;
using System.Windows.Input;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using SystemOptimizer.Services;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Alert that shows issue totals per module after a scan. It offers cleaning or a detailed
    /// report.
    /// </summary>
    public class ScanningResultAlertVM : ClosableVM
    {
        #region constructor
        public ScanningResultAlertVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());
            // Both commands are enabled only when the total issue count is positive, because there
            // is nothing to act on otherwise.
            RunCleaner = new RelayCommand(runCleaner, () => Total.IssueCount > 0);
            ShowDetailedStatistic = new RelayCommand(showDetailedStatistic, () => Total.IssueCount > 0);
            // The result objects are created in the constructor, so the command predicates and
            // bindings never see null.
            Total = new ScanResultInfoVM();
            RegistryModule = new ScanResultInfoVM();
            DiskModule = new ScanResultInfoVM();
            PrivacyModule = new ScanResultInfoVM();
        }
        #endregion

        #region Total

        /// <summary>
        /// The <see cref="Total" /> property's name.
        /// </summary>
        public const string TotalPropertyName = "Total";

        private ScanResultInfoVM _total = null;

        /// <summary>
        /// Sets and gets the Total property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ScanResultInfoVM Total
        {
            get
            {
                return _total;
            }

            set
            {

                _total = value;
                RaisePropertyChanged(TotalPropertyName);
            }
        }

        #endregion

        #region RegistryModule

        /// <summary>
        /// The <see cref="RegistryModule" /> property's name.
        /// </summary>
        public const string RegistryModulePropertyName = "RegistryModule";

        private ScanResultInfoVM _registryModule = null;

        /// <summary>
        /// Sets and gets the RegistryModule property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ScanResultInfoVM RegistryModule
        {
            get
            {
                return _registryModule;
            }

            set
            {

                _registryModule = value;
                RaisePropertyChanged(RegistryModulePropertyName);
            }
        }

        #endregion

        #region DiskModule

        /// <summary>
        /// The <see cref="DiskModule" /> property's name.
        /// </summary>
        public const string DiskModulePropertyName = "DiskModule";

        private ScanResultInfoVM _diskModule = null;

        /// <summary>
        /// Sets and gets the DiskModule property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ScanResultInfoVM DiskModule
        {
            get
            {
                return _diskModule;
            }

            set
            {

                _diskModule = value;
                RaisePropertyChanged(DiskModulePropertyName);
            }
        }

        #endregion

        #region PrivacyModule

        /// <summary>
        /// The <see cref="PrivacyModule" /> property's name.
        /// </summary>
        public const string PrivacyModulePropertyName = "PrivacyModule";

        private ScanResultInfoVM _privacyModule = null;

        /// <summary>
        /// Sets and gets the PrivacyModule property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ScanResultInfoVM PrivacyModule
        {
            get
            {
                return _privacyModule;
            }

            set
            {

                _privacyModule = value;
                RaisePropertyChanged(PrivacyModulePropertyName);
            }
        }

        #endregion

        #region RunCleaner
       
        public ICommand RunCleaner { get; set; }

        #endregion
        
        #region ShowDetailedStatistic
        
        public ICommand ShowDetailedStatistic { get; set; }

        private void showDetailedStatistic()
        {
            ReportDialogService reportDialogService = new ReportDialogService();
            // The report dialog is owned by this alert window, which stays open behind it.
            reportDialogService.ShowDialog(OwnerWindow);
        }

        #endregion
              
        #region private methods
        private void runCleaner()
        {
            // The alert closes before the clean window opens.
            CloseCommand.Execute(null);
            App.MainWindowVm.PCHealth.ShowCleanWindow(null);
        }
        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);
            // The form is filled after the window loads, replacing the empty results created in
            // the constructor.
            ScanResultAlertService.FillForm(this);
        }
        #endregion
    }
}
