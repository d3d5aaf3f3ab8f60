/*
 * Drives the license-key entry dialog: the user types four key parts, Register joins them and
 * submits the key through RegEngineService, and the result either closes this window and shows the
 * completion dialog or shows a localized error in place. GetRegistrationKey opens the purchase
 * page built from option values and the program version, and ShowErrorInfo and HideErrorInfo
 * toggle the error panel. Analytics events are logged when the window loads, when it closes, when
 * the purchase page is opened, and on each registration attempt, success or failure.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using intfs;
using SystemOptimizer.Helpers;
using Analytics = SystemOptimizer.Logic.Analytics.Analytics;
using EventTypes = SystemOptimizer.Logic.Analytics.DataTypes.EventTypes;
using RegEngine = SystemOptimizer.Logic.RegEngine.RegEngine;
using RegistrationCompletedDialogService = SystemOptimizer.Services.RegistrationCompletedDialogService;
using LicenseCheckError = SystemOptimizer.Logic.RegEngine.LicenseCheckError;
using RegEngineService = SystemOptimizer.Services.Controllers.RegEngineService;

namespace SystemOptimizer.ViewModel
{
    public class RegistrationWindowVM : ClosableVM
    {
        /// <summary>
        /// Format placeholders: {0} takes Options.SrvStatString, {1} Options.HardwareId and {2} the
        /// program version, filled in by FormLink.
        /// </summary>
        private static string _sBuyPageLinkFormat = @"http://Dortedor.com/?q=purchase&stat_string={0}&hardware_id={1}&v={2}";

        public RegistrationWindowVM()
        { 
            CloseCommand = new RelayCommand(onClose);
            // Register is enabled only when all four parts are non-null and exactly 5 characters
            // long; for example, parts "ABCDE", "FGHIJ", "KLMNO", "PQR" keep it disabled until the
            // fourth part gets two more characters.
            Register = new RelayCommand(register , 
                                        () => SnPart1 != null && 
                                              SnPart2 != null &&
                                              SnPart3 != null && 
                                              SnPart4 != null && 
                                              SnPart1.Length == 5 &&
                                              SnPart2.Length == 5 &&
                                              SnPart3.Length == 5 &&
                                              SnPart4.Length == 5);
            GetRegistrationKey = new RelayCommand(getRegistrationKey);
            ShowErrorInfo = new RelayCommand(showErrorInfo);
            HideErrorInfo = new RelayCommand(hideErrorInfo);
            // The error panel starts hidden, and the message starts as the generic registration
            // error, the same text getErrorMessage falls back to.
            RegistrationErrorVisibility = Visibility.Collapsed;
            RegistrationErrorMessage = (String)Application.Current.FindResource("RegistrationWindow_RegistrationError");
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged(() => UserName);
            }
        }

        private string _snPart1;
        public string SnPart1
        {
            get { return _snPart1; }
            set
            {
                _snPart1 = value;
                RaisePropertyChanged(() => SnPart1);
            }
        }

        private string _snPart2;
        public string SnPart2
        {
            get { return _snPart2; }
            set
            {
                _snPart2 = value;
                RaisePropertyChanged(() => SnPart2);
            }
        }

        private string _snPart3;
        public string SnPart3
        {
            get { return _snPart3; }
            set
            {
                _snPart3 = value;
                RaisePropertyChanged(() => SnPart3);
            }
        }

        private string _snPart4;
        public string SnPart4
        {
            get { return _snPart4; }
            set
            {
                _snPart4 = value;
                RaisePropertyChanged(() => SnPart4);
            }
        }

        private Visibility _registrationErrorVisibility;
        public Visibility RegistrationErrorVisibility
        {
            get { return _registrationErrorVisibility; }
            set
            {
                _registrationErrorVisibility = value;
                RaisePropertyChanged(() => RegistrationErrorVisibility);
            }
        }

        private String _registrationErrorMessage;
        public String RegistrationErrorMessage
        {
            get { return _registrationErrorMessage; }
            set
            {
                _registrationErrorMessage = value;
                RaisePropertyChanged(() => RegistrationErrorMessage);
            }
        }

        #region web 
        public ICommand Register { get; set; }
        public ICommand GetRegistrationKey { get; set; }
        public ICommand ShowErrorInfo { get; set; }
        public ICommand HideErrorInfo { get; set; }
        #endregion

        private bool _isRegistered;

        private void hideErrorInfo()
        {
            RegistrationErrorVisibility = Visibility.Collapsed;
        }
        private void showErrorInfo()
        {
            RegistrationErrorVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Logs the dialog action with parameter 3, then hands the purchase URL to Process.Start,
        /// which opens it with the system's default handler for links.
        /// </summary>
        private void getRegistrationKey()
        {
            Analytics.AddEvent(EventTypes.RegisteredDialogAction, 3);
            Process.Start(FormLink());
        }

        private String FormLink()
        {
            String link =  String.Format(_sBuyPageLinkFormat, Options.SrvStatString, Options.HardwareId, ProgramVersion.GetProgramVersion());
            return link;
        }

        /// <summary>
        /// Joins the parts with no separator, so four 5-character parts give a 20-character key,
        /// which RegEngineService.SetLicense then checks.
        /// </summary>
        private void register()
        {
            String key = SnPart1 + SnPart2 + SnPart3 + SnPart4;
            LicenseCheckError error = RegEngineService.SetLicense(key);
            // On success the steps run in this order: the analytics event records the key and
            // hardware id, the main form's license display is updated, and only then does this
            // window close and the completion dialog appear.
            if (error == LicenseCheckError.VALID)
            {
                Analytics.AddEvent(EventTypes.RegisteredDialogAction, 1, key + "," + Options.HardwareId);
                RegEngineService.SetLicenseTypeToMainForm(null);
                // Going through CloseCommand runs onClose, so a successful registration also logs
                // RegisterDialogClosed.
                CloseCommand.Execute(null);
                var registrationResult = new RegistrationCompletedWindowVM();
                var completedDlgService = new RegistrationCompletedDialogService();
                completedDlgService.ShowDialog(registrationResult);
                // NeedRunCleaner is read after ShowDialog returns and is true only if the user
                // chose Improve in the completion dialog.
                if (registrationResult.NeedRunCleaner)
                {
                    App.MainWindowVm.PCHealth.ShowCleanWindow(null);
                }
            }
            else
            {
                // On failure the window stays open; the message replaces RegistrationErrorMessage,
                // is added to the analytics event after the key and hardware id, and the error
                // panel is made visible.
                string messsage = getErrorMessage(error);
                RegistrationErrorMessage = messsage;
                Analytics.AddEvent(EventTypes.RegisteredDialogAction, (int)Logic.Analytics.DataTypes.RegisteredDialogActionParam.UnsuccessfullRegistration, key + "," + Options.HardwareId + "," + messsage);
                showErrorInfo();
            }
        }

        private void onClose()
        {
            Analytics.AddEvent(EventTypes.RegisterDialogClosed);
            OwnerWindow.Close();
        }

        /// <summary>
        /// Maps a license error to a localized string resource; INVALID_KEY and any value not
        /// listed keep the generic registration error, while for example SERVER_ERROR gives the
        /// server-error text.
        /// </summary>
        private static string getErrorMessage(LicenseCheckError err)
        {
            string message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationError");
            if (err == LicenseCheckError.INVALID_KEY)
                message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationError");
            else if (err == LicenseCheckError.MACHINE_COUNT_EXCEEDED)
                message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationErrorExceededPcCount");
            else if(err == LicenseCheckError.LICENSE_EXPIRATED)
                message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationErrorLicenseExpired");
            else if(err == LicenseCheckError.SERVER_ERROR)
                message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationErrorServerError");
            else if (err == LicenseCheckError.CONNECTION_ERROR)
                message = (string)Application.Current.FindResource("RegistrationWindow_RegistrationErrorConnectionError");
            return message;
        }

        /// <summary>
        /// Runs the base handler first, then logs that the dialog was shown.
        /// </summary>
        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);
            Analytics.AddEvent(EventTypes.RegisterDialogShown);
        }
    }
}
