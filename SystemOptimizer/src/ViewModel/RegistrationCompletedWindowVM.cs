/*
 * Backs the dialog shown after a successful registration, with its close button hidden and an
 * Improve command that records the user's request to run the cleaner and then closes the window.
 */
using System;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Helpers;

namespace SystemOptimizer.ViewModel
{
    public class RegistrationCompletedWindowVM : ClosableVM
    {
        public RegistrationCompletedWindowVM()
            : base()
        {
            CloseCommand = new RelayCommand(() => { OwnerWindow.Close(); });
            CloseButtonVisibility = Visibility.Collapsed;
            Improve = new RelayCommand(runImprove);
        }

        public Boolean NeedRunCleaner
        {
            get;
            private set;
        }

        public ICommand Improve { get; set; }

        /// <summary>
        /// The flag is set before closing, so RegistrationWindowVM sees it once ShowDialog returns.
        /// </summary>
        private void runImprove()
        {
            NeedRunCleaner = true;
            CloseCommand.Execute(null);
        }
    }
}
