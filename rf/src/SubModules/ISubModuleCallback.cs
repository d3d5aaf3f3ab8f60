/*
 * Lets a sub-module report its own percent progress and each registry key or value to delete.
 */
using System;
using Microsoft.Win32;


namespace rf.SubModules
{
    #region INTERFACE
    interface ISubModuleCallback
    {
        void SetProgress(int progress);
        void ValueForDelete(String rootKey, String subkey, String valueName, Object valueValue, RegistryValueKind rvk);
    }
    #endregion
}
