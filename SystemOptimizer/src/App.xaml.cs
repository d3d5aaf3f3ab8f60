/*
 * Runs the WPF app as a single instance with a tray icon and a splash window. A named event links
 * instances: a later launch shuts itself down and sets the event. The first instance's background
 * listener then resets the event and, on the UI dispatcher, shows the main window if it is hidden.
 * Otherwise startup installs an unhandled-exception logger, merges a culture-specific XAML
 * dictionary when the file exists, and shows the splash.
 */
namespace SystemOptimizer
{
    using GalaSoft.MvvmLight.Threading;
    using System;
    using System.IO;
    using System.Threading;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using Controls;
    using ErrorReporting;
    using Services;
    using Helpers;
    using ViewModel;
    using Windows;
    using intfs;

    public partial class App
    {
        static App()
        {
            // Runs once before any App member is used, so the MvvmLight dispatcher helper is ready
            // before startup code runs.
            DispatcherHelper.Initialize();
        }

        private static void ApplicationThreadException(object sender, UnhandledExceptionEventArgs une)
        {
            var rp = new ErrorReporter();
            rp.LogError((Exception)une.ExceptionObject, true);
        }

        private void InstallExceptionHandler()
        {
            AppDomain.CurrentDomain.UnhandledException += ApplicationThreadException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The event is manual-reset, so the listener must Reset it after each wake, or WaitOne
            // would return at once forever.
            var eventWaitHandle = NamedEvents.OpenOrCreate("SystemOptimizerListener", false, EventResetMode.ManualReset);
            if (RunOnlyOneClass.CheckRunProgram("SystemOptimizer"))
            {
                // A second instance quits and signals the first one. Returning skips all setup, so
                // TrayIcon stays null in this process.
                Current.Shutdown();
                eventWaitHandle.Set();
                return;
            }

            //запуск потока будет слушать сигнал о повторном запуске программы, 
            var tr = new Thread(StartListener) {IsBackground = true};
            // Array order matters: StartListener reads index 0 as the wait handle and index 1 as
            // the dispatcher.
            tr.Start(new object[] { eventWaitHandle, Dispatcher });
            //устанвливаем перехватчик exception
            InstallExceptionHandler();

            Options.SetLanguageForThread();

            var locale = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            // Example: culture "ru" gives <exe folder>\Resources\Languages\ru.xaml. If that file
            // is absent, only the default resources are used.
            var pathLocaleRes = $@"{
                                  Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath)
                              }\Resources\Languages\{locale}.xaml";
            if (File.Exists(pathLocaleRes))
            {
                using (var stream = File.OpenRead(pathLocaleRes))
                {
                    var language = XamlReader.Load(stream) as ResourceDictionary;
                    Current.Resources.MergedDictionaries.Add(language);
                }
            }

            TrayIcon = new TrayIcon();
            var svm = new SplashWindowVM();
            var sw = new SplashWindow
            {
                DataContext = svm,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            sw.Show();
        }

        void StartListener(object param)
        {
            var eventWaitHandle = (param as object[])?[0] as EventWaitHandle;
            var disp = (param as object[])?[1] as Dispatcher;
            while (true)
            {
                eventWaitHandle?.WaitOne();
                eventWaitHandle?.Reset();
                // Invoke marshals the work to the UI thread, because TrayIcon and its windows
                // belong to that thread.
                disp.Invoke((Action)(() =>
                {
                    if (TrayIcon != null && !TrayIcon.IsMainWindowVisible)
                        TrayIcon.ShowHideMainWindow();
                }));
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            // The null check covers the second-instance path, which exits before TrayIcon is
            // created.
            TrayIcon?.Hide();
        }

        class TTest
        {

            public static TTest GetTest()
            {
                return null;
            }

            public void foo()
            {
            }
        }


        public static TrayIcon TrayIcon { get; private set; }
        public static MainWindowVM MainWindowVm { get; set; }

    }
}
