/*
 * Checks MUI cache values under HKCU, where each value name is a program path, and reports names
 * whose program is gone. StartAnalyze visits two keys in turn and skips names starting with "@" or
 * "langid". On Windows 6.2 and later it shortens the path first. It then passes the path to
 * CheckFileExist together with the value's data and kind. UpdateProgress is called once after each
 * key.
 */
using System;
using Microsoft.Win32;
using intfs;
using System.IO;
using rf.SubModules;

namespace rf.SubModules
{
    class RFMuiCacheSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_MUICACHE_SUBMODULENAME;
            }
        }

        private static readonly string[] _arrHKCUHives = { @"Software\Microsoft\Windows\ShellNoRoam\MUICache",
                                                           @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache" };

        
        protected override void StartAnalyze()
        {
            RegistryKey rk = Registry.CurrentUser;
            // The root rights are read once and reused for both keys.
            UserAccessRights uar = new UserAccessRights(rk);
            foreach (string hive in _arrHKCUHives)
            {
                CheckStopped();
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    try
                    {
                        UserAccessRights hiveUar = new UserAccessRights(rk, hive);
                        if (hiveUar.canReadKey() && hiveUar.canWriteKey())
                        {
                            using (RegistryKey rkMui = rk.OpenSubKey(hive, true))
                            {
                                if (rkMui != null)
                                {
                                    string[] keyVals = rkMui.GetValueNames();

                                    foreach (string keyVal in keyVals)
                                    {
                                        // This sits outside the per-value try, and the outer catch
                                        // only handles SecurityException, so a stop leaves the
                                        // method.
                                        CheckStopped();
                                        try
                                        {
                                            string keyValShort = keyVal.ToLowerInvariant();
                                            // The lowercased copy is only used for this test. The
                                            // original name is kept for the path and for the value
                                            // lookups.
                                            if (!keyValShort.StartsWith("@") && !keyValShort.StartsWith("langid"))
                                            {
                                                string checkPath = keyVal;
                                                // Applies to Windows version 6.2 and later: a major
                                                // version above 6, or 6 with a minor version of at
                                                // least 2.
                                                if ((System.Environment.OSVersion.Version.Major > 6) || 
                                                    ((System.Environment.OSVersion.Version.Major == 6) && 
                                                    (System.Environment.OSVersion.Version.Minor >= 2)))
                                                {
                                                    // JustCheckFileExist returns true when the name is
                                                    // not an existing file. In that case the last
                                                    // extension is dropped and the shortened path is
                                                    // checked instead.
                                                    if (JustCheckFileExist(checkPath))
                                                    {
                                                        // For example, "c:\app\x.exe.friendlyappname"
                                                        // becomes "c:\app\x.exe".
                                                        checkPath = string.Format(@"{0}\{1}", Path.GetDirectoryName(checkPath), 
                                                            Path.GetFileNameWithoutExtension(checkPath));
                                                    }
                                                }
                                                // The original name, data and kind are passed on so
                                                // the callback can delete that exact value.
                                                CheckFileExist(checkPath, rk, hive, keyVal, rkMui.GetValue(keyVal),
                                                    rkMui.GetValueKind(keyVal));
                                            }
                                        }
                                        catch (System.Exception)
                                        {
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
                UpdateProgress();
            }
        }
    }
}
