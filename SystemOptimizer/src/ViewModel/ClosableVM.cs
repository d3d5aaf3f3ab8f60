/*
 * Base view model for windows that close, drag and, when given a ParentWindow, behave as its
 * modal-like child. On load it records the window, disables the parent and follows the parent's
 * visibility, hiding this window with the parent and showing it again when the parent reappears.
 * On closing it either cancels and runs CloseCommand, when IsClosable is false, or re-enables the
 * parent and drops the visibility subscription. ParentWindow must be set before the window loads.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.Windows;

namespace SystemOptimizer.ViewModel
{
    public class ClosableVM : ViewModelBase
    {
        private bool _hidden;

        public ClosableVM()
        {
            IsClosable = true;
            CloseButtonVisibility = Visibility.Visible;

            // CommandRelays
            CloseCommand = new RelayCommand(() =>
                {
                    // The default close toggles the main window through the tray icon rather than
                    // closing this window; derived view models replace it.
                    App.TrayIcon.ShowHideMainWindow();
                    EnableParent();
                });

            DragCommand = new RelayCommand<MouseButtonEventArgs>(

                e =>
                    {
                        OwnerWindow.DragMove();
                        // Marking the event handled stops later handlers on the route from seeing
                        // the same press.
                        e.Handled = true;
                    });

            // Bound to the window's Loaded event; the routed event's Source is taken as the owning
            // window.
            WindowLoaded = new RelayCommand<RoutedEventArgs>(OnWindowLoaded);
        }

        public virtual ICommand CloseCommand { get; protected set; }

        public virtual RelayCommand<MouseButtonEventArgs> DragCommand { get; protected set; }

        public virtual ICommand WindowLoaded { get; protected set; }

        public Window OwnerWindow { get; set; }

        public Window ParentWindow { get; set; }

        public Visibility CloseButtonVisibility { get; set; }

        /// <summary>
        ///     If not will be prevented from closing
        /// </summary>
        public bool IsClosable { get; set; }

        protected virtual void OnWindowLoaded(RoutedEventArgs args)
        {
            // If Source is not a Window, OwnerWindow becomes null and the Closing subscription
            // below throws.
            OwnerWindow = args.Source as Window;

            if (ParentWindow != null)
            {
                // make parent visible off and force closing          
                DisableParent();
                ParentWindow.IsVisibleChanged += MainWindow_IsVisibleChanged;
            }

            OwnerWindow.Closing += OwnerWindow_Closing;
        }

        private void OwnerWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!IsClosable)
            {
                CloseCommand.Execute(null);
                // The window stays open, so the parent stays disabled and the visibility handler
                // stays attached.
                e.Cancel = true;
                return;
            }

            EnableParent();
            if (ParentWindow != null)
                ParentWindow.IsVisibleChanged -= MainWindow_IsVisibleChanged;
        }

        private void MainWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e){
            if (OwnerWindow != null)
            {
                if (((Window)sender).IsVisible)
                {
                    // _hidden ensures only a window this handler hid is shown again.
                    if (_hidden && OwnerWindow.IsLoaded)
                    {
                        OwnerWindow.Show();
                        OwnerWindow.Activate();
                        _hidden = false;
                    }
                }
                else if (OwnerWindow.IsVisible && OwnerWindow.IsLoaded)
                {
                    OwnerWindow.Hide();
                    _hidden = true;
                }
            }
        }

        public void DisableParent()
        {
            if (ParentWindow != null)
            {
                ParentWindow.IsEnabled = false;
            }
        }

        public void EnableParent()
        {
            if (ParentWindow != null)
            {
                ParentWindow.IsEnabled = true;
            }
        }
    }
}
