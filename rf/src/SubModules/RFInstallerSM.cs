/*
 * Checks two HKLM areas used by installers. ProcessInstallKeys reads Installer\Folders, whose
 * value names are folder paths, and reports names whose folder does not exist.
 * ProcessUninstallKeys reads each Uninstall subkey's UninstallString and resolves it with
 * GetFilePath. It reports the value when the program is missing. StartAnalyze runs the two in that
 * order and sets progress to 50 between them.
 */
using System;
using Microsoft.Win32;
using intfs;
using rf.SubModules;

namespace rf.SubModules
{
    class RFInstallerSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_INSTALLER_SUBMODULENAME;
            }
        }

        /// <summary>
        /// The value read inside every Uninstall subkey.
        /// </summary>
        private string _sUninstallString = "UninstallString";
        private static string _sInstallFoldersHive = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Installer\Folders";
        private static string _sUninstallFoldersHive = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private RegistryKey _sRootKey = Registry.LocalMachine;

        protected override void StartAnalyze()
        {
            ProcessInstallKeys();
            // A non-zero argument sets progress to exactly 50 rather than adding to it.
            UpdateProgress(50);

            ProcessUninstallKeys();
        }

        private void ProcessInstallKeys()
        {
            try
            {
                UserAccessRights uar = new UserAccessRights(_sRootKey);
                // Only root rights are tested before the Folders key is opened read-only.
                if (uar.canReadKey() && uar.canEnumerateSubKeys())
                {
                    using (RegistryKey rkInstallFolders = _sRootKey.OpenSubKey(_sInstallFoldersHive, false))
                    {
                        if (rkInstallFolders != null)
                        {
                            uar = new UserAccessRights(rkInstallFolders);
                            if (uar.canReadKey())
                            {
                                string[] values = rkInstallFolders.GetValueNames();

                                mProgressDelta = 1;
                                // For example, 400 folder values give 0.25 points each.
                                CalculateProgress(values.Length, 100);

                                for (int i = 0; i < values.Length; i++)
                                {
                                    CheckStopped();
                                    try
                                    {
                                        // The value name is the folder path, so it is passed both
                                        // as the folder to test and as the name of the entry to
                                        // remove.
                                        CheckFolderExist(values[i], _sRootKey, _sInstallFoldersHive,
                                            values[i], rkInstallFolders.GetValue(values[i]), rkInstallFolders.GetValueKind(values[i]));

                                        // Inside the try block, so an item that throws adds no
                                        // progress.
                                        ProgressItemProcessed();
                                    }
                                    catch (System.Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (StopException ex)
            {
                // The stop is rethrown so it leaves StartAnalyze. The general catch below would
                // otherwise swallow it.
                throw ex;
            }
            catch (System.Exception)
            {
            }
        }

        private void ProcessUninstallKeys()
        {
            try
            {
                UserAccessRights uar = new UserAccessRights(_sRootKey, _sUninstallFoldersHive);
                // Read and write rights are checked because the Uninstall key is opened writable.
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    using (RegistryKey rkUninstall = _sRootKey.OpenSubKey(_sUninstallFoldersHive, true))
                    {
                        if (rkUninstall != null)
                        {
                            string[] subKeys = rkUninstall.GetSubKeyNames();

                            mProgressDelta = 1;
                            CalculateProgress(subKeys.Length, 100);

                            for (int i = 0; i < subKeys.Length; i++)
                            {
                                // This sits outside the inner try, and the outer catch only
                                // handles SecurityException, so a stop leaves the method.
                                CheckStopped();
                                try
                                {
                                    using (RegistryKey rk = rkUninstall.OpenSubKey(subKeys[i], false))
                                    {
                                        if (rk != null)
                                        {
                                            string us = GetStringRegValue(rk, _sUninstallString);
                                            if (us != null)
                                            {
                                                string filePath = GetFilePath(us);
                                                if (filePath != null)
                                                {
                                                    // The full subkey path and the value name let the
                                                    // callback remove just the UninstallString value.
                                                    CheckFileExist(filePath, _sRootKey,
                                                        _sUninstallFoldersHive + "\\" + subKeys[i],
                                                        _sUninstallString, us, rk.GetValueKind(_sUninstallString));
                                                }
                                                else
                                                {
                                                    ValueForDelete(_sRootKey,
                                                        _sUninstallFoldersHive + "\\" + subKeys[i],
                                                        _sUninstallString, us, rk.GetValueKind(_sUninstallString));
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception)
                                {
                                }
                                // This sits outside the inner try, so progress advances even for
                                // subkeys that failed.
                                ProgressItemProcessed();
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
