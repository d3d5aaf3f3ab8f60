/*
 * Scans every subkey of each HKCR entry listed in _HKCR and reports the interfaces whose TypeLib
 * reference points at a type library that HKLM does not register. StartAnalyze walks the entries,
 * splits progress evenly among them and passes each subkey path to ProcessKeyForTypeLib.
 * ProcessKeyForTypeLib reads the TypeLib default value and looks that identifier up under
 * HKLM\SOFTWARE\Classes\TypeLib. Each missing lookup sends the interface key to ValueForDelete.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFTypeLibSM : SubModuleBase
    {
        /// <summary>
        /// The HKCR subtrees to scan; the number of entries sets each entry's share of the 100
        /// percent.
        /// </summary>
        private static string[] _HKCR = { "Interface" };
        private static string _sTypeLibKeyName = "TypeLib";

        private RegistryKey _mKeyRoot = Registry.ClassesRoot;

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_TYPELIB_FILEEXTS_SUBMODULENAME; }
        }

        protected override void StartAnalyze()
        {
            // 100 % делим на кол-во поддиректорий в HKCR
            int hkcrProgress = 100 / _HKCR.Length;

            for (int i = 0; i < _HKCR.Length; i++)
            {
                // прервать поиск если остановлено
                this.CheckStopped();

                // берем все подразделы поддиректории
                try
                {
                    UserAccessRights rights = new UserAccessRights(_mKeyRoot);
                    // The HKCR root must allow writing even though the entry is opened read-only;
                    // without that right the whole entry is skipped and its progress boundary is
                    // never reported.
                    if (rights.canReadKey() && rights.canWriteKey() && rights.canEnumerateSubKeys())
                    {
                        using (RegistryKey key = _mKeyRoot.OpenSubKey(_HKCR[i], false))
                        {
                            if (key != null)
                            {
                                rights = new UserAccessRights(key);
                                if (rights.canReadKey()
                                    && rights.canEnumerateSubKeys())
                                {
                                    string[] subKeys = key.GetSubKeyNames();
                                    // The per-chunk UpdateProgress(0) calls below step the bar by
                                    // this delta of 1.
                                    mProgressDelta = 1;
                                    // Steps the bar once per chunk of subkeys. Example: 5000
                                    // interfaces with hkcrProgress 100 give 50, so one step every 50
                                    // keys; small lists still use at least 1 so the modulo never
                                    // divides by zero.
                                    int keysPerStep = Math.Max(1, subKeys.Length / hkcrProgress);
                                    for (int j = 0; j < subKeys.Length; j++)
                                    {
                                        this.CheckStopped();

                                        // Paths stay relative to HKCR, for example "Interface"
                                        // plus a backslash and the interface's key name.
                                        this.ProcessKeyForTypeLib(_HKCR[i] + @"\" + subKeys[j]);

                                        if ((j + 1) % keysPerStep == 0)
                                        {
                                            this.UpdateProgress(0);
                                        }
                                    }
                                }
                                // Snaps progress to the exact boundary for this entry after the
                                // per-chunk steps.
                                this.UpdateProgress((i + 1) * hkcrProgress);
                            }
                        }
                    }
                }
                catch (System.Security.SecurityException) { }
                catch (System.IO.IOException) { }
            }
        }

        // ищет и обрабатывает ключ TypeLib {123456}
        protected void ProcessKeyForTypeLib(String subkey)
        {
            // Any failure on one interface is swallowed here, so the loop in StartAnalyze goes on
            // with the next subkey.
            try
            {
                UserAccessRights rights = new UserAccessRights(_mKeyRoot, subkey + @"\" + _sTypeLibKeyName);
                if (rights.canReadKey() && rights.canWriteKey())
                {
                    RegistryKey key = _mKeyRoot.OpenSubKey(subkey + @"\" + _sTypeLibKeyName, true);
                    // An interface with no TypeLib subkey opens as null and is skipped without
                    // being reported.
                    if (key != null)
                    {
                        rights = new UserAccessRights(key);
                        if (rights.canReadKey())
                        {
                            String val = GetStringRegValue(key, "");
                            // A missing or empty default value names no library, so there is
                            // nothing to look up and the key is kept.
                            if (!String.IsNullOrEmpty(val))
                            {
                                // Only HKLM's classes tree is consulted, so a type library
                                // registered just per-user counts as missing.
                                RegistryKey typelibKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\TypeLib\" + val, false);
                                // Only the existence of the HKLM key is tested; none of its
                                // contents are read.
                                if (typelibKey == null)
                                {
                                    // The whole interface key is reported, not only its TypeLib
                                    // subkey.
                                    this.ValueForDelete(_mKeyRoot, subkey, null, null, RegistryValueKind.Unknown);
                                }
                                else
                                {
                                    // The key was opened only to test that it exists, so it is
                                    // closed right away.
                                    typelibKey.Close();
                                }
                            }
                        }
                        key.Close();
                    }
                }
            }
            catch (System.Security.SecurityException) { }
            catch (Exception) { }
        }
    }
}
