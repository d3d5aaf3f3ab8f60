/*
 * Presents the license state as a text line and offers a command that opens the registration
 * window. Setting State rebuilds Text from resource strings, mostly formatted with EndDate, then
 * raises PropertyChanged and StateChanged. EndDate is read only at that moment, so it should be
 * assigned before State. StartRegistration is disabled while the state is Registered.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using SystemOptimizer.Logic;
using SystemOptimizer.Logic.RegEngine;
using SystemOptimizer.Services;


namespace SystemOptimizer.ViewModel
{
    public class RegistrationVM: ViewModelBase
    {
        private LicenseType _state;
        private string _text;
        private readonly RegistrationDialogService _registrationDialogService;
        /// <summary>
        /// Changing this after State has been set does not update Text until State is assigned
        /// again.
        /// </summary>
        public DateTime EndDate { get; set; }
        public LicenseType State
        {
            get { return _state; }
            set
            {
                _state = value;
                setText();
                RaisePropertyChanged(()=>State);
                raiseStateChanged();
            }
        }


        public event EventHandler StateChanged;
        public ICommand StartRegistration { get; private set; }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                RaisePropertyChanged(()=>Text);
            }
        }
        public Window ParentWindow { get; set; }

        public RegistrationVM(RegistrationDialogService registrationDialogService)
        {
            _registrationDialogService = registrationDialogService;
            // The predicate makes the command unavailable once the state is Registered.
            StartRegistration = new RelayCommand(startRegistration, () => State != LicenseType.Registered);
        }
        private void raiseStateChanged()
        {
            var handler = StateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        private void setText()
        {
            // A state not listed here leaves Text as it was.
            switch (State)
            {
                case LicenseType.Unregistered :
                    Text=   (string) Application.Current.FindResource("MainWindow_LimitedEdition");
                    break;
                case LicenseType.UnregisteredButFull :
                    Text = string.Format((string) Application.Current.FindResource("MainWindow_UnlimitedEditionTill"), EndDate.ToShortDateString());
                    break;
                case LicenseType.Registered :
                     // Example: a count of 1200 exceeds 365*3 = 1095 and shows the unlimited text.
                     // A count of 1095 or less shows the dated text, and so does null, because a
                     // lifted comparison with null is false.
                     int? expCnt = RegEngine.GetInstance().GetLicenseExirationDayCount();
                    if (expCnt>365*3 && expCnt!=null)
                         Text =(string) Application.Current.FindResource("MainWindow_RegisteredUnlimitedEdition");
                    else
                       Text = string.Format((string)Application.Current.FindResource("MainWindow_RegisteredEdition"), EndDate.ToShortDateString());
                    break;
                // Both expired states use the same resource, formatted with EndDate.
                case LicenseType.RegisteredButExpired :
                   Text = string.Format((string) Application.Current.FindResource("MainWindow_RegisterStatusExiped"), EndDate.ToShortDateString());
                    break;
                case LicenseType.UnregisteredButFullButExpired :
                    Text = string.Format((string) Application.Current.FindResource("MainWindow_RegisterStatusExiped"), EndDate.ToShortDateString());
                    break;
            }
        }
        private void startRegistration()
        {
            // A fresh window model is made on each run and owned by ParentWindow, which may still
            // be null if it was never set.
            var viewModel = new RegistrationWindowVM();
            viewModel.ParentWindow = ParentWindow;
            _registrationDialogService.ShowDialog(viewModel);
        }
    }
}
