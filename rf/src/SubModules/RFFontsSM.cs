/*
 * Checks the Fonts values under HKLM for font files that no longer exist, reporting each such
 * value through CheckFileExist. The HKLM root and the Fonts key both need read and write rights,
 * or nothing is scanned.
 */
using System;
using System.IO;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFFontsSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_FONTS_SUBMODULENAME;
            }
        }
        private static string _sFontsKey = @"Software\Microsoft\Windows NT\CurrentVersion\Fonts";


        /// <summary>
        /// Value data is taken as a file name inside the Windows Fonts folder: "a.ttf" becomes
        /// C:\Windows\Fonts\a.ttf; a full path is taken as it is. Only SecurityException is caught,
        /// so a stop leaves the method.
        /// </summary>
        protected override void StartAnalyze()
        {
            RegistryKey rk = Registry.LocalMachine;
            UserAccessRights uar = new UserAccessRights(rk);
            if (uar.canReadKey() && uar.canWriteKey())
            {
                try
                {
                    uar = new UserAccessRights(rk, _sFontsKey);
                    if (uar.canReadKey() && uar.canWriteKey())
                    {
                        using (RegistryKey rkFonts = rk.OpenSubKey(_sFontsKey, true))
                        {
                            if (rkFonts != null)
                            {
                                string[] vals = rkFonts.GetValueNames();
                                // Resolved once, before the loop, and reused for every value.
                                string fontsFolder = GetFontsFolder();
                                foreach (string val in vals)
                                {
                                    CheckStopped();
                                    // Values that are not strings come back as null and are
                                    // skipped.
                                    string fontsValue = GetStringRegValue(rkFonts, val);
                                    if (fontsValue != null)
                                    {
                                        string checkPath = Path.IsPathRooted(fontsValue) ? fontsValue : fontsFolder + "\\" + fontsValue;
                                        // The original value name, data and kind are passed on, so
                                        // the callback can find and remove that exact entry.
                                        CheckFileExist(checkPath, rk, _sFontsKey, val, fontsValue, rkFonts.GetValueKind(val));
                                    }
                                }
                            }
                        }
                    }
                    // Adds the delta of 100 set by Init, so progress jumps from 0 to 100 after the
                    // scan. Start sets 100 again afterwards.
                    UpdateProgress();
                }
                catch (System.Security.SecurityException)
                {

                }
            }
        }

        /// <summary>
        /// The Fonts folder sits next to the system folder under the Windows folder. For example,
        /// C:\Windows\System32 gives C:\Windows\Fonts.
        /// </summary>
        private static string GetFontsFolder()
        {
            DirectoryInfo winDir = Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.System));
            return Path.Combine(winDir.FullName, "Fonts");
        }
    }
}
