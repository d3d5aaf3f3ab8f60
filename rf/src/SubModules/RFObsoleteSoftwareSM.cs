/*
 * Looks for leftover software entries in three passes. The first two list the direct children of
 * SOFTWARE under HKLM and then HKCU, and report as a whole key any child that has neither values
 * nor subkeys. The third reads the firewall rules, takes the App= path from each rule and hands it
 * to CheckFileExist. Progress is split 33, 33 and 34 percent: the two fixed UpdateProgress calls
 * mark the pass boundaries, and CalculateProgress spreads each pass's share over its items.
 */
using System;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFObsoleteSoftwareSM : SubModuleBase
    {
        /// <summary>
        /// The name says HKLM, but this path is opened under both roots.
        /// </summary>
        private static string _sHKLMHSoftwareHive = @"SOFTWARE";
        /// <summary>
        /// Fixed to ControlSet001, not CurrentControlSet, and read only under HKLM.
        /// </summary>
        private static string _sHKLMHFirewallRulesHive = @"SYSTEM\ControlSet001\services\SharedAccess\Parameters\FirewallPolicy\FirewallRules";
        private RegistryKey _keyHKLMRoot = Registry.LocalMachine;
        private RegistryKey _keyHKCURoot = Registry.CurrentUser;
        /// <summary>
        /// Marker for the application path inside a rule string; the path runs from after it up to
        /// the next pipe.
        /// </summary>
        private static string _sAppKeyword = "App=";

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_OBSOLETTE_SOFT_SUBMODULENAME; }
        }

        /// <summary>
        /// Fixed progress marks: 33 after HKLM, 66 after HKCU, and the firewall pass covers the
        /// rest.
        /// </summary>
        protected override void StartAnalyze()
        {
            this.ProcessSoftwareKey(_keyHKLMRoot);
            this.UpdateProgress(33);
            this.ProcessSoftwareKey(_keyHKCURoot);
            this.UpdateProgress(66);
            this.ProcessFirewallRulesKey();
        }

        /// <summary>
        /// Opens SOFTWARE under the given root read-only and checks each direct child once. Deeper
        /// keys are not checked on their own.
        /// </summary>
        private void ProcessSoftwareKey(RegistryKey root)
        {
            try
            {
                UserAccessRights rights = new UserAccessRights(root);
                if (rights.canReadKey())
                {
                    using (RegistryKey key = root.OpenSubKey(_sHKLMHSoftwareHive, false))
                    {
                        if (key != null)
                        {
                            rights = new UserAccessRights(key);
                            if (rights.canReadKey() && rights.canEnumerateSubKeys())
                            {
                                String[] subkeys = key.GetSubKeyNames();
                                // The 33 percent share is spread over the children of this root.
                                CalculateProgress(subkeys.Length, 33);
                                foreach (String subkey in subkeys)
                                {
                                    this.CheckStopped();
                                    this.ProcessSoftwareKey(root, _sHKLMHSoftwareHive + @"\" + subkey);
                                    this.ProgressItemProcessed();
                                }
                            }
                        }
                    }
                }
            }
            // A SecurityException ends this root's scan.
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Reports subkey as a whole key when it has no values and no subkeys; a key with even one
        /// of either is kept. The key is opened writable only after both read and write rights are
        /// confirmed.
        /// </summary>
        private void ProcessSoftwareKey(RegistryKey root, string subkey)
        {
            try
            {
                UserAccessRights rights = new UserAccessRights(root, subkey);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    RegistryKey key = root.OpenSubKey(subkey, true);
                    if (key != null)
                    {
                        rights = new UserAccessRights(key);
                        if (rights.canReadKey())
                        {
                            // Values and subkeys are counted together, so a key with subkeys but
                            // no values counts as non-empty.
                            int valuesCount = key.ValueCount + key.SubKeyCount;
                            if (valuesCount == 0)
                            {
                                // Null value name and value make ValueForDelete treat this as a
                                // key.
                                this.ValueForDelete(root, subkey, null, null, RegistryValueKind.Unknown);
                            }
                        }
                        key.Close();
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        private void ProcessFirewallRulesKey()
        {
            try
            {
                // Rights on the rules key itself are checked before it is opened writable.
                UserAccessRights rights = new UserAccessRights(_keyHKLMRoot, _sHKLMHFirewallRulesHive);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    using (RegistryKey key = _keyHKLMRoot.OpenSubKey(_sHKLMHFirewallRulesHive, true))
                    {
                        if (key != null)
                        {
                            rights = new UserAccessRights(key);
                            if (rights.canReadKey())
                            {
                                string[] valueNames = key.GetValueNames();
                                // The remaining 34 percent is spread over the rules.
                                CalculateProgress(valueNames.Length, 34);
                            
                                string curRule;
                                foreach (string valName in valueNames)
                                {
                                    this.CheckStopped();
                                    // Rules that do not read as a string, or are empty, are
                                    // skipped and do not count toward progress.
                                    curRule = GetStringRegValue(key, valName);
                                    if (!String.IsNullOrEmpty(curRule))
                                    {
                                        this.ProcessFirewallRule(valName, curRule, key.GetValueKind(valName));
                                        this.ProgressItemProcessed();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }

        /// <summary>
        /// Pulls the application path out of one rule string and checks it. Example:
        /// ...|Action=Allow|App=%SystemRoot%\x.exe|Name=... gives %SystemRoot%\x.exe, which is
        /// expanded before checking. Rules without App= are ignored.
        /// </summary>
        private void ProcessFirewallRule(string valueName, string rule, RegistryValueKind rvk)
        {
            int posApp = rule.IndexOf(_sAppKeyword);
            if (posApp > -1)
            {
                // значит правило есть для приложения
                int posSeparator = rule.IndexOf(@"|", posApp+_sAppKeyword.Length);
                // No pipe after App= means the path runs to the end of the rule.
                if (posSeparator == -1)
                {
                    posSeparator = rule.Length;
                }

                posApp += _sAppKeyword.Length;
                String appPath = rule.Substring(posApp, posSeparator - posApp);
                // The literal System is not a file, so it is not checked.
                if (!appPath.Equals("System"))
                {
                    String fullPath = System.Environment.ExpandEnvironmentVariables(appPath);
                    // The whole rule string is passed on as the value, with the rule's value name
                    // and kind.
                    this.CheckFileExist(fullPath, _keyHKLMRoot, _sHKLMHFirewallRulesHive, valueName, rule, rvk);
                }
            }
        }
    }
}
