/*
 * Checks two parts of the cleaner's bookkeeping: a module's issue list saved to disk is read back
 * by a fresh ModuleInfo2 of the same type, and a report category sums the items and sizes of
 * repeated adds.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using intfs;
using SystemOptimizer.Logic.Cleaner;
using Xunit;

namespace SystemOptimizer.Tests
{
    public class AppTests
    {
        [Fact]
        public void ModuleInfo2OfATypeReadsTheLastSavedScan()
        {
            // The saved list sits beside the entry assembly, and the finally block deletes it so
            // no later run starts from this test's list.
            string file = new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName + @"\ps.lst";
            var scan = new ModuleInfo2(ModuleType.PrivacySweeper, false);
            scan.AddCategoryListIssues(new CategoryListIssues("c", new List<ObjectForDelete> { new ObjectForDelete(EObjectType.otFile, "f", "p", 2048, true) }));
            try
            {
                File.Delete(file);
                // With no saved list on disk, IssuesCount reads -1.
                Assert.Equal(-1, new ModuleInfo2(ModuleType.PrivacySweeper).GetModuleParamValue(ModuleParam.IssuesCount));
                Assert.True(scan.Save());
                var read = new ModuleInfo2(ModuleType.PrivacySweeper);
                Assert.Equal(1, read.GetModuleParamValue(ModuleParam.IssuesCount));
                Assert.Equal(2048, read.GetModuleParamValue(ModuleParam.Size));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void ReportCategoryAddsTheSizeAndCountOfEachAdd()
        {
            var report = new ReportModuleInfo("m");
            report.AddCategoryInfo("c", 100);
            report.AddCategoryInfo("c", 50, 3);
            ReportCategoryInfo category = report.ListCategories["c"];
            // The first add counts one item and the second three, so 1 + 3 = 4 items and 100 + 50
            // = 150 bytes.
            Assert.Equal(4, category.ItemsCount);
            Assert.Equal(150, category.Size);
        }
    }
}
