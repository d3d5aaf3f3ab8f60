/*
 * Backs the license notification window. Both state sections start collapsed and appear only when
 * another part of the program sets their visibility. The register command opens the registration
 * dialog over this window.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Services;

namespace SystemOptimizer.ViewModel
{

    public class LicenseNotificationWindowVM : ClosableVM
    {
        private string _licenseStateTitle;
        private Visibility _licenseAboutToExpireVisibility;
        private Visibility _licenseExpiredVisibility;
        private RegistrationVM _registrationVM;
        private int _daysToExpire;

        public LicenseNotificationWindowVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());
            StartRegistration = new RelayCommand(startRegistration);
            LicenseExpiredVisibility = Visibility.Collapsed;
            LicenseAboutToExpireVisibility = Visibility.Collapsed;
        }

        public RelayCommand StartRegistration { get; set; }
        public int DaysToExpire
        {
            get { return _daysToExpire; }
            set
            {
                _daysToExpire = value; 
                RaisePropertyChanged(() => DaysToExpire);
        }
        }
        /// <summary>
        /// Rebuilt on every read, using the resource text as a format string with DaysToExpire as
        /// argument 0. Setting DaysToExpire raises a change only for DaysToExpire itself, so a
        /// binding to this message does not refresh on its own. If the resource is not a string,
        /// the cast yields null and string.Format throws.
        /// </summary>
        public string DaysToExpireMessage
        {
            get
            {
                return string.Format(System.Windows.Application.Current.FindResource("LicenseNotificationWindow_AboutToExpireText") as string, DaysToExpire);
            }
        }

        public string LicenseStateTitle
        {
            get { return _licenseStateTitle; }
            set
            {
                _licenseStateTitle = value;
                RaisePropertyChanged(() => LicenseStateTitle);
            }
        }

        public Visibility LicenseAboutToExpireVisibility
        {
            get { return _licenseAboutToExpireVisibility; }
            set
            {
                _licenseAboutToExpireVisibility = value;
                RaisePropertyChanged(() => LicenseAboutToExpireVisibility);
            }
        }

        public Visibility LicenseExpiredVisibility
        {
            get { return _licenseExpiredVisibility; }
            set
            {
                _licenseExpiredVisibility = value;
                RaisePropertyChanged(() => LicenseExpiredVisibility);
            }
        }

        /// <summary>
        /// Builds a fresh registration view model on each use, with this window as its parent, and
        /// shows it through RegistrationDialogService; the dialog's result is ignored.
        /// </summary>
        private void startRegistration()
        {
            var vm = new RegistrationWindowVM();
            vm.ParentWindow = OwnerWindow;
            var dialogService = new RegistrationDialogService();
            dialogService.ShowDialog(vm);
        }

        public RegistrationVM RegistrationVM
        {
            get { return _registrationVM; }
            set
            {
                _registrationVM = value; 
                RaisePropertyChanged(()=>RegistrationVM);
            }
        }
    }
}
