namespace SystemOptimizer.Helpers
{
    /// <summary>
    /// This class determines problem level (meaning how good/bad system is)....
    /// </summary>
    public class ProblemLevelDeterminer
    {
        /// <summary>
        /// Returns the worse of the issue grade and the size grade. This relies on ProblemLevel
        /// values growing with severity. For example, a category with 12 issues (Medium) and 8 MB
        /// (Lowest) gets Medium.
        /// </summary>
        public static intfs.ProblemLevel GetProblemLevel(Domain domain, int issues, long size)
        {
            var issueProblemLevel = GetProblemLevelForIssues(domain, issues);
            var sizeProblemLevel = GetProblemLevelForSize(domain, size);
            var problemLevel = issueProblemLevel;

            if (sizeProblemLevel > issueProblemLevel)
            {
                problemLevel = sizeProblemLevel;
            }

            return problemLevel;
        }

        /// <summary>
        /// Each bound is an inclusive upper limit. For example, with the category thresholds, 5
        /// issues is Lowest, 6 is Low and 41 is Highest. A negative count yields 0, meaning no
        /// level.
        /// </summary>
        public static intfs.ProblemLevel GetProblemLevelForIssues(Domain domain, int issues)
        {
            intfs.ProblemLevel problemLevel = 0;
            var arrToChoose = (domain == Domain.ForCategory) ? _sArrIssuesCountForCategoryThreshold
                : (domain == Domain.ForTotal) ? _sArrIssuesCountForTotalThreshold : null;
            if (issues < 0)
            {
                problemLevel = 0;
            }
            else if (issues >= 0 && issues <= arrToChoose[0])
            {
                problemLevel = intfs.ProblemLevel.Lowest;
            }
            else if (issues > arrToChoose[0] && issues <= arrToChoose[1])
            {
                problemLevel = intfs.ProblemLevel.Low;
            }
            else if (issues > arrToChoose[1] && issues <= arrToChoose[2])
            {
                problemLevel = intfs.ProblemLevel.Medium;
            }
            else if (issues > arrToChoose[2] && issues <= arrToChoose[3])
            {
                problemLevel = intfs.ProblemLevel.High;
            }
            else
            {
                problemLevel = intfs.ProblemLevel.Highest;
            }
            return problemLevel;
        }

        /// <summary>
        /// Thresholds are in megabytes, so each one is multiplied by 1048576 before comparing. With
        /// the category thresholds, 10 MB exactly is Lowest. Anything above 100 MB is Highest. A
        /// negative size yields 0.
        /// </summary>
        public static intfs.ProblemLevel GetProblemLevelForSize(Domain domain, long size)
        {
            intfs.ProblemLevel problemLevel = 0;
            var arrToChoose = (domain == Domain.ForCategory) ? _sArrSizeForCategoryThreshold
                : (domain == Domain.ForTotal) ? _sArrSizeForTotalThreshold : null;
            if (size < 0)
            {
                problemLevel = 0;
            }
            else if (size <= arrToChoose[0] * _sOneMB)
            {
                problemLevel = intfs.ProblemLevel.Lowest;
            }
            else if (size > arrToChoose[0] * _sOneMB && size <= arrToChoose[1] * _sOneMB)
            {
                problemLevel = intfs.ProblemLevel.Low;
            }
            else if (size > arrToChoose[1] * _sOneKB && size <= arrToChoose[2] * _sOneMB)
            {
                problemLevel = intfs.ProblemLevel.Medium;
            }
            else if (size > arrToChoose[2] * _sOneMB && size <= arrToChoose[3] * _sOneMB)
            {
                problemLevel = intfs.ProblemLevel.High;
            }
            else
            {
                problemLevel = intfs.ProblemLevel.Highest;
            }
            return problemLevel;
        }

        #region Private data members

        /// <summary>
        /// Each array holds four ascending upper bounds for Lowest to High; anything above the
        /// last bound is Highest. The size arrays are in megabytes. The largest product, 125 *
        /// 1048576 = 131072000, still fits in int.
        /// </summary>
        private static int[] _sArrIssuesCountForCategoryThreshold = new int[] { 5, 10, 20, 40 };
        private static int[] _sArrSizeForCategoryThreshold = new int[] { 10, 25, 50, 100 };
        private static int[] _sArrIssuesCountForTotalThreshold = new int[] { 10, 30, 40, 50 };
        private static int[] _sArrSizeForTotalThreshold = new int[] { 20, 50, 100, 125 };

        private static readonly int _sOneKB = 1024;
        private static readonly int _sOneMB = 1048576;

        #endregion

        #region Enum

        public enum Domain
        {
            ForCategory = 1,
            ForTotal = 2
        }

        #endregion
    }
}
