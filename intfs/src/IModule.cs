/*
 * Declares the contract of an analysis module: it takes a callback, starts and stops analysis, and
 * exposes its type, info and name-keyed boolean options. It reports back through IModuleCallback.
 */
using System.Collections.Generic;

namespace intfs
{
    public interface IModule
    {
        void SetModuleCallback(IModuleCallback callback);
        void StartAnalyse();
        void StopAnalyse();
        ModuleType ModuleType { get; }
        ModuleInfo2 GetModuleInfo2();
        Dictionary<string, bool> GetModuleOptions();
        bool SetModuleOptions(Dictionary<string, bool> dictOptions);
    }


    public enum ModuleParam
    {
        IssuesCount = 0,
        Size = 1,
    }


    public interface IModuleCallback
    {
        void SetProgress(int progress);
        void SetCurrentOperation(string operation);
        /// <summary>
        /// Size is an int here, while ICleanerCallback.IssueFixed reports a long.
        /// </summary>
        void NewIssue(string strCategory, int size);

        void ModuleAnalyzingFinished();
        void ModuleAnalyzingStopped();

        void ObjectLocked(string fullExePathOfLockingProcess, string sectionName);
    }
}
