/*
 * Checks the sound files named in HKCU\AppEvents\Schemes\Apps. StartAnalyze spreads 100 percent
 * over the application keys. ProcessKey walks each one down to its leaf keys, and CheckKey reads a
 * leaf's default value. When that value looks like a file name, CheckKey passes it to
 * CheckFileExist with the leaf key as the target. Leaves named .current, .modified or .default are
 * skipped.
 */
using System;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFSoundsSM : SubModuleBase
    {
        private static string _sHKCUHive = @"AppEvents\Schemes\Apps";
        /// <summary>
        /// Every path in this class is relative to HKEY_CURRENT_USER.
        /// </summary>
        private static readonly RegistryKey _sKeyRoot = Registry.CurrentUser;

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_SOUNDS_SUBMODULENAME; }
        }

        /// <summary>
        /// Only read rights on the root are needed to list the application keys; each key is
        /// checked for its own rights further down.
        /// </summary>
        protected override void StartAnalyze()
        {
            try
            {
                // обязательно проверяем на доступность полного доступа к разделу
                UserAccessRights rights = new UserAccessRights(_sKeyRoot);
                if (rights.canReadKey())
                { // !! на полный доступ не проверяем — нужно только читать ключи
                    using (RegistryKey soundKey = _sKeyRoot.OpenSubKey(_sHKCUHive, false))
                    {
                        if (soundKey != null)
                        {
                            rights = new UserAccessRights(soundKey);
                            if (rights.canReadKey() && rights.canEnumerateSubKeys())
                            {
                                String[] subkeys = soundKey.GetSubKeyNames();
                                CalculateProgress(subkeys.Length, 100);
                                foreach (String subkey in subkeys)
                                {
                                    this.CheckStopped();
                                    this.ProcessKey(_sHKCUHive, subkey);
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
        /// Recurses through subkeys and checks only leaf keys. Any key that has no subkeys counts
        /// as a leaf, whatever its depth. A key lacking read, write or enumerate rights is skipped
        /// together with everything below it. Only a SecurityException is caught here.
        /// </summary>
        private void ProcessKey(String parent, String keyName)
        {
            String subkey = parent + @"\" + keyName;
            try
            {
                UserAccessRights rights = new UserAccessRights(_sKeyRoot, subkey);
                if (rights.canReadKey() && rights.canWriteKey() && rights.canEnumerateSubKeys())
                {
                    using (RegistryKey key = _sKeyRoot.OpenSubKey(subkey, true))
                    {
                        if (key != null)
                        {
                            String[] subkeys = key.GetSubKeyNames();
                            if (subkeys.Length > 0)
                            {
                                foreach (String sk in subkeys)
                                {
                                    this.CheckStopped();
                                    this.ProcessKey(subkey, sk);
                                }
                            }
                            else
                            {
                                // Names are compared in lower case, so .Current and .DEFAULT are
                                // skipped as well.
                                if (!keyName.ToLower().Equals(".current")
                                    && !keyName.ToLower().Equals(".modified")
                                    && !keyName.ToLower().Equals(".default"))
                                {
                                    this.CheckKey(subkey);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Opens the leaf again by its full path and checks its default value. Any error, including
        /// one raised while checking, is swallowed, so the walk goes on to the next leaf.
        /// </summary>
        private void CheckKey(String keyName)
        {
            try
            {
                RegistryKey key = _sKeyRoot.OpenSubKey(keyName, true);
                if (key != null)
                {
                    String val = GetStringRegValue(key, "");
                    // A value with no extension is not taken as a file: ding.wav is checked,
                    // Windows Ding is not.
                    if (!String.IsNullOrEmpty(val)
                        && System.IO.Path.GetExtension(val) != String.Empty)
                    {
                        // The value is used as a path exactly as stored, with no expansion; null
                        // value name and value make the leaf key the target.
                        this.CheckFileExist(val, _sKeyRoot, keyName, null, null, RegistryValueKind.Unknown);
                    }
                    key.Close();
                }
            }
            catch (Exception) { }
        }
    }
}
