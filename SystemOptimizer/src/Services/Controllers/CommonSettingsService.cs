/*
 * Copies the general settings between the persisted Options store and a GeneralSettingsVM.
 * LoadSettings fills the view model and SaveSettings writes it back. Each direction handles the
 * schedule through a private helper: SetScheduleInfo on load and SaveSchedule on save. Both
 * helpers map the single ScheduleInfo object to and from the view model's schedule fields. Load
 * and save use the same option keys, so a key changed in one method must also change in the other.
 */
using System.Linq;
using intfs;
using SystemOptimizer.ViewModel.Settings;

namespace SystemOptimizer.Services.Controllers
{
    public class CommonSettingsService
    {
        public static void LoadSettings(GeneralSettingsVM settingsVM)
        {
            var languageIso2Name = Options.GetStringOption(Options.LANGUAGE_VALUE);
            // A stored code with no language file falls back to English, the language then shown.
            settingsVM.Language = settingsVM.Languages.FirstOrDefault(x => x.TwoLetterISOLanguageName == languageIso2Name)
                                  ?? settingsVM.Languages.FirstOrDefault(x => x.TwoLetterISOLanguageName == "en");
            settingsVM.StartWhenSystemStarts = Options.GetBoolOption(Options.RUN_WHEN_SYSTEM_STARTS);
            settingsVM.StartScanningWhenProgramStarts = Options.GetBoolOption(Options.START_SCAN_ON_PROGRAM_RUN);
            // The second argument is the negation of the scan-on-start value read just above, so
            // this read must stay after StartScanningWhenProgramStarts is loaded.
            settingsVM.MinimizeToTray = Options.GetBoolOption(Options.MINIMIZE_TO_TRAY, !settingsVM.StartScanningWhenProgramStarts);
            settingsVM.AutoUpdate = Options.GetBoolOption(Options.AUTO_UPDATE);

            SetScheduleInfo(settingsVM);
        }

        public static void SaveSettings(GeneralSettingsVM settingsVM)
        {
            Options.SetBoolOption(Options.RUN_WHEN_SYSTEM_STARTS, settingsVM.StartWhenSystemStarts);
            Options.SetBoolOption(Options.START_SCAN_ON_PROGRAM_RUN, settingsVM.StartScanningWhenProgramStarts);
            Options.SetBoolOption(Options.MINIMIZE_TO_TRAY, settingsVM.MinimizeToTray);
            Options.SetBoolOption(Options.AUTO_UPDATE, settingsVM.AutoUpdate);
            Options.SetStringOption(Options.LANGUAGE_VALUE, settingsVM.Language.TwoLetterISOLanguageName);
            SaveSchedule(settingsVM);
        }

        private static void SaveSchedule(GeneralSettingsVM settingsVM)
        {
            // Every day is the default, and only IsEveryWeekStart switches it to weekly;
            // IsEveryDayStart is not read here.
            var scheduleFreq = Options.EScheduleFreq.EVERY_DAY;
            var dailyTime = settingsVM.DailyStartTime;
            var weeklyTime = settingsVM.WeeklyStartTime;

            if (settingsVM.IsEveryWeekStart)
            {
                scheduleFreq = Options.EScheduleFreq.EVERY_WEEK;
            }

            // Both times are stored whatever the frequency, and the whole ScheduleInfo is replaced
            // in one assignment rather than field by field.
            var scheduleInfo = new Options.CScheduleInfo(settingsVM.IsScheduled, scheduleFreq, (System.DateTime) dailyTime, (System.DateTime) weeklyTime, settingsVM.ScheduledDays);
            Options.ScheduleInfo = scheduleInfo;
        }

        private static void SetScheduleInfo(GeneralSettingsVM settingsVM)
        {
            var info = Options.ScheduleInfo;

            settingsVM.IsScheduled = info.IsEnable;
            // Both frequency flags come from the one stored frequency, so at most one of them is
            // true after loading.
            settingsVM.IsEveryDayStart = info.ScheduleFreq == Options.EScheduleFreq.EVERY_DAY;
            settingsVM.IsEveryWeekStart = info.ScheduleFreq == Options.EScheduleFreq.EVERY_WEEK;
            settingsVM.DailyStartTime = info.DailyTime;
            settingsVM.WeeklyStartTime = info.WeeklyTime;
            settingsVM.ScheduledDays = info.Days;
        }
    }
}
