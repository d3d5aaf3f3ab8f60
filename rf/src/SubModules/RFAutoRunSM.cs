/*
 * Checks the Run-style startup entries under the current-user and local-machine roots, passing the
 * file path of each string value to CheckFileExist. Both roots use the same eight subkey paths,
 * HKCU first and then in list order. A subkey is opened for writing only after write rights are
 * confirmed on the root and then on the subkey itself. A hive that cannot be opened, read or
 * enumerated is skipped, but it still moves progress on.
 */
using System;
using Microsoft.Win32;
using intfs;
namespace rf.SubModules
{
    class RFAutoRunSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_AUTO_RUN_SUBMODULENAME; }
        }

        protected override void Init()
        {
            base.Init();
            // Counts both lists together: 8 + 8 = 16 hives.
            int key_count = _HKCU32Hives.Length + _HKLM32Hives.Length;
            // Integer division: 100 / 16 = 6 per hive, so sixteen steps add up to 96, not 100.
            mProgressDelta = 100/key_count;
        }

        protected override void StartAnalyze()
        {
            // HKCU is scanned before HKLM, each with its own list.
            this.ProcessArray(Registry.CurrentUser, _HKCU32Hives);
            this.ProcessArray(Registry.LocalMachine, _HKLM32Hives);
        }

        /// <summary>
        /// Visits each listed subkey of rkRoot, checks the stop flag before each one, and calls
        /// UpdateProgress after each hive the loop gets through.
        /// </summary>
        private void ProcessArray(RegistryKey rkRoot, string[] arrHives)
        {
            foreach (String currHive in arrHives)
            {
                this.CheckStopped();

                // проверим что есть право на изменение ключа на 100% !!
                UserAccessRights rights = new UserAccessRights(rkRoot);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    // это необходимо для точной проверки на доступность записи
                    // в RegistryKey.OpenSubKey, говорят там есть баг когда 
                    // нужно только читать раздел а становится доступным писать в него
                    try
                    {
                        rights = new UserAccessRights(rkRoot, currHive);
                        if (rights.canReadKey() && rights.canWriteKey())
                        {
                            using (RegistryKey key = rkRoot.OpenSubKey(currHive, true))
                            {
                                if (key != null)
                                {
                                    UserAccessRights ru = new UserAccessRights(key);
                                    // Value names are read only when the opened key itself allows
                                    // enumeration and reading.
                                    if (ru.canEnumerateSubKeys() && ru.canReadKey())
                                    {
                                        String[] valueNames = key.GetValueNames();
                                        foreach (String vn in valueNames)
                                        {
                                            this.CheckStopped();
                                            // Each value has its own catch, so an error on one
                                            // value still lets the rest of the hive be checked.
                                            try
                                            {
                                                // Values that do not read as a string come back null
                                                // and are skipped. GetFilePath turns the command
                                                // text into the file path that is checked.
                                                String valueValue = GetStringRegValue(key, vn);
                                                if (valueValue != null)
                                                {
                                                    String filePath = this.GetFilePath(valueValue);
                                                    this.CheckFileExist(filePath, rkRoot, currHive, vn, valueValue, key.GetValueKind(vn));
                                                }
                                            }
                                            catch (Exception) { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (StopException e) { throw e; }
                    catch (Exception) { }            
                }  

                // Called for every hive the loop gets through, including those skipped for rights,
                // so progress takes sixteen steps.
                this.UpdateProgress(0);
            }
        }

        /// <summary>
        /// Startup subkeys under HKEY_LOCAL_MACHINE, paired with rkRoot in ProcessArray.
        /// </summary>
        private static string[] _HKLM32Hives = { 
                                                   @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunServicesOnce",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunServices",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnceEx",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce\Setup",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunEx",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                                                  };

        /// <summary>
        /// Startup subkeys under HKEY_CURRENT_USER; the paths match the HKLM list entry for entry.
        /// </summary>
        private static string[] _HKCU32Hives = { 
		                                           @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\Explorer\Run",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunServicesOnce",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunServices",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnceEx",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce\Setup",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunEx",
	                                               @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                                               };
    }
}
