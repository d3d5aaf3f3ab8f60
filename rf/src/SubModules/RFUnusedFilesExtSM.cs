/*
 * Finds file-extension keys to remove in two passes that share one set of extension names. The
 * first pass records every HKEY_CLASSES_ROOT key whose name starts with a dot and reports those
 * with no value anywhere beneath them. The second pass reports each HKCU FileExts subkey whose
 * name is not in that set. The second pass reads the set built by the first, so the two must run
 * in this order.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFUnusedFilesExtSM : SubModuleBase
    {
        private static string _HKCUHive = @"Software\Microsoft\Windows\CurrentVersion\Explorer\FileExts";
        /// <summary>
        /// Extension names seen under HKEY_CLASSES_ROOT; filled by the first pass and read by the
        /// second.
        /// </summary>
        private System.Collections.Hashtable _mClassesRootExts;

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_UNUSED_FILEEXTS_SUBMODULENAME; }
        }

        protected override void Init()
        {
            base.Init();
            this.mProgressDelta = 2;
            // Registry names ignore case, so the set does too.
            this._mClassesRootExts = new System.Collections.Hashtable(StringComparer.OrdinalIgnoreCase);
        }

        protected override void StartAnalyze()
        {
            this.FindEmptyExtensionSubkeys();
            this.UpdateProgress(0);
            this.FindLostExtensionSubkeys();
            this.UpdateProgress(0);
        }

        /// <summary>
        /// Every dot-prefixed key enters the set before its emptiness test, so even an empty
        /// extension still shields its matching HKCU entry in the second pass. An error outside the
        /// inner catch, such as Add meeting a name already in the set, ends the whole pass.
        /// </summary>
        private void FindEmptyExtensionSubkeys()
        {
            RegistryKey root = Registry.ClassesRoot;
			try
			{
				String[] subkeys = root.GetSubKeyNames();
				foreach (String subkey in subkeys)
				{
					this.CheckStopped();
					if (subkey.StartsWith("."))
					{
						_mClassesRootExts.Add(subkey, "");
						// Only the first empty extension branch counts; any value anywhere beneath
						// keeps the key. A failure on one extension is swallowed so the remaining
						// extensions still enter the set.
						try
						{
							if (this.GetRecursiveValuesCount(root, subkey) == 0)
							{
								this.ValueForDelete(root, subkey, null, null, RegistryValueKind.Unknown);
							}
						}
						catch (Exception) { }
					}
				}
			}
			catch (Exception) { }
        }
        
        /// <summary>
        /// Reports a FileExts subkey when HKEY_CLASSES_ROOT has no extension of that name, matched
        /// without regard to case. For example, .abc present under HKCU but absent from HKCR is
        /// reported.
        /// </summary>
        private void FindLostExtensionSubkeys()
        {
            RegistryKey root = Registry.CurrentUser;
            UserAccessRights rights = new UserAccessRights(root);
            if (rights.canReadKey() && rights.canEnumerateSubKeys())
            {
                try
                {
                    using (RegistryKey key = root.OpenSubKey(_HKCUHive, false))
                    {
                        if (key != null)
                        {
                            String[] subkeys = key.GetSubKeyNames();
                            foreach (String subkey in subkeys)
                            {
                                this.CheckStopped();
                                if (!_mClassesRootExts.Contains(subkey))
                                {
                                    // Calls the host callback directly with the root's name, so
                                    // the report is built as root.Name plus the FileExts path,
                                    // with a null value name marking a key.
                                    _mCallback.ValueForDelete(root.Name, @_HKCUHive + @"\" + subkey, null, null, RegistryValueKind.Unknown);
                                }
                            }
                        }
                    }
                }
                catch (System.Security.SecurityException) { }
            }
            // Emptied after the second pass, so the set carries no names into another run.
            this._mClassesRootExts.Clear();
        }

        /// <summary>
        /// Counts values in subkey and, only while the count is still zero, in its subkeys,
        /// stopping at the first nonzero result. Missing rights on root or subkey, or a
        /// SecurityException, yield 10, so a key that cannot be inspected is never reported as
        /// empty.
        /// </summary>
        private int GetRecursiveValuesCount(RegistryKey root, String subkey)
        {
            int count = 0;

            // сначала проверяем доступность полного доступа
            UserAccessRights rights = new UserAccessRights(root);
            if (rights.canReadKey() && rights.canWriteKey() && rights.canEnumerateSubKeys())
            {
                try
                {
                    // открываем заново, так как нужно считать только поля в корневом которые не считываются только с корневого
                    rights = new UserAccessRights(root, subkey);
                    if (rights.canReadKey() && rights.canWriteKey() && rights.canEnumerateSubKeys())
                    {
                        using (RegistryKey key = root.OpenSubKey(subkey, true))
                        {
                            if (key != null)
                            {
                                count += key.ValueCount;
                                // Subkeys are only walked while nothing has been found, since any
                                // value already keeps the key.
                                if (count == 0)
                                {
                                    String[] subkeys = key.GetSubKeyNames();
                                    foreach (String subk in subkeys)
                                    {
                                        this.CheckStopped();
                                        count += this.GetRecursiveValuesCount(key, subk);
                                        if (count > 0)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Security.SecurityException) 
                {
                    count = 10;
                }
            }
            else
            {
                count = 10;
            }
            return count;
        }
    }
}
