/*
 * Checks the Drivers32 values under HKLM for entries whose driver file is missing. StartAnalyze
 * reads each string value and resolves a bare name against the folder from GetDriversFolder. It
 * then hands the path to CheckFileExist, which reports the value for deletion. Both the HKLM root
 * and the Drivers32 key must be readable and writable, or nothing is scanned.
 */
using System;
using System.IO;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFDriversSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_DRIVERS_SUBMODULENAME;
            }
        }

        private static string _sDriversKey = @"Software\Microsoft\Windows NT\CurrentVersion\Drivers32";


        /// <summary>
        /// Value data is either a full path, taken as it is, or a bare name taken relative to
        /// System32. Only SecurityException is caught, so a stop leaves the method. No
        /// progress steps are sent before Start sets 100.
        /// </summary>
        protected override void StartAnalyze()
        {
            RegistryKey rk = Registry.LocalMachine;
            UserAccessRights uar = new UserAccessRights(rk);
            // Rights on the root are tested first. Without them the Drivers32 key is not even
            // opened.
            if (uar.canReadKey() && uar.canWriteKey())
            {
                try
                {
                    uar = new UserAccessRights(rk, _sDriversKey);
                    if (uar.canReadKey() && uar.canWriteKey())
                    {
                        // Opened writable, which matches the write rights tested just above.
                        using (RegistryKey rkDrivers = rk.OpenSubKey(_sDriversKey, true))
                        {
                            if (rkDrivers != null)
                            {
                                string[] vals = rkDrivers.GetValueNames();
                                // Resolved once, before the loop, and reused for every value.
                                string driversFolder = GetDriversFolder();
                                foreach (string val in vals)
                                {
                                    CheckStopped();
                                    // Values that are not strings come back as null and are
                                    // skipped.
                                    string driverValue = GetStringRegValue(rkDrivers, val);
                                    if (driverValue != null)
                                    {
                                        string checkPath = null;
                                        if (Path.IsPathRooted(driverValue))
                                        {
                                            checkPath = driverValue;
                                        }
                                        else
                                        {
                                            // For example "x.drv" becomes
                                            // "C:\Windows\System32\x.drv" when Windows sits in
                                            // C:\Windows.
                                            checkPath = driversFolder + "\\" + driverValue;
                                        }
                                        // The value name and its original data go along, so the
                                        // callback can identify the exact entry.
                                        CheckFileExist(checkPath, rk, _sDriversKey, val, driverValue, rkDrivers.GetValueKind(val));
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

        /// <summary>
        /// The Windows folder is taken as the parent of the system folder. The flag switches to
        /// SysWOW64, but here the method is only called with the default false.
        /// </summary>
        private static string GetDriversFolder(bool for64bitSystem = false)
        {
            // For example, C:\Windows\System32 gives the parent C:\Windows.
            DirectoryInfo winDir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
            string driversFolder = Path.Combine(winDir.FullName, "System32");//по умолчанию это папка system32
            if (for64bitSystem)
            {
                driversFolder = Path.Combine(winDir.FullName, "SysWOW64");
            }

            return driversFolder;
        }
    }
}
