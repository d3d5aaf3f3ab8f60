/*
 * Looks under every top-level key of HKEY_CLASSES_ROOT for a descendant named shell and checks
 * each command it holds. StartAnalyze spreads 100 percent over the top-level keys. FindShellFolder
 * searches depth-first and stops at the first shell key found in a branch. ProcessShellFolder
 * reads the default value of each verb's Command subkey and hands the extracted file path to
 * CheckFileExist along with the verb key's path.
 */
using System;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFOpenWithSM : SubModuleBase
    {
        private RegistryKey _rkRoot = Registry.ClassesRoot;

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_OPENWITH_SUBMODULENAME; }
        }

        protected override void StartAnalyze()
        {
            UserAccessRights rights = new UserAccessRights(_rkRoot);
            // Read, write and enumerate rights on the whole root are required, or nothing is
            // scanned.
            if (rights.canReadKey() && rights.canWriteKey() && rights.canEnumerateSubKeys())
            {
                String[] subKeys = _rkRoot.GetSubKeyNames();
                CalculateProgress(subKeys.Length, 100);
                foreach (String subKey in subKeys)
                {
                    this.CheckStopped();
                    FindShellFolder(subKey);
                    ProgressItemProcessed();
                }
            }
        }

        /// <summary>
        /// Returns true once a shell key has been handled at this level or anywhere below. That
        /// ends the loop at this level and, through the return value, at every level above, so each
        /// top-level key yields at most one shell key. Names are compared in lower case, so Shell
        /// and SHELL count too. Errors are swallowed, and the flag as set so far is returned.
        /// </summary>
        protected Boolean FindShellFolder(String subkey)
        {
            Boolean found = false;
            try
            {
                using (RegistryKey key = _rkRoot.OpenSubKey(subkey, false))
                {
                    if (key != null)
                    {
                        UserAccessRights rights = new UserAccessRights(key);
                        if (rights.canReadKey())
                        {
                            System.String[] subKeyNames = key.GetSubKeyNames();
                            foreach (String skn in subKeyNames)
                            {
                                this.CheckStopped();
                                String lowerString = skn.ToLower();
                                if (lowerString.Equals("shell"))
                                {
                                    // The path passed on is relative to HKEY_CLASSES_ROOT, built
                                    // from the whole chain of names walked so far.
                                    this.ProcessShellFolder(subkey + @"\" + skn);
                                    found = true;
                                }
                                else
                                {
                                    // The child's result replaces the flag, so a false result lets
                                    // the search go on to the next sibling.
                                    found = this.FindShellFolder(subkey + @"\" + skn);
                                }

                                if (found)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
            catch (Exception) { }

            return found;
        }

        /// <summary>
        /// Each subkey of the shell key is treated as a verb. The shell key is opened writable only
        /// after read and write rights on it are confirmed.
        /// </summary>
        protected void ProcessShellFolder(String keyPath)
        {
            try
            {
                UserAccessRights rights = new UserAccessRights(_rkRoot, keyPath);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    using (RegistryKey key = _rkRoot.OpenSubKey(keyPath, true))
                    {
                        if (rights.canReadKey() && rights.canEnumerateSubKeys() && key != null)
                        {
                            String[] commandExecuters = key.GetSubKeyNames();
                            foreach (String ce in commandExecuters)
                            {
                                this.CheckStopped();
                                // Opens verb\Command read-only; a verb that has none is passed
                                // over.
                                using (RegistryKey ceKey = key.OpenSubKey(ce + @"\Command", false))
                                {
                                    if (ceKey != null && new UserAccessRights(ceKey).canReadKey())
                                    {
                                        // The empty name reads the key's default value, which
                                        // holds the command line.
                                        string ceValue = GetStringRegValue(ceKey, "");
                                        if (ceValue != null)
                                        {
                                            String filePath = GetFilePath(ceValue);
                                            // Null value name and value are the form
                                            // ValueForDelete reads as a whole key, so the target
                                            // is the verb key keyPath\verb rather than its Command
                                            // value.
                                            this.CheckFileExist(filePath, _rkRoot, (keyPath + @"\" + ce), null, null,
                                                RegistryValueKind.Unknown);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Security.SecurityException) { }
        }
    }
}
