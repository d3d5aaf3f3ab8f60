using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using intfs;
using Microsoft.Win32;

namespace SystemOptimizer.Logic.Cleaner
{
    /// <summary>
    /// Deletes, on a worker thread, every object marked CheckForDelete in the given modules' issue
    /// lists and reports each result to an ICleanerCallback. What was deleted leaves the module's
    /// saved list; what was not checked, or could not be deleted, stays in it.
    /// </summary>
    public class Cleaner
    {
        private static Cleaner _sInstance;

        private readonly ICleanerCallback _callback;
        private readonly List<ModuleInfo2> _moduleInfos;
        private volatile bool _stopped;
        private int _total;
        private int _done;
        private int _moduleTotal;
        private int _moduleDone;

        private Cleaner(ICleanerCallback callback, List<ModuleInfo2> moduleInfos)
        {
            _callback = callback;
            _moduleInfos = moduleInfos.Where(x => x != null).ToList();
        }

        public static void Start(ICleanerCallback callback, List<ModuleInfo2> moduleInfos)
        {
            _sInstance = new Cleaner(callback, moduleInfos);
            var thread = new Thread(_sInstance.Run) {IsBackground = true, Name = "Cleaner"};
            thread.Start();
        }

        /// <summary>
        /// Ends the cleaning after the object being deleted; the lists are still saved.
        /// </summary>
        public static void Stop()
        {
            if (_sInstance != null)
                _sInstance._stopped = true;
        }

        /// <summary>
        /// Splits a full key path such as "HKEY_CURRENT_USER\Software\A" (or "HKCU\Software\A")
        /// into the hive's key and the path under it. An unknown hive gives null.
        /// </summary>
        public static RegistryKey GetRoot(string fullPath, out string subKey)
        {
            int pos = fullPath.IndexOf('\\');
            string hive = pos < 0 ? fullPath : fullPath.Substring(0, pos);
            subKey = pos < 0 ? string.Empty : fullPath.Substring(pos + 1);
            switch (hive.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT":
                case "HKCR":
                    return Registry.ClassesRoot;
                case "HKEY_CURRENT_USER":
                case "HKCU":
                    return Registry.CurrentUser;
                case "HKEY_LOCAL_MACHINE":
                case "HKLM":
                    return Registry.LocalMachine;
                case "HKEY_USERS":
                case "HKU":
                    return Registry.Users;
                case "HKEY_CURRENT_CONFIG":
                case "HKCC":
                    return Registry.CurrentConfig;
            }
            return null;
        }

        private void Run()
        {
            _total = _moduleInfos.Sum(m => CountChecked(m));
            foreach (ModuleInfo2 moduleInfo in _moduleInfos)
            {
                if (_stopped) break;
                _callback.ChangeModule(moduleInfo.ModuleType);
                _callback.SetModuleProgress(0);
                _moduleTotal = CountChecked(moduleInfo);
                _moduleDone = 0;
                foreach (CategoryListIssues category in moduleInfo.ListIssues)
                {
                    if (_stopped) break;
                    CleanCategory(moduleInfo.ModuleType, category);
                }
                moduleInfo.ListIssues.RemoveAll(x => x.ListObjectsForDelete.Count == 0);
                moduleInfo.Save();
                _callback.SetModuleProgress(100);
            }

            if (_stopped)
            {
                _callback.CleanupStopped();
            }
            else
            {
                _callback.SetTotalProgress(100);
                _callback.CleanupFinished();
            }
        }

        private static int CountChecked(ModuleInfo2 moduleInfo)
        {
            return moduleInfo.ListIssues.Sum(c => c.ListObjectsForDelete.Count(x => x.CheckForDelete));
        }

        /// <summary>
        /// Files, keys and values go first, in list order; folders follow, the deepest first, each
        /// only once it is empty. Folders are not issues, so they are not reported.
        /// </summary>
        private void CleanCategory(ModuleType moduleType, CategoryListIssues category)
        {
            _callback.ChangeOperation(category.Name);
            var deleted = new HashSet<ObjectForDelete>();
            List<ObjectForDelete> toDelete = category.ListObjectsForDelete.Where(x => x.CheckForDelete).ToList();
            foreach (ObjectForDelete obj in toDelete.Where(x => x.EType != EObjectType.otFolder))
            {
                if (_stopped) break;
                if (Delete(obj))
                {
                    deleted.Add(obj);
                    _callback.IssueFixed(moduleType, category.Name, obj.GetSize());
                }
                else
                {
                    _callback.IssueFixedError(moduleType, category.Name);
                }
                Advance();
            }
            foreach (ObjectForDelete obj in toDelete.Where(x => x.EType == EObjectType.otFolder).OrderByDescending(x => x.Path.Length))
            {
                if (_stopped) break;
                if (DeleteFolderIfEmpty(obj.Path))
                    deleted.Add(obj);
                Advance();
            }
            category.ListObjectsForDelete.RemoveAll(deleted.Contains);
        }

        private void Advance()
        {
            _done++;
            _moduleDone++;
            _callback.SetModuleProgress(_moduleDone * 100 / _moduleTotal);
            _callback.SetTotalProgress(_done * 100 / _total);
        }

        private static bool Delete(ObjectForDelete obj)
        {
            try
            {
                string subKey;
                switch (obj.EType)
                {
                    case EObjectType.otFile:
                        File.Delete(Path.Combine(obj.Path, obj.Name));
                        if (obj.DeleteParentIfEmpty)
                            DeleteFolderIfEmpty(obj.Path);
                        return true;
                    case EObjectType.otRegistryKey:
                        GetRoot(obj.Path + "\\" + obj.Name, out subKey).DeleteSubKeyTree(subKey, false);
                        return true;
                    case EObjectType.otRegistryValue:
                        using (RegistryKey key = GetRoot(obj.Path, out subKey).OpenSubKey(subKey, true))
                        {
                            // The empty name is the key's default value.
                            if (key != null)
                                key.DeleteValue(obj.Name ?? string.Empty, false);
                        }
                        return true;
                    case EObjectType.RecycleBin:
                        return DeleteRecycleBinItem(obj.Path);
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// A folder that is already gone counts as deleted; one that still holds anything stays.
        /// </summary>
        private static bool DeleteFolderIfEmpty(string path)
        {
            try
            {
                if (Directory.Exists(path))
                {
                    if (Directory.EnumerateFileSystemEntries(path).Any())
                        return false;
                    Directory.Delete(path);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        #region Recycle Bin (Windows shell)

        private const uint FO_DELETE = 3;
        private const ushort FOF_SILENT = 0x4;
        private const ushort FOF_NOCONFIRMATION = 0x10;
        private const ushort FOF_NOERRORUI = 0x400;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        /// <summary>
        /// Deletes one item of the Recycle Bin (its path inside the bin) for good, through the
        /// Windows shell. Where there is no shell the call throws and the item stays.
        /// </summary>
        private static bool DeleteRecycleBinItem(string path)
        {
            var operation = new SHFILEOPSTRUCT
                {
                    wFunc = FO_DELETE,
                    pFrom = path + "\0\0",
                    fFlags = FOF_SILENT | FOF_NOCONFIRMATION | FOF_NOERRORUI
                };
            return SHFileOperation(ref operation) == 0;
        }

        #endregion
    }
}
