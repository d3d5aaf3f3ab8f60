/*
 * Holds a true/false flag, Choise, that SetChoise turns on and ResetSetChoise turns off, and
 * closes its owner window through either CloseCommand or MakeChoise. Neither close path reads or
 * changes Choise, so the flag keeps whatever the last set or reset left.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class PresentWindowVM : ClosableVM
    {
        public PresentWindowVM()
        {
            CloseCommand = new RelayCommand(() => { OwnerWindow.Close(); });
            MakeChoise = new RelayCommand(makeChoise);
            SetChoise = new RelayCommand<RoutedEventArgs>(setChoise);
            ResetSetChoise = new RelayCommand<RoutedEventArgs>(resetChoise);
        }

        public ICommand MakeChoise { get; set; }
        public RelayCommand<RoutedEventArgs> SetChoise { get; set; }
        public RelayCommand<RoutedEventArgs> ResetSetChoise { get; set; }
        public bool Choise { get; set; }

        private void makeChoise() 
        {
            OwnerWindow.Close();
        }
        /// <summary>
        /// The routed event arguments are ignored by both handlers; only the flag changes.
        /// </summary>
        private void setChoise(RoutedEventArgs obj)
        {
            Choise = true;
        }
        private void resetChoise(RoutedEventArgs obj)
        {
            Choise = false;
        }
    }
}
