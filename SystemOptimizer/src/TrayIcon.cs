using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Input;
using SystemOptimizer.Logic.RegEngine;
using SystemOptimizer.ViewModel;
using Application = System.Windows.Application;
using Window = System.Windows.Window;
using WindowState = System.Windows.WindowState;

namespace SystemOptimizer
{
    /// <summary>
    /// The icon in the notification area. A double click shows or hides the main window; its menu
    /// opens settings, registration and about, starts or stops a scan, and exits. The main
    /// window's view model hands in the window and the commands once that window has loaded.
    /// </summary>
    public class TrayIcon
    {
        private readonly ToolStripItem _registerItem;
        private readonly ToolStripItem _scanItem;
        private readonly ToolStripItem _stopItem;

        public TrayIcon()
        {
            var menu = new ContextMenuStrip();
            menu.Items.Add(Label("TrayIcon_ShowHide"), null, (s, e) => ShowHideMainWindow());
            menu.Items.Add(Label("MainWindow_Settings"), null, (s, e) => Run(ShowSettingsDialog));
            _registerItem = menu.Items.Add(Label("MainWindow_Register"), null, (s, e) => Run(ShowRegisterDialog));
            menu.Items.Add(Label("MainWindow_About"), null, (s, e) => Run(ShowAboutDialog));
            _scanItem = menu.Items.Add(Label("MainWindow_Scan"), null, (s, e) => Run(StartStopAction));
            _stopItem = menu.Items.Add(Label("ScanWindow_Stop"), null, (s, e) => Run(StartStopAction));
            menu.Items.Add(Label("TrayIcon_Exit"), null, (s, e) => Exit());
            // StartStopAction is the main window's RunScan, or its Stop while a scan or clean runs,
            // which is when StopButtonEnabled is true.
            menu.Opening += (s, e) =>
            {
                _scanItem.Enabled = !StopButtonEnabled;
                _stopItem.Enabled = StopButtonEnabled;
                _registerItem.Enabled = RegistrationState == null || RegistrationState.State != LicenseType.Registered;
            };

            var iconStream = Application.GetResourceStream(new Uri("pack://application:,,,/Resources/img/tray.ico")).Stream;
            NotifyIcon = new NotifyIcon
            {
                Icon = new Icon(iconStream),
                Text = Label("AppTitle"),
                ContextMenuStrip = menu,
                Visible = true
            };
            NotifyIcon.DoubleClick += (s, e) => ShowHideMainWindow();
        }

        public NotifyIcon NotifyIcon { get; private set; }

        public Window MainWindow { get; set; }

        public RegistrationVM RegistrationState { get; set; }

        public ICommand ShowSettingsDialog { get; set; }

        public ICommand ShowRegisterDialog { get; set; }

        public ICommand ShowAboutDialog { get; set; }

        public ICommand StartStopAction { get; set; }

        public bool StopButtonEnabled { get; set; }

        public bool IsMainWindowVisible
        {
            get { return MainWindow != null && MainWindow.IsVisible; }
        }

        public void ShowHideMainWindow()
        {
            if (MainWindow == null)
            {
                return;
            }

            if (MainWindow.IsVisible)
            {
                MainWindow.Hide();
            }
            else
            {
                MainWindow.Show();
                if (MainWindow.WindowState == WindowState.Minimized)
                {
                    MainWindow.WindowState = WindowState.Normal;
                }
                MainWindow.Activate();
            }
        }

        public void ShowBalloonTip(string title, string text, int timeout, ToolTipIcon icon)
        {
            NotifyIcon.ShowBalloonTip(timeout, title, text, icon);
        }

        public void Hide()
        {
            NotifyIcon.Visible = false;
        }

        /// <summary>
        /// The dialogs are owned by the main window, so it is shown first when it sits in the tray.
        /// </summary>
        private void Run(ICommand command)
        {
            if (command == null)
            {
                return;
            }

            if (!IsMainWindowVisible)
            {
                ShowHideMainWindow();
            }
            command.Execute(null);
        }

        /// <summary>
        /// The main window otherwise turns its closing into hiding, so it is made closable before
        /// the application shuts down.
        /// </summary>
        private static void Exit()
        {
            if (App.MainWindowVm != null)
            {
                App.MainWindowVm.IsClosable = true;
            }
            Application.Current.Shutdown();
        }

        private static string Label(string key)
        {
            return (string)Application.Current.FindResource(key);
        }
    }
}
