/*
 * Scans HKEY_CLASSES_ROOT\CLSID for COM server registrations that point to a missing file.
 * StartAnalyze lists every class ID and calls ProcessKey on each one. After each call it adds an
 * equal share of 100 to the progress. ProcessKey walks down through the subkeys recursively until
 * it reaches a LocalServer32 or InprocServer32 key. It turns that key's default value into a file
 * path with GetFilePath and hands the path to CheckFileExist. CheckFileExist reports the value for
 * deletion when the file cannot be found.
 */
using System;
using Microsoft.Win32;
using intfs;
using rf.SubModules;

namespace rf.SubModules
{
    class RFActiveXSM : SubModuleBase
    {
        public override string SubModuleAction
        {
            get
            {
                return Strings.REG_FIXER_ACTIVEX_SUBMODULENAME;
            }
        }

        private static string _sRootHive = "CLSID";
        /// <summary>
        /// Both names are lowercase because the key name is lowercased before the comparison, so
        /// any casing in the registry matches.
        /// </summary>
        private static string _sLocalServer = "localserver32";
        private static string _sInprocServer = "inprocserver32";
        private static RegistryKey _sRootKey = Registry.ClassesRoot;

        protected override void StartAnalyze()
        {
            try
            {
                UserAccessRights uar = new UserAccessRights(_sRootKey);
                if (uar.canReadKey())
                {
                    using (RegistryKey rkRoot = _sRootKey.OpenSubKey(_sRootHive))
                    {
                        if (rkRoot != null)
                        {
                            uar = new UserAccessRights(rkRoot);
                            if (uar.canReadKey() && uar.canEnumerateSubKeys())
                            {

                                string[] cls_ids = rkRoot.GetSubKeyNames();
                                // Spreads 100 points over the class IDs. For example, 4000 IDs
                                // give 0.025 points each, added by ProgressItemProcessed.
                                CalculateProgress(cls_ids.Length, 100);
                                foreach (string cls in cls_ids)
                                {
                                    // Checked before each class ID. A stop raised deeper in the
                                    // walk can be swallowed by ProcessKey's general catch, and it
                                    // then takes effect here.
                                    CheckStopped();
                                    ProcessKey(_sRootHive, cls);
                                    ProgressItemProcessed();
                                }
                            }
                        }
                    }
                }
            }
            catch (System.IO.IOException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
        }

        private void ProcessKey(string parent, string key)
        {
            // The path is relative to HKEY_CLASSES_ROOT, for example "CLSID\{id}" and later
            // "CLSID\{id}\InprocServer32".
            string hive = parent + "\\" + key;

            try
            {
                UserAccessRights uar = new UserAccessRights(_sRootKey, hive);
                // Write rights are tested because the key is opened writable on the next line.
                if (uar.canReadKey() && uar.canWriteKey())
                {
                    using (RegistryKey rk = _sRootKey.OpenSubKey(hive, true))
                    {
                        if (rk != null)
                        {
                            uar = new UserAccessRights(rk);
                            if (uar.canReadKey() && uar.canEnumerateSubKeys())
                            {


                                if ((key.ToLowerInvariant().Equals(_sLocalServer)) || (key.ToLowerInvariant().Equals(_sInprocServer)))
                                {
                                    // Only a string default value is used. Any other kind, or a
                                    // missing value, gives null and the key is skipped.
                                    string defVal = GetStringRegValue(rk, "");
                                    if (defVal != null)
                                    {
                                        string filePath = GetFilePath(defVal);

                                        // The empty value name marks the default value as the
                                        // entry to remove.
                                        CheckFileExist(filePath, _sRootKey, hive, "", defVal, rk.GetValueKind(""));
                                    }
                                }
                                else
                                {
                                    // Every exception from the subtree ends up here, including the
                                    // StopException from CheckStopped, since all C# exceptions
                                    // derive from Exception. A failure ends the walk of this key's
                                    // remaining subkeys but not of other class IDs.
                                    try
                                    {
                                        string[] keys = rk.GetSubKeyNames();
                                        foreach (string s in keys)
                                        {
                                            ProcessKey(hive, s);
                                        }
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
            catch (System.Security.SecurityException)
            {
            }
        }
    }
}
