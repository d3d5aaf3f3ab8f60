using System;
using Microsoft.Win32;
using intfs;

namespace rf.SubModules
{
    class RFSharedDlls : SubModuleBase
    {
        private static string _sSharedDllKey = @"Software\Microsoft\Windows\CurrentVersion\SharedDLLs";

        public override string SubModuleAction
        {
            get { return Strings.REG_FIXER_SHAREDDLL_SUBMODULENAME; }
        }

        protected override void StartAnalyze()
        {
            RegistryKey root = Registry.LocalMachine;
            UserAccessRights rights = new UserAccessRights(root);
            if (rights.canReadKey() && rights.canWriteKey())
            {
                // это необходимо для точной проверки на доступность записи
                // в RegistryKey.OpenSubKey, говорят там есть баг когда 
                // нужно только читать раздел а становится доступным писать в него
                try
                {
                    rights = new UserAccessRights(root, _sSharedDllKey);
                    if (rights.canReadKey() && rights.canWriteKey())
                    {
                        using (RegistryKey key = root.OpenSubKey(_sSharedDllKey, true))
                        {
                            if (key != null)
                            {
                                // No per-value progress is reported here; the bar moves only between
                                // sub-modules.
                                String[] valueNames = key.GetValueNames();

                                foreach (String vn in valueNames)
                                {
                                    this.CheckStopped();
                                    // In SharedDLLs the value name itself is the file path, while the
                                    // value holds a reference count. A failure on one value is
                                    // swallowed so the remaining values are still checked.
                                    try
                                    {
                                        this.CheckFileExist(vn, root, _sSharedDllKey, vn, key.GetValue(vn), key.GetValueKind(vn));
                                    }
                                    catch (Exception) { }
                                }
                            }
                        }
                    }
                }
                catch (StopException e) { throw e; }
                catch (Exception) { }            
            }            
        }
    }
}
