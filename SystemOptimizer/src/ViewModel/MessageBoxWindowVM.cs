/*
 * Backs a reusable message box whose buttons are chosen at construction: YesNo shows both buttons
 * with yes and no labels, while Ok shows only the Yes button under the ok label. Yes sets the
 * owner window's DialogResult to true and No sets it to false. A caller using ShowDialog, such as
 * the report deletion prompt, therefore reads true only for Yes or Ok.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class MessageBoxWindowVM:ClosableVM
    {

        public enum MessageBoxButtons { YesNo, Ok };

        public MessageBoxWindowVM(MessageBoxButtons buttons = MessageBoxButtons.YesNo)
        {
            YesCommand = new RelayCommand(() =>{
                                                    // WPF allows setting DialogResult only on a window
                                                    // opened with ShowDialog and throws otherwise.
                                                    OwnerWindow.DialogResult = true;
                                                    OwnerWindow.Close();}
                                                    );
            NoCommand = new RelayCommand(() =>{
                                                    OwnerWindow.DialogResult = false;
                                                    OwnerWindow.Close();}
                                                    );

            switch (buttons)
            {
                case MessageBoxButtons.YesNo:
                    YesButtonText = Application.Current.FindResource("CommonResources_YesButtonLabel").ToString();
                    NoButtonText = Application.Current.FindResource("CommonResources_NoButtonLabel").ToString();
                    YesButtonVisibility = Visibility.Visible;
                    NoButtonVisibility = Visibility.Visible;
                    break;
                case MessageBoxButtons.Ok:
                    YesButtonText = Application.Current.FindResource("MessageBox_OkButtonLabel").ToString();
                    YesButtonVisibility = Visibility.Visible;
                    NoButtonVisibility = Visibility.Collapsed;
                    break;
            }
        }
        
        public RelayCommand NoCommand { get; set; }
        public RelayCommand YesCommand { get; set; }
        /// <summary>
        /// These properties raise no change notification, so Header and Message must be set before
        /// the window binds to them; in Ok mode NoButtonText stays null.
        /// </summary>
        public string Header { get; set; }
        public string Message { get; set; }
        public string YesButtonText { get; set; }
        public string NoButtonText { get; set; }
        public Visibility YesButtonVisibility { get; set; }
        public Visibility NoButtonVisibility { get; set; }
    }
}
