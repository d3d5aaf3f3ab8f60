/*
 * Looks through the HKLM App Paths key for application registrations that are empty or point to a
 * missing program. StartAnalyze lists every application subkey and passes its full path to
 * ProcessSubkey, checking for a stop after each one. A subkey is reported for deletion as a whole
 * when it holds no values and no subkeys. It is also reported when its only entry is a default
 * value that is not a string, or whose file, resolved by GetFilePath, does not exist. Keys with
 * any other content are left in place.
 */
using Microsoft.Win32;
using intfs;
using rf.SubModules;

namespace rf.SubModules
{
    class RFAppPathSM : SubModuleBase
    {
        private static string _HKLMHive = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";

        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_APPPATH_FILEEXTS_SUBMODULENAME;
            }
        }

        private RegistryKey _mKeyRoot = Registry.LocalMachine;

        protected override void StartAnalyze()
        {
            try
            {
                UserAccessRights uar = new UserAccessRights(_mKeyRoot);
                if (uar.canReadKey() && uar.canEnumerateSubKeys())
                {
                    using (RegistryKey rkAppPaths = _mKeyRoot.OpenSubKey(_HKLMHive, false))
                    {
                        if (rkAppPaths != null)
                        {
                            string[] apps = rkAppPaths.GetSubKeyNames();
                            for (int i = 0; i < apps.Length; i++)
                            {
                                // The path is relative to HKLM, for example
                                // "SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\app.exe".
                                ProcessSubkey(_HKLMHive + "\\" + apps[i]);

                                // No progress is reported per item here. Start sets 100 once
                                // StartAnalyze returns.
                                CheckStopped();
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
            }
        }

        protected void ProcessSubkey(string subkey)
        {
            try
            {
                UserAccessRights uar = new UserAccessRights(_mKeyRoot, subkey);
                // Write rights are needed because the subkey is opened writable below.
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    using (RegistryKey rk = _mKeyRoot.OpenSubKey(subkey, true))
                    {
                        if (rk != null)
                        {
                            CheckStopped();//если стоп, то не создаем нового ключа uar

                            uar = new UserAccessRights(_mKeyRoot);
                            if (uar.canReadKey() && uar.canEnumerateSubKeys())
                            {
                                bool deleteEmptyKey = false;
                                // Values and subkeys are counted together. Zero entries means an
                                // empty key; exactly one entry may be a lone default value.
                                int values = rk.ValueCount + rk.SubKeyCount;
                                if (values == 0)
                                {
                                    deleteEmptyKey = true;
                                }
                                else if (values == 1)
                                {

                                    string[] valueNames = rk.GetValueNames();
                                    // With one entry and no value names, that entry is a subkey,
                                    // so the key is kept.
                                    if (valueNames.Length > 0)
                                    {
                                        // An empty name is the default value. A single named value
                                        // leaves the key untouched.
                                        if (valueNames[0].Length == 0)//обрабатываем только ключ Default
                                        {
                                            string defVal = GetStringRegValue(rk, "");
                                            if (defVal == null)
                                            {
                                                // A default value that is not a string counts the
                                                // same as an empty key.
                                                deleteEmptyKey = true;
                                            }
                                            else
                                            {
                                                string filePath = GetFilePath(defVal);
                                                // JustCheckFileExist returns true when the file is
                                                // missing, so a missing program marks the key for
                                                // removal.
                                                deleteEmptyKey = JustCheckFileExist(filePath);
                                            }
                                        }
                                    }
                                }

                                if (deleteEmptyKey)
                                {
                                    // A null value name and null data stand for the whole key.
                                    // ValueForDelete then requires the delete right rather than
                                    // the set-value right.
                                    ValueForDelete(_mKeyRoot, subkey, null, null, RegistryValueKind.Unknown);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException)
            {
            }
        }
    }
}
