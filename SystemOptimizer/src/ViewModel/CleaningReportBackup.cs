/*
 * Plain serializable data holders for a saved cleaning report: the report date plus one list of
 * issue records per module, each record holding the fields copied from an IIssueInfo.
 */
using System;
using System.Collections.Generic;
using SystemOptimizer.Contracts;

namespace SystemOptimizer.ViewModel
{
    [Serializable]
    public class CleaningReportBackup
    {
        public DateTime Date { get; set; }
        public List<IssueInfo> RegistryFixerItems { get; set; }
        public List<IssueInfo> DiskCleanerItems { get; set; }
        public List<IssueInfo> PrivacySweeperItems { get; set; }
    }

    [Serializable]
    public class IssueInfo : IIssueInfo
    {
        public intfs.ModuleType ModuleType { get; set; }
        public string CategoryTitle { get; set; }
        public long Size { get; set; }
        public intfs.ProblemLevel ProblemLevel { get; set; }
        public int IssuesFound { get; set; }
    }
}
