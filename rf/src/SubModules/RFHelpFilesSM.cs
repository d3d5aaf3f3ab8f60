/*
 * Checks the values under two HKLM help keys. Each value's data is treated as a location and its
 * name as a file inside that location, and CheckFileExist reports the values whose file cannot be
 * found. Progress rises by an equal share after each of the two keys.
 */
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Security.Principal;
using intfs;

namespace rf.SubModules
{
    class RFHelpFilesSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_HELPFILES_SUBMODULENAME;
            }
        }

        private static readonly string[] _arrHKLMHives = {                                                             
                                                @"SOFTWARE\Microsoft\Windows\HTML Help",
                                                @"SOFTWARE\Microsoft\Windows\Help"
                                                        };


        protected override void Init()
        {
            base.Init();
            // 100 / 2 gives 50 per key, so the two UpdateProgress calls together reach 100.
            mProgressDelta = 100 / _arrHKLMHives.Length;
        }

        protected override void StartAnalyze()
        {
            RegistryKey rk = Registry.LocalMachine;
            // The root rights are read once and reused for each key.
            UserAccessRights uar = new UserAccessRights(rk);
            foreach (string hive in _arrHKLMHives)
            {
                CheckStopped();
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    try
                    {
                        UserAccessRights hiveUar = new UserAccessRights(rk, hive);
                        if (hiveUar.canReadKey() && hiveUar.canWriteKey())
                        {
                            using (RegistryKey rkHF = rk.OpenSubKey(hive, true))
                            {
                                if (rkHF != null)
                                {
                                    string[] vals = rkHF.GetValueNames();

                                    foreach (string val in vals)
                                    {
                                        CheckStopped();
                                        string path = GetStringRegValue(rkHF, val);
                                        if (path != null)
                                        {
                                            // Data and name are joined with "//". For example,
                                            // data "c:\help" and name "a.chm" give
                                            // "c:\help//a.chm".
                                            string valToCheck = path + "//" + val;
                                            CheckFileExist(valToCheck, rk, hive, val, path, rkHF.GetValueKind(val));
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
                // Runs even when a key was skipped or missing, so each key always adds its 50
                // points.
                UpdateProgress();
            }
        }
    }
}
