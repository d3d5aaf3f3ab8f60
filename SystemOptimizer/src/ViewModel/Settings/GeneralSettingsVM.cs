/*
 * Backs the general settings page: bindable flags for startup, tray, updates and a daily or weekly
 * scan schedule, moved to and from storage by handing the whole view model to
 * CommonSettingsService through UpdateData and SaveData. The language list is built once in the
 * constructor from resource dictionary files beside the executable. Picking a language asks
 * whether to restart now; a yes saves the settings, starts a new instance and exits this one.
 * OwnerWindow should be set before the commands run, since both the reports dialog and the restart
 * prompt use it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Forms = System.Windows.Forms;
using CleaningReportsDialogService = SystemOptimizer.Services.CleaningReportsDialogService;
using Controllers = SystemOptimizer.Services.Controllers;
using MessageBoxDialogService = SystemOptimizer.Services.MessageBoxDialogService;

namespace SystemOptimizer.ViewModel.Settings
{
    public class GeneralSettingsVM : ViewModelBase, IPersistentVM
    {
        public GeneralSettingsVM()
        {
            ViewReportsCommand = new RelayCommand(showReportsDialog);
            LanguageChangedCommand = new RelayCommand(onLanguageChanged);
            // Built once per instance, so language files added later show up only in a new
            // instance.
            initLanguagesList();
        }

        private LanguageVM _language;
        public LanguageVM Language 
        {
            get { return _language; }
            set
            {
                _language = value;
                RaisePropertyChanged(() => Language);
            }
        }

        /// <summary>
        /// Filled by initLanguagesList; it is empty rather than null when the languages folder does
        /// not exist.
        /// </summary>
        public List<LanguageVM> Languages { get; set; }

        private Boolean _startWhenSystemStarts;
        public Boolean StartWhenSystemStarts
        {
            get { return _startWhenSystemStarts; }
            set
            {
                _startWhenSystemStarts = value;
                RaisePropertyChanged(() => StartWhenSystemStarts);
            }
        }

        private Boolean _startScanningWhenProgramStarts;
        public Boolean StartScanningWhenProgramStarts
        {
            get { return _startScanningWhenProgramStarts; }
            set
            {
                _startScanningWhenProgramStarts = value;
                RaisePropertyChanged(() => StartScanningWhenProgramStarts);
            }
        }

        private Boolean _minimizeToTray;
        public Boolean MinimizeToTray
        {
            get { return _minimizeToTray; }
            set
            {
                _minimizeToTray = value;
                RaisePropertyChanged(() => MinimizeToTray);
            }
        }

        private Boolean _autoUpdate;
        public Boolean AutoUpdate 
        {
            get { return _autoUpdate; }
            set
            {
                _autoUpdate = value;
                RaisePropertyChanged(() => AutoUpdate);
            }
        }

        private Boolean _isScheduled;
        public Boolean IsScheduled 
        {
            get { return _isScheduled; }
            set
            {
                _isScheduled = value;
                RaisePropertyChanged(() => IsScheduled);
            }
        }

        private Boolean _isEveryDayStart;
        public Boolean IsEveryDayStart
        {
            get { return _isEveryDayStart; }
            set
            {
                _isEveryDayStart = value;
                RaisePropertyChanged(() => IsEveryDayStart);
            }
        }

        private DateTime? _dailyStartTime;
        public DateTime? DailyStartTime
        {
            get { return _dailyStartTime; }
            set
            {
                _dailyStartTime = value;
                RaisePropertyChanged(() => DailyStartTime);
            }
        }

        private Boolean _isEveryWeekStart;
        public Boolean IsEveryWeekStart
        {
            get { return _isEveryWeekStart; }
            set
            {
                _isEveryWeekStart = value;
                RaisePropertyChanged(() => IsEveryWeekStart);
            }
        }

        private DateTime? _weeklyStartTime;
        public DateTime? WeeklyStartTime
        {
            get { return _weeklyStartTime; }
            set
            {
                _weeklyStartTime = value;
                RaisePropertyChanged(() => WeeklyStartTime);
            }
        }

        private Boolean _sunday;
        public Boolean Sunday
        {
            get { return _sunday; }
            set
            {
                _sunday = value;
                RaisePropertyChanged(() => Sunday);
            }
        }

        private Boolean _monday;
        public Boolean Monday
        {
            get { return _monday; }
            set
            {
                _monday = value;
                RaisePropertyChanged(() => Monday);
            }
        }

        private Boolean _tuesday;
        public Boolean Tuesday
        {
            get { return _tuesday; }
            set
            {
                _tuesday = value;
                RaisePropertyChanged(() => Tuesday);
            }
        }

        private Boolean _wednesday;
        public Boolean Wednesday
        {
            get { return _wednesday; }
            set
            {
                _wednesday = value;
                RaisePropertyChanged(() => Wednesday);
            }
        }

        private Boolean _thursday;
        public Boolean Thursday
        {
            get { return _thursday; }
            set
            {
                _thursday = value;
                RaisePropertyChanged(() => Thursday);
            }
        }

        private Boolean _friday;
        public Boolean Friday
        {
            get { return _friday; }
            set
            {
                _friday = value;
                RaisePropertyChanged(() => Friday);
            }
        }

        private Boolean _saturday;
        public Boolean Saturday
        {
            get { return _saturday; }
            set
            {
                _saturday = value;
                RaisePropertyChanged(() => Saturday);
            }
        }

        public ICommand ViewReportsCommand { get; set; }

        public ICommand LanguageChangedCommand { get; set; }

        /// <summary>
        /// Packs the seven day flags Monday first, so index 0 is Monday and index 6 is Sunday. The
        /// getter builds a new array on each call, so changing an element of the returned array
        /// leaves the properties as they were; the setter reads indexes 0 to 6 and throws
        /// IndexOutOfRangeException for an array shorter than seven.
        /// </summary>
        public Boolean[] ScheduledDays
        {
            get { return new [] { Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday }; }
            set
            {
                Monday = value[0];
                Tuesday = value[1];
                Wednesday = value[2];
                Thursday = value[3];
                Friday = value[4];
                Saturday = value[5];
                Sunday = value[6];
            }
        }

        /// <summary>
        /// Used as the parent of the reports dialog and as the owner of the restart prompt; nothing
        /// in this class sets it.
        /// </summary>
        public Window OwnerWindow { get; set; }

        private void showReportsDialog()
        {
            var cleaningReportVM = new CleaningReportWindowVM();
            // The reports view model gets this page's window as its parent before the dialog is
            // shown.
            cleaningReportVM.ParentWindow = OwnerWindow;
            var cleaningReportsService = new CleaningReportsDialogService();
            cleaningReportsService.ShowDialog(cleaningReportVM);
        }

        /// <summary>
        /// Passes this view model to CommonSettingsService.LoadSettings so the stored values can be
        /// loaded into its properties; SaveData passes it the other way.
        /// </summary>
        public void UpdateData()
        {
            Controllers.CommonSettingsService.LoadSettings(this);
        }

        public void SaveData()
        {
            Controllers.CommonSettingsService.SaveSettings(this);
        }

        private void initLanguagesList()
        {
            Languages = new List<LanguageVM>();
            // The path is built from the executable's folder, giving a folder path that ends in
            // Resources\Languages\.
            string sLanguagesFolderPath = String.Format("{0}\\Resources\\Languages\\", System.IO.Path.GetDirectoryName(Forms.Application.ExecutablePath));
            if (Directory.Exists(sLanguagesFolderPath))
            {
                ResourceDictionary languageResDic;
                foreach (var languageFile in Directory.GetFiles(sLanguagesFolderPath))
                {
                    // Every file in the folder is parsed, whatever its extension; content that
                    // parses but is not a ResourceDictionary becomes null through the as cast and
                    // is skipped, and an exception from XamlReader.Load leaves the constructor.
                    using (var stream = File.OpenRead(languageFile))
                        languageResDic = XamlReader.Load(stream) as ResourceDictionary;
                    // Only dictionaries with a LanguageName entry are listed, and that entry's
                    // value becomes the displayed title.
                    if (languageResDic != null && languageResDic["LanguageName"] != null)
                    {
                        // The file name without extension becomes the language code and the flag
                        // file name; for example, de.xaml gives "de" and looks for
                        // Resources\Flags\de.png, leaving the icon null if that file is missing.
                        var isoLanguage = System.IO.Path.GetFileNameWithoutExtension(languageFile);
                        var sLanguageTitle = languageResDic["LanguageName"];
                        var sFlagUri = String.Format("{0}\\Resources\\Flags\\{1}.png", System.IO.Path.GetDirectoryName(Forms.Application.ExecutablePath), isoLanguage);
                        Languages.Add(new LanguageVM {TwoLetterISOLanguageName = isoLanguage, LanguageTitle = sLanguageTitle.ToString(), LanguageIcon = File.Exists(sFlagUri) ? new BitmapImage(new Uri(sFlagUri)) : null});
                    }
                }
            }
        }

        private void onLanguageChanged()
        {
            // Assigning the property to itself raises PropertyChanged for Language again, even
            // though the value stays the same.
            Language = Language;
            var messageBoxService = new MessageBoxDialogService();
            var isRestarted = messageBoxService.ShowDialog((String)Application.Current.FindResource("SettingsWindow_LanguageChangeDialogTitle"),
                                            (String)Application.Current.FindResource("SettingsWindow_ChengesEffectAfterRestartMessage"),
                                            OwnerWindow,
                                            MessageBoxWindowVM.MessageBoxButtons.YesNo);
            // ShowDialog returns a nullable bool; only an explicit true restarts, while false or
            // null leave the app running and save nothing here, with Language keeping the new
            // selection.
            if (isRestarted != null && (bool)isRestarted)
            {
                // The tray icon is hidden and the settings, including the chosen language, are
                // saved before the new process starts from the application assembly's path, and
                // then this process ends with exit code 0.
                App.TrayIcon.Hide();
                Controllers.CommonSettingsService.SaveSettings(this);
                Process.Start(Application.ResourceAssembly.Location);
                Environment.Exit(0);
            }
        }
    }
}
