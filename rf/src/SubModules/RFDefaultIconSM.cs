/*
 * Checks every top-level HKEY_CLASSES_ROOT key for a DefaultIcon subkey whose default value names
 * a file that is missing. StartAnalyze walks the key names and calls FindDefaultIconKey on each.
 * FindDefaultIconKey strips an icon index such as ",0" through GetFilePath and passes the path to
 * CheckFileExist. Progress goes up one point each time another hundredth of the keys has been
 * processed.
 */
using System;
using Microsoft.Win32;
using intfs;
using rf.SubModules;

namespace rf.SubModules
{
    /// <summary>
    /// Класс отвечающий за поиск и обработку ключей-иконок DefaultIcon
    /// </summary>
    class RFDefaultIconSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_DEFICON_FILEEXTS_SUBMODULENAME;
            }
        }

        private static string _sDefIconKey = "DefaultIcon";

        private RegistryKey _rkRoot = Registry.ClassesRoot;

        protected override void StartAnalyze()
        {
            CheckStopped();
            UserAccessRights uar = new UserAccessRights(_rkRoot);
            if (uar.canReadKey() && uar.canEnumerateSubKeys())
            {
                // Any exception ends the walk here, including the StopException from CheckStopped,
                // and Start then goes on to report 100.
                try
                {
                    string[] subKeys = _rkRoot.GetSubKeyNames();

                    // With a delta of 1, each UpdateProgress call adds one percent.
                    mProgressDelta = 1;
                    // For example, 25,000 keys give 250, so progress rises by one after every 250
                    // keys.
                    int numForOnePercent = subKeys.Length / 100;

                    int processed = 0;
                    foreach (string subKey in subKeys)
                    {
                        CheckStopped();
                        FindDefaultIconKey(subKey);
                        processed++;
                        if (processed % numForOnePercent == 0)
                            UpdateProgress();
                    }
                }
                catch (System.Exception)
                {
                }
            }
        }

        private void FindDefaultIconKey(string subkey)
        {
            try
            {
                // For example "txtfile\DefaultIcon". Write rights are checked because the key is
                // opened writable.
                UserAccessRights uar = new UserAccessRights(_rkRoot, subkey + "\\" + _sDefIconKey);
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    using (RegistryKey rk = _rkRoot.OpenSubKey(subkey + "\\" + _sDefIconKey, true))
                    {
                        if (rk != null)
                        {
                            uar = new UserAccessRights(rk);
                            if (uar.canReadKey())
                            {
                                // Only a string default value is checked. Other kinds give null
                                // and the key is skipped.
                                string defVal = GetStringRegValue(rk,"");
                                if (defVal != null)
                                {

                                    string filePath = GetFilePath(defVal);

                                    // Before Windows version 6.2 every key is checked. On 6.2 and
                                    // later, keys whose names start with "AppX" are skipped. For
                                    // example, version 6.1 passes for any key, while 10.0 with
                                    // "AppXabc" does not.
                                    if (((System.Environment.OSVersion.Version.Major <= 6) && 
                                        ((System.Environment.OSVersion.Version.Major != 6) || 
                                        (System.Environment.OSVersion.Version.Minor < 2))) || 
                                        (!subkey.StartsWith("AppX")))
                                    {
                                        CheckFileExist(filePath, _rkRoot, subkey + "\\" + _sDefIconKey, "", defVal, rk.GetValueKind(""));
                                    }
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
