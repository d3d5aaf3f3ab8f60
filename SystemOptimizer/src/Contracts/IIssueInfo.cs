/*
 * Describes a found issue: its module, category, byte size, severity level and issue count.
 */
namespace SystemOptimizer.Contracts
{
    using intfs;

    public interface IIssueInfo
    {
        ModuleType ModuleType { get; set; }
        string CategoryTitle { get; set; }

        long Size { get; set; }
        ProblemLevel ProblemLevel { get; set; } // issue level

        int IssuesFound { get; set; }
    }
}
