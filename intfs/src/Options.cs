/*
 * Stores the application's settings as values under a per-user registry key, mostly in an options
 * subkey, with counters, a statistics string and the install folder one level up in the product
 * key. Public properties and helpers all go through a few primitives:
 * GetDWordOption/SetDWordOption for integers and booleans, and GetStringOption/SetStringOption for
 * text and dates. Each primitive opens the options key itself unless the caller passes an already
 * open key, and it closes only keys it opened. Booleans are stored as DWORD 0 or 1, except the
 * run-at-startup flag, which is diverted to the Windows Run key. Most accesses swallow exceptions
 * and fall back to a default, and the schedule settings are read and written together as one
 * CScheduleInfo from their own subkey.
 */
using System;
using System.IO;
using Microsoft.Win32;
using System.Reflection;
using System.Globalization;
using System.Threading;

namespace intfs
{
	/// <summary>
	/// Every member is static, so the class works as a process-wide settings store; its only cached
	/// state is the hardware id.
	/// </summary>
	public class Options
	{
		//registry name strings
		public static string RUN_WHEN_SYSTEM_STARTS = "RunOnSystemStart";
		public static string START_SCAN_ON_PROGRAM_RUN = "StartScanOnProgramRun";
		public static string MINIMIZE_TO_TRAY = "MinToTray";
		public static string AUTO_UPDATE = "AutoUpdate";

        public static string MODULE_INFO_ISSUESFOUND = "ModuleIssuesFound";
        public static string MODULE_INFO_LAST_SCAN = "AutoUpdate";

		public static string MAGIC_KEY = "MagicKey";
		public static string DELETE_EMULATION = "DeleteEmulation";
        public static string LANGUAGE_VALUE = "Language";
        //common
        private static string LIC_VALUE = "Item";
        private static string HARDWARE_ID = "hardware_id";
        private static string CAN_BE_KILLED = "CanKill";
        private static string LAUNCH_COUNT = "lc";
        private static string SCANS_COUNT = "sc";
        private static string STAT_STRING = "stat_string";
        private static string ANALITYCS_FIRST_OTSTUK = "afo";
        private static string ANALITYCS_INI_INFO_SENT = "asii";
        private static string ANALITYCS_LAST_SOFTWARE_SENT = "alss";
        private static string ANALITYCS_LAST_DAILY_SENT = "alds";

        /// <summary>
        /// These names build the key tree: Software, then company, then product, then Options, with
        /// ScheduleOptions, ModuleOptions and ModulesInfo as subkeys of Options.
        /// </summary>
        private static string COMPANY_NAME = "DORVETEC";
        private static string PRODUCT_NAME = "System Optimizer";
        private static string OPTIONS_KEY_NAME = "Options";
        private static string MODULE_OPTIONS_KEY_NAME = "ModuleOptions";
        private static string OPTIONS_SCHEDULE_KEY_NAME = "ScheduleOptions";
        private static string MODULE_INFO_KEY_NAME = "ModulesInfo";

        private static string OPTIONS_SCHEDULE_ENABLE_VALUE = "IsEnable";
        private static string OPTIONS_SCHEDULE_FREQ_VALUE = "Frequency";
        private static string OPTIONS_SCHEDULE_DAILYTIME = "DailyTime";
        private static string OPTIONS_SCHEDULE_WEEKLYTIME = "WeeklyTime";
        private static string OPTIONS_SCHEDULE_DAYS = "Days";

        /// <summary>
        /// The install folder is read from the product key, and the two folder names are appended
        /// to it, or to the working directory when it is not set.
        /// </summary>
        private static string INSTALL_FOLDER_VALUE_NAME = "InstallFolder";
        private static string BACKUP_FOLDER_NAME = "RegistryBackup";
        private static string CLEANING_REPORTS_FOLDER_NAME = "CleaningReports";

        /// <summary>
        /// Stored as a DWORD, so EVERY_DAY is 0 and EVERY_WEEK is 1; an unset value reads as 0,
        /// which is EVERY_DAY.
        /// </summary>
        public enum EScheduleFreq { EVERY_DAY, EVERY_WEEK}
        /// <summary>
        /// Holds the schedule settings between the registry and the caller; Days keeps the array
        /// reference it was given, so later changes to that array are seen through this object.
        /// </summary>
        public class CScheduleInfo
        {
            public bool IsEnable;
            public EScheduleFreq ScheduleFreq;
            public DateTime DailyTime;
            public DateTime WeeklyTime;
            public bool[] Days;
            public CScheduleInfo(bool isEnable, EScheduleFreq scheduleFreq, DateTime dailyTime, DateTime weeklyTime, bool[] days)
            {
                IsEnable = isEnable;
                ScheduleFreq = scheduleFreq;
                DailyTime = dailyTime;
                WeeklyTime = weeklyTime;
                Days = days;
            }
        }
        public static bool StartScanOnProgramStart()
        {
            bool startScanOnProgramStart = GetBoolOption(START_SCAN_ON_PROGRAM_RUN, true);
            return startScanOnProgramStart;
        }
        /// <summary>
        /// The language code is saved on the first call and applied only on later calls, and it
        /// affects only the calling thread, so each thread whose UI strings should follow the
        /// setting must call it.
        /// </summary>
        public static void SetLanguageForThread()
        {
            string lng = GetStringOption(LANGUAGE_VALUE, null);
            if (lng == null){
                // On first run nothing is stored, so the current UI language, such as "en", is
                // recorded and the thread culture is left unchanged.
                lng = Thread.CurrentThread.CurrentUICulture    .TwoLetterISOLanguageName;
                SetStringOption(LANGUAGE_VALUE, lng );
            }else{
                // Try to match requested langauge
                foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.AllCultures)) {
                    // Neutral cultures are skipped, so the first specific culture in enumeration
                    // order whose two-letter code matches is chosen; if none matches, the UI
                    // culture stays as it was.
                    if (!ci.IsNeutralCulture && ci.TwoLetterISOLanguageName == lng){
                        Thread.CurrentThread.CurrentUICulture = ci;
                        break;
                    }
                }
            }
        }

		public static bool MinimizeToTray
		{
            get { return GetBoolOption(MINIMIZE_TO_TRAY, false); }
        }
        private static string _hardwareId;
        public static string HardwareId{
            get{
                // Computed on first read and reused for the life of the process; if the call
                // returned null, the ?? would call it again on the next read.
                return _hardwareId ?? (_hardwareId = Hardware.GetId());
            }
        }
        public static bool CanBeKilled
        {
            get { return GetBoolOption(CAN_BE_KILLED, true); }
            set { SetBoolOption(CAN_BE_KILLED, value); }
        }
        public static int ScanCount
        {
            get
            {
                int iScanCount = 0;
                try
                {
                    // ScanCount uses the product key rather than the options key, and CreateSubKey
                    // creates that key if it does not exist yet; any failure leaves the count at
                    // 0.
                    using (RegistryKey rkProduct = Registry.CurrentUser.CreateSubKey(GetProductKeyPath()))
                        iScanCount = GetDWordOption(SCANS_COUNT, 0, rkProduct);
                }
                catch (Exception)
                {
                }
                return iScanCount;
            }
            set
            {
                // Unlike the getter, this has no try, so a registry failure while writing the
                // count reaches the caller.
                using (RegistryKey rkProduct = Registry.CurrentUser.CreateSubKey(GetProductKeyPath()))
                    SetDWordOption(SCANS_COUNT, value, rkProduct);
            }
        }
        public static string SrvStatString
        {
            get
            {
                // Returned as is when the value is missing, is not a string, or the product key
                // cannot be opened.
                string defaultStr = "-500_-500_linz_test";
                try
                {
                    RegistryKey rkProduct = Registry.CurrentUser.CreateSubKey(GetProductKeyPath());
                    string val = GetStringOption(STAT_STRING, defaultStr, rkProduct);
					defaultStr = val;

                    rkProduct.Close();
                }
                catch (Exception)
                {
                }

				return defaultStr;
            }
        }
        public static int LaunchCount
        {
            get
            {
                // Kept in the options key, unlike ScanCount, which lives one level up.
                int iLaunchCount = GetDWordOption(LAUNCH_COUNT, 0);
                return iLaunchCount;
            }
            set
            {
                SetDWordOption(LAUNCH_COUNT, value);
            }
        }
        public static bool FirstOtstukMade
        {
            get
            {
                bool bFirstOtstuk = GetBoolOption(ANALITYCS_FIRST_OTSTUK, false);
                return bFirstOtstuk;
            }
            set
            {
                SetBoolOption(ANALITYCS_FIRST_OTSTUK, value);
            }
        }
        public static bool AnalyticsInitialInfoSent
        {
            get
            {
                bool bAnInsent = GetBoolOption(ANALITYCS_INI_INFO_SENT, false);
                return bAnInsent;
            }
            set
            {
                SetBoolOption(ANALITYCS_INI_INFO_SENT, value);
            }
        }
        public static DateTime? AnalyticsLastSoftwareListSentDate
        {
            get
            {
                DateTime? result = GetDateTimeOption(ANALITYCS_LAST_SOFTWARE_SENT);
                return result;
            }
            set
            {
                // Assigning null is ignored, so it leaves the stored date in place rather than
                // clearing it.
                if (value.HasValue)
                {
                    SetDateTimeOption(ANALITYCS_LAST_SOFTWARE_SENT, value.Value);
                }
            }
        }
        public static DateTime? AnalyticsLastActivityListSentDate
        {
            get
            {
                DateTime? result = GetDateTimeOption(ANALITYCS_LAST_DAILY_SENT);
                return result;
            }
            set 
            {
                if (value.HasValue)
                {
                    SetDateTimeOption(ANALITYCS_LAST_DAILY_SENT, value.Value);
                }
            }
        }
        
        public static string GetLicenseString()
        {
            // An unset license reads as an empty string, never null.
            string licString = GetStringOption(LIC_VALUE, "");
            return licString;
        }

        public static void SetLicenseString(string licString)
        {
            try
            {
                // Failures are swallowed, so the caller cannot tell whether the license was saved.
                RegistryKey rkOptions = Registry.CurrentUser.CreateSubKey(GetOptionsKeyPath());
                if (rkOptions != null)
                {
                    rkOptions.SetValue(LIC_VALUE, licString, RegistryValueKind.String);
                    rkOptions.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        private static DateTime? GetDateTimeOption(string option)
        {
            DateTime? val = null;
            // Dates are kept as text written by SetDateTimeOption; a missing value gives null.
            string strDt = GetStringOption(option, null);
            if (strDt != null)
            {
                // Parsing uses the current culture, which matches the format SetDateTimeOption
                // writes; it is outside any try, so text that does not parse throws to the caller.
                val = DateTime.Parse(strDt);
            }
            return val;
        }
        private static void SetDateTimeOption(string option, DateTime dt)
        {
            // The default ToString uses the current culture's general format, which keeps seconds
            // but drops fractions, so 14:05:30.750 reads back as 14:05:30.
            string strDt = dt.ToString();
            SetStringOption(option, strDt);
        }
        
        public static void SetStringOption(string option, string value)
        {
            try
            {
                RegistryKey rkOptions = Registry.CurrentUser.CreateSubKey(GetOptionsKeyPath());
                if (rkOptions != null)
                {
                    rkOptions.SetValue(option, value, RegistryValueKind.String);
                    rkOptions.Close();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// A passed key is used and left open; otherwise the options key is created if needed, read
        /// and closed. A missing value, a non-string kind such as DWORD, or any exception yields
        /// defValue, while an empty string that is stored is returned unchanged.
        /// </summary>
        public static string GetStringOption(string option, string defValue = null, RegistryKey regKey = null) 
        {
            string value = null;
            try
            {
                bool bNeedClose = false;
                RegistryKey rkOptions = regKey;
                if (rkOptions == null)
                {
                    rkOptions = Registry.CurrentUser.CreateSubKey(GetOptionsKeyPath());
                    bNeedClose = rkOptions != null;
                }
                if (rkOptions != null)
                {
                    value = GetStringRegValue(rkOptions, option);
                    if (bNeedClose)
                    {
                        rkOptions.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            if (value == null)
            {
                value = defValue;
            }
            return value;
        }
        
        /// <summary>
        /// Returns true only when the write succeeded; for the run-at-startup option regKey is
        /// ignored and the Run key is used instead.
        /// </summary>
        public static bool SetBoolOption(string option, bool bValue, RegistryKey regKey = null)
        {
            bool res = false;
            if (option == RUN_WHEN_SYSTEM_STARTS)
            {
                res = AddToRunAtStartUp(bValue);
            }
            else
            {
                // true becomes 1 and false becomes 0.
                int iValue = Convert.ToInt32(bValue);
                res = SetDWordOption(option, iValue, regKey);
            }
            return res;
        }
        // With no default given, an unset option reads as on, as StartScanOnProgramStart reads it.
        public static bool GetBoolOption(string option, bool defValue = true, RegistryKey regKey = null)
        {
            bool val = false;
            if (option == RUN_WHEN_SYSTEM_STARTS)
            {
                val = IsRunAtStartUp();
            }
            else
            {
                int iDefVal = Convert.ToInt32(defValue);
                int iVal = GetDWordOption(option, iDefVal, regKey);
                // Any nonzero DWORD reads as true, so a stored 2 counts as on.
                val = Convert.ToBoolean(iVal);
            }
            return val;
        }
        /// <summary>
        /// Writes to the given key or to the options key, and closes only a key it opened itself;
        /// it returns false if any exception occurred.
        /// </summary>
        public static bool SetDWordOption(string option, int value, RegistryKey regKey = null) 
        {
            bool res = false;
            try
            {
                RegistryKey rkWantedRegKey = null;
                bool bNeedToClose = true;
                if (regKey != null)
                {
                    rkWantedRegKey = regKey;
                    bNeedToClose = false;
                }
                else
                {
                    rkWantedRegKey = Registry.CurrentUser.CreateSubKey(GetOptionsKeyPath());
                    bNeedToClose = true;
                }
                if (rkWantedRegKey != null)
                {
                    rkWantedRegKey.SetValue(option, value, RegistryValueKind.DWord);
                    res = true;
                    if (bNeedToClose)
                    {
                        rkWantedRegKey.Close();
                    }
                }
            }
            catch (Exception)
            {
            }
            return res;
        }
        /// <summary>
        /// RegistryKey.GetValue returns defaultValue when the value is absent, so a missing option
        /// and an unreadable key both end as the default.
        /// </summary>
        public static int GetDWordOption(string option, int defaultValue, RegistryKey regKey = null) 
        {
            object val = defaultValue;
            try
            {
                RegistryKey rkWantedKey = null;
                if (regKey != null)
                {
                    rkWantedKey = regKey;
                }
                else
                {
                    rkWantedKey = Registry.CurrentUser.CreateSubKey(GetOptionsKeyPath());
                }
                if (rkWantedKey != null)
                {
                    val = rkWantedKey.GetValue(option, defaultValue);
                    // A key the caller passed in stays open for the caller to reuse and close.
                    if (regKey == null)
                        rkWantedKey.Close();
                }
            }
            catch (Exception)
            {
            }
            // The conversion runs after the try and applies to whatever GetValue returned, both
            // the boxed DWORD and the default.
            return Convert.ToInt32(val);
        }

        /// <summary>
        /// The getter returns null if the schedule key cannot be opened or any step throws, so
        /// callers must handle null. An empty key yields enabled, every day, 02:00 for both times
        /// and all seven days on.
        /// </summary>
        public static CScheduleInfo ScheduleInfo 
        {
            get 
            {
                CScheduleInfo res = null;
                try
                {
                    RegistryKey rkSchedule = Registry.CurrentUser.CreateSubKey(GetScheduleOptionsKeyPath());
                    if (rkSchedule != null)
                    {
                        bool[] defaultDays = new bool[] { true, true, true, true, true, true, true };
                        string[] defaultDaysStr = SmallArrayConverter.ConvertToStringArray(defaultDays);
                        bool bIsEnable = GetBoolOption(OPTIONS_SCHEDULE_ENABLE_VALUE, true, rkSchedule);
                        // The cast accepts any stored integer, so a value other than 0 or 1 gives
                        // an enum value with no name.
                        EScheduleFreq scheduleFreq = (EScheduleFreq)GetDWordOption(OPTIONS_SCHEDULE_FREQ_VALUE, 0, rkSchedule);
                        DateTime dailyTime = GetTime(rkSchedule, OPTIONS_SCHEDULE_DAILYTIME);
                        DateTime weeklyTime = GetTime(rkSchedule, OPTIONS_SCHEDULE_WEEKLYTIME);
                        // If Days was stored with another kind, the cast throws and the whole
                        // getter returns null.
                        string[] regDaysVal = (string[])rkSchedule.GetValue(OPTIONS_SCHEDULE_DAYS, defaultDaysStr);
                        bool[] days = SmallArrayConverter.ConvertToBoolArray(regDaysVal);
                        res = new CScheduleInfo(bIsEnable, scheduleFreq, dailyTime, weeklyTime, days);
                        rkSchedule.Close();
                    }
                }
                catch (Exception)
                {
                }

                return res;
            }
            // Times are saved as culture-formatted text for GetTime to parse, and Days as a
            // multi-string of "True"/"False" entries.
            set 
            {
                try
                {
                    RegistryKey rkSchedule = Registry.CurrentUser.CreateSubKey(GetScheduleOptionsKeyPath());
                    if (rkSchedule != null)
                    {
                        SetBoolOption(OPTIONS_SCHEDULE_ENABLE_VALUE, value.IsEnable, rkSchedule);
                        SetDWordOption(OPTIONS_SCHEDULE_FREQ_VALUE, (int)value.ScheduleFreq, rkSchedule);
                        rkSchedule.SetValue(OPTIONS_SCHEDULE_DAILYTIME, value.DailyTime.ToString(), RegistryValueKind.String);
                        rkSchedule.SetValue(OPTIONS_SCHEDULE_WEEKLYTIME, value.WeeklyTime.ToString(), RegistryValueKind.String);
                        string[] days = SmallArrayConverter.ConvertToStringArray(value.Days);
                        rkSchedule.SetValue(OPTIONS_SCHEDULE_DAYS, days, RegistryValueKind.MultiString);
                        rkSchedule.Close();
                    }
                }
                catch (Exception)
                {
                }
            }

        }
        /// <summary>
        /// A missing, empty or non-string value gives 1 January 2000 at 02:00; bad text makes
        /// DateTime.Parse throw, which the ScheduleInfo getter catches.
        /// </summary>
        private static DateTime GetTime(RegistryKey key, string option)
        {
            DateTime time;
            string tstrVal = GetStringRegValue(key, option);
            if (string.IsNullOrEmpty(tstrVal))
            {
                time = new DateTime(2000, 1, 1, 2, 0, 0);
            }
            else
            {
                time = DateTime.Parse(tstrVal);
            }
            return time;
        }


        /// <summary>
        /// Starts from a path relative to the working directory and switches to the install folder
        /// when the product key holds one. For example, an InstallFolder of C:\App gives
        /// C:\App\RegistryBackup. The directory is created only when the product key exists, and a
        /// failed creation still returns the path.
        /// </summary>
        public static string GetRegistryBackupFolder() 
        { 
            string backupFolder = ".\\"+BACKUP_FOLDER_NAME;
            try
            {
                // Registry key names are case-insensitive, so "SOFTWARE" here opens the same key
                // as the "Software" path built by GetProductKeyPath; OpenSubKey does not create
                // it.
                RegistryKey rkProduct = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + COMPANY_NAME + "\\" + PRODUCT_NAME);
                if (rkProduct != null)
                {
                    string installFolder = (string)rkProduct.GetValue(INSTALL_FOLDER_VALUE_NAME);
                    if (!string.IsNullOrEmpty(installFolder))
                    {
                        backupFolder = installFolder + "\\" + BACKUP_FOLDER_NAME;
                    }
                    System.IO.Directory.CreateDirectory(backupFolder);
                    rkProduct.Close();
                }
            }
            catch (Exception)
            {

            }
            return backupFolder;
        }

        /// <summary>
        /// Follows the same steps as GetRegistryBackupFolder, with the cleaning reports folder name
        /// in place of the backup folder name.
        /// </summary>
        public static string GetCleaningReportsFolder()
        {
            string backupFolder = ".\\" + CLEANING_REPORTS_FOLDER_NAME;
            try
            {
                RegistryKey rkProduct = Registry.CurrentUser.OpenSubKey("SOFTWARE\\" + COMPANY_NAME + "\\" + PRODUCT_NAME);
                if (rkProduct != null)
                {
                    string installFolder = (string)rkProduct.GetValue(INSTALL_FOLDER_VALUE_NAME);
                    if (!string.IsNullOrEmpty(installFolder))
                    {
                        backupFolder = installFolder + "\\" + CLEANING_REPORTS_FOLDER_NAME;
                    }
                    System.IO.Directory.CreateDirectory(backupFolder);
                    rkProduct.Close();
                }
            }
            catch (Exception)
            {
            }
            return backupFolder;
        }

        /// <summary>
        /// Gives the ScheduleOptions subkey under the options key.
        /// </summary>
        public static string GetScheduleOptionsKeyPath()
        {
            string ret = GetOptionsKeyPath() + "\\" + OPTIONS_SCHEDULE_KEY_NAME;
            return ret;
        }
        public static string GetModuleOptionsKeyPath()
        {
            string ret = GetOptionsKeyPath() + "\\" + MODULE_OPTIONS_KEY_NAME;
            return ret;
        }
        /// <summary>
        /// Returns null for a null key, an empty value name, a missing value or a non-string kind.
        /// Because of the empty-name check, a key's default (unnamed) value cannot be read through
        /// this helper.
        /// </summary>
        protected static string GetStringRegValue(RegistryKey rk, string value)
        {
            string val = null;
            try
            {
                if (rk != null && !String.IsNullOrEmpty(value))
                {
                    // GetValueKind throws when the value does not exist, and the catch turns that
                    // into null.
                    RegistryValueKind kindOfValue = rk.GetValueKind(value);
                    if (kindOfValue == RegistryValueKind.String || kindOfValue == RegistryValueKind.ExpandString)
                    {
                        // For ExpandString values, GetValue expands environment variables by
                        // default, so the expanded text is returned.
                        val = (string)rk.GetValue(value);
                    }
                }
            }
            catch (Exception)
            {
                val = null;
            }
            return val;
        }

        public static string GetModuleInfoKeyPath()
        {
            string ret = GetOptionsKeyPath() + "\\" + MODULE_INFO_KEY_NAME;
            return ret;
        }

        private static string GetProductKeyPath()
        {
            string path = "Software\\" + COMPANY_NAME + "\\" + PRODUCT_NAME;
            return path;
        }
        private static string GetOptionsKeyPath()
        {
            string path = GetProductKeyPath() + "\\" + OPTIONS_KEY_NAME;
            return path;
        }
        /// <summary>
        /// Reports true when any value with this name exists in the per-user Run key, whatever path
        /// it holds; the Run key is created if it is absent.
        /// </summary>
        private static bool IsRunAtStartUp()
        {
            bool val = false;
            try
            {
                RegistryKey rkStartUp = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                if (rkStartUp != null)
                {
                    Object str = rkStartUp.GetValue(GetIdInAutoRun());
                    if (str == null)
                    {
                        val = false;
                    }
                    else
                    {
                        val = true;
                    }
                    rkStartUp.Close();
                }
            }
            catch (Exception)
            {
                val = false;
            }
            return val;
        }
        private static bool AddToRunAtStartUp(bool bAdd)
        {
            bool bRes = false;
            try
            {
                RegistryKey rkStartUp = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                if (rkStartUp != null)
                {
                    if (bAdd)
                    {
                        // The entry points to the entry assembly's file, so Windows starts that
                        // executable at logon.
                        rkStartUp.SetValue(GetIdInAutoRun(), Assembly.GetEntryAssembly().Location, RegistryValueKind.String);
                    }
                    else
                    {
                        // Passing false means a missing entry does not throw, so turning the
                        // option off twice still reports success.
                        rkStartUp.DeleteValue(GetIdInAutoRun(), false);
                    }
                    bRes = true;
                    rkStartUp.Close();
                }
            }
            catch (Exception)
            {
                bRes = false;
            }
            return bRes;
        }
        private static string GetIdInAutoRun()
        {
            // The Run entry name joins the company and product names with a dot, so reading and
            // writing the option always use the same entry.
            string nameInAutoRun = COMPANY_NAME + "." + PRODUCT_NAME;
            return nameInAutoRun;
        }
	}

    /// <summary>
    /// Turns the schedule's day flags into strings and back, because the registry stores them as a
    /// multi-string value.
    /// </summary>
    class SmallArrayConverter
    {
        public static string[] ConvertToStringArray(bool[] arr)
        {
            // Overload resolution picks MyConvert(bool) here, since the target delegate takes a
            // bool and returns a string.
            string[] newArray = Array.ConvertAll<bool, string>(arr,MyConvert);
            return newArray;
        }
        public static bool[] ConvertToBoolArray(string[] arr)
        {
            bool[] newArray = Array.ConvertAll<string, bool>(arr,MyConvert);
            return newArray;
        }
        private static bool MyConvert(string str)
        {
            // Convert.ToBoolean accepts "True" or "False" in any letter case and with surrounding
            // spaces trimmed, returns false for null and throws on other text.
            return Convert.ToBoolean(str);
        }
        private static string MyConvert(bool b)
        {
            return Convert.ToString(b);
        }
    }

}
