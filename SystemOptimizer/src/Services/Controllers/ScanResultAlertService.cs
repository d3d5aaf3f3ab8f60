/*
 * Fills the scan-result alert view model from the stored results of the three modules.
 * FillModuleInfo reads each module's issue count and size and rates them with
 * ProblemLevelDeterminer. It writes them to the matching module section and returns them as a
 * ModuleSummary. FillForm then clamps negative values to zero with GetPositiveNumber and writes
 * the sums into the Total section.
 */
using intfs;
using SystemOptimizer.Helpers;
using SystemOptimizer.ViewModel;

namespace SystemOptimizer.Services.Controllers
{
    public class ScanResultAlertService
    {
        public static void FillForm(ScanningResultAlertVM viewModel)
        {
            var regModule = FillModuleInfo(ModuleType.RegistryFixer, viewModel);
            var diskModule = FillModuleInfo(ModuleType.DiskCleaner, viewModel);
            var privacyModule = FillModuleInfo(ModuleType.PrivacySweeper, viewModel);

            // Negative module values count as zero, so counts of 5, -1 and 3 give a total of 8.
            var totalIssueCount = GetPositiveNumber(regModule.ItemsCount) + GetPositiveNumber(diskModule.ItemsCount) + GetPositiveNumber(privacyModule.ItemsCount);
            var totalSize = GetPositiveNumber(regModule.Size) + GetPositiveNumber(diskModule.Size) + GetPositiveNumber(privacyModule.Size);

            SetTotalFields(viewModel, totalIssueCount, totalSize);
        }

        private static void SetTotalFields(ScanningResultAlertVM viewModel, int issues, long size)
        {
            viewModel.Total.IssueCount = issues;
            viewModel.Total.Size = size;
        }

        private static ModuleSummary FillModuleInfo(ModuleType mt, ScanningResultAlertVM viewModel)
        {
            var moduleInfo = new ModuleInfo2(mt);
            var issueCount = (int) moduleInfo.GetModuleParamValue(ModuleParam.IssuesCount);
            var size = moduleInfo.GetModuleParamValue(ModuleParam.Size);
            // Every module is rated with the ForTotal domain, whichever module it is.
            var problemLevel = ProblemLevelDeterminer.GetProblemLevel(ProblemLevelDeterminer.Domain.ForTotal, issueCount, size);

            if (mt == ModuleType.RegistryFixer)
            {
                viewModel.RegistryModule.IssueCount = issueCount;
                viewModel.RegistryModule.Size = size;
                viewModel.RegistryModule.ProblemLevel = problemLevel;
            }
            else if (mt == ModuleType.DiskCleaner)
            {
                viewModel.DiskModule.IssueCount = issueCount;
                viewModel.DiskModule.Size = size;
                viewModel.DiskModule.ProblemLevel = problemLevel;
            }
            else if (mt == ModuleType.PrivacySweeper)
            {
                viewModel.PrivacyModule.IssueCount = issueCount;
                viewModel.PrivacyModule.Size = size;
                viewModel.PrivacyModule.ProblemLevel = problemLevel;
            }

            // The module section above and this summary both get the raw values; only the caller's
            // totals are clamped.
            return new ModuleSummary(issueCount, size);
        }

        /// <summary>
        /// Returns zero for a negative input and the input unchanged otherwise, so zero itself
        /// passes through.
        /// </summary>
        private static long GetPositiveNumber(long number)
        {
            var newNumber = number;

            if (number < 0)
            {
                newNumber = 0;
            }

            return newNumber;
        }

        private static int GetPositiveNumber(int number)
        {
            // Widening to long and casting back cannot lose data, since the result is either zero
            // or the original int.
            var newNumber = GetPositiveNumber((long)number);

            return (int) newNumber;
        }
    }

    /// <summary>
    /// Carries one module's issue count and size from FillModuleInfo back to FillForm for summing.
    /// </summary>
    internal class ModuleSummary
    {
        public ModuleSummary(int items, long size)
        {
            ItemsCount = items;
            Size = size;
        }

        public int ItemsCount { get; set; }
        public long Size { get; set; }
    }
}
