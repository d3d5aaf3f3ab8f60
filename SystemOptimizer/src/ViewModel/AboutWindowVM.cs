using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;

namespace SystemOptimizer.ViewModel
{
    public class AboutWindowVM : ClosableVM
    {
        private string _copyRight;
        private RegistrationVM _registrationState;


        public AboutWindowVM()
        {
            CloseButtonVisibility = Visibility.Collapsed;

            // Replaces the base close command. OwnerWindow.Close() still raises ClosableVM's
            // Closing handler, which re-enables the parent.
            CloseCommand = new RelayCommand(onClose);
            GoToWebSite = new RelayCommand(navigateToWebSite);

            // The resource's {0} receives the current year; FindResource throws if the key is
            // absent.
            CopyRight = String.Format((String) Application.Current.FindResource("AboutWindow_CopyRight"),
                                      DateTime.Now.Year);
        }

        public RegistrationVM RegistrationState
        {
            get { return _registrationState; }
            set
            {
                _registrationState = value;
                RaisePropertyChanged(() => RegistrationState);
            }
        }

        public string CopyRight
        {
            get { return _copyRight; }
            set
            {
                _copyRight = value;
                RaisePropertyChanged(() => CopyRight);
            }
        }

        public string Version
        {
            get
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;

                return String.Format("{0}.{1}", version.Major, version.Minor);
            }
        }

        public ICommand GoToWebSite { get; set; }

        private void navigateToWebSite()
        {
            // A URL string passed to Process.Start is opened by the shell's default handler.
            Process.Start((String) Application.Current.FindResource("AboutWindow_WebSiteUrl"));
        }

        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);

            Analytics.AddEvent(EventTypes.AboutDialogShown, 0, null);
        }

        private void onClose()
        {
            Analytics.AddEvent(EventTypes.AboutDialogClosed, 0, null);

            OwnerWindow.Close();
        }
    }
}
