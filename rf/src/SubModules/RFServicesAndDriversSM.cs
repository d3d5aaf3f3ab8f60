/*
 * Checks the image file of every service and driver key under
 * HKLM\SYSTEM\CurrentControlSet\services. StartAnalyze lists the direct children read-only and
 * spreads 100 percent over them. ProcessKey reads each child's ImagePath, normalises it with
 * PreparePath and GetFilePath, and hands it to CheckFileExist with the service key as the target.
 * Keys without an ImagePath string, or without read and write rights, are skipped.
 */
using System;
using intfs;

using Microsoft.Win32;
namespace rf.SubModules
{
    class RFServicesAndDriversSM : SubModuleBase
    {
        RegistryKey _mKeyRoot = Registry.LocalMachine;
        /// <summary>
        /// Value that holds the service's or driver's binary path.
        /// </summary>
        private static string _sImagePathValueName = "ImagePath";
        /// <summary>
        /// Read under HKEY_LOCAL_MACHINE only; each child is one service or driver.
        /// </summary>
        private static string _sHKLMHive = @"SYSTEM\CurrentControlSet\services";

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_SERVICES_AND_DRIVERS_SUBMODULENAME; }
        }

        protected override void StartAnalyze()
        {
            try
            {
                // обязательно проверяем на доступность полного доступа к разделу
                UserAccessRights rights = new UserAccessRights(_mKeyRoot);
                if (rights.canReadKey()) { // !! на полный доступ не проверяем — нужно только читать ключи
                    using (RegistryKey servicesKey = _mKeyRoot.OpenSubKey(_sHKLMHive, false))
                    {
                        if (servicesKey != null)
                        {
                            rights = new UserAccessRights(servicesKey);
                            if (rights.canReadKey() && rights.canEnumerateSubKeys())
                            {
                                String[] subkeys = servicesKey.GetSubKeyNames();
                                CalculateProgress(subkeys.Length, 100);
                                foreach (String subkey in subkeys)
                                {
                                    this.CheckStopped();
                                    this.ProcessKey(_sHKLMHive + @"\" + subkey);
                                    this.ProgressItemProcessed();
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Opens one service key writable only after read and write rights are confirmed. A key
        /// with no ImagePath string is left alone.
        /// </summary>
        private void ProcessKey(String subkey)
        {
            try
            {
                UserAccessRights rights = new UserAccessRights(_mKeyRoot, subkey);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    RegistryKey key = _mKeyRoot.OpenSubKey(subkey, true);
                    if (key != null)
                    {
                        rights = new UserAccessRights(key);
                        if (rights.canReadKey())
                        {
                            String imagePath = GetStringRegValue(key, _sImagePathValueName);
                            if (imagePath != null)
                            {
                                // приводим SystemRoot к переменной окружения и убираем префикс \??\
                                String preparedPath = this.PreparePath(imagePath);

                                // убираем параметры в конце командной строки
                                String filePath = this.GetFilePath(preparedPath);
								// удаление ключа
								this.CheckFileExist(filePath, _mKeyRoot, subkey, null, null,
                                                RegistryValueKind.Unknown);
                            }
                        }
                        key.Close();
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Lower-cases the path, then rewrites the known prefixes. Examples:
        /// \SystemRoot\System32\drivers\x.sys becomes %SystemRoot%\system32\drivers\x.sys;
        /// System32\drivers\y.sys becomes %SystemRoot%\system32\drivers\y.sys; \??\C:\Dir\z.sys
        /// becomes c:\dir\z.sys.
        /// </summary>
        private String PreparePath(String path)
        {
            // The text is replaced anywhere in the path, not only at the start. The inserted
            // %SystemRoot% keeps its case because it is added after the lower-casing.
            String result = path.ToLower().Replace(@"\systemroot", "%SystemRoot%");
            // A path that starts with system32\ is taken as relative to the Windows folder.
            if (result.StartsWith(@"system32\"))
            {
                result = @"%SystemRoot%\" + result;
            }
            else if (result.StartsWith(@"\??\"))
            {
                // Only reached when the path starts with \??\, but every occurrence of \??\ in it
                // is removed.
                result = result.Replace(@"\??\", "");
            }
            return result;
        }
    }
}
