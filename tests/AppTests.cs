using System.Collections.Generic;
using System.IO;
using System.Reflection;
using intfs;
using SystemOptimizer.Extensions;
using Xunit;

namespace SystemOptimizer.Tests
{
    public class AppTests
    {
        [Fact]
        public void ToSizeShowsBytesKilobytesAndMegabytesAsObjectForDeleteDoes()
        {
            Assert.Equal("10239 bytes", 10239L.ToSize());
            Assert.Equal("10 KB", 10240L.ToSize());
            Assert.Equal("10239 KB", (10L * 1024 * 1024 - 1).ToSize());
            Assert.Equal("10 MB", (10L * 1024 * 1024).ToSize());
            Assert.Equal(new ObjectForDelete(EObjectType.otFile, "f", "p", 15360, true).Size, 15360L.ToSize());
            // Totals of several modules pass the int range of a single item.
            Assert.Equal("5120 MB", (5L * 1024 * 1024 * 1024).ToSize());
        }

        [Fact]
        public void ModuleInfo2OfATypeReadsTheLastSavedScan()
        {
            string file = new FileInfo(Assembly.GetEntryAssembly().Location).Directory.FullName + @"\ps.lst";
            var scan = new ModuleInfo2(ModuleType.PrivacySweeper, false);
            scan.AddCategoryListIssues(new CategoryListIssues("c", new List<ObjectForDelete> { new ObjectForDelete(EObjectType.otFile, "f", "p", 2048, true) }));
            try
            {
                File.Delete(file);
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
    }
}
