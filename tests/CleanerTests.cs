/*
 * Runs the Cleaner over lists made by a real scan of planted files and registry entries, then
 * checks what it reports, what it removes and what it writes back as the saved lists. Each test
 * plants, scans, builds the lists with Lists so that only planted objects stay checked, starts the
 * Cleaner and waits on a RunRecorder before asserting. Saved reads the lists from disk again to
 * show what the Cleaner kept.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using intfs;
using Microsoft.Win32;
using SystemOptimizer.Logic.Cleaner;
using Xunit;

namespace SystemOptimizer.Tests
{
    public class CleanerTests : PlantedScanTest
    {
        private const string AppPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\SOTest_missing.exe";
        private const string RunMru = @"Software\Microsoft\Windows\CurrentVersion\Explorer\RunMRU";

        /// <summary>
        /// Gives "type path\name"; the Run key's unnamed value has an empty name, so its id ends in
        /// "\run\", which Lists looks for.
        /// </summary>
        private static string Id(ObjectForDelete o) { return o.EType + " " + o.Path + "\\" + o.Name; }

        /// <summary>
        /// The module lists as the scan window hands them to the Cleaner, with only what this test
        /// planted left checked; 'keep' is unchecked too.
        /// </summary>
        private List<ModuleInfo2> Lists(params string[] keep)
        {
            // Passing true loads each module's saved list, the one the scan just wrote.
            List<ModuleInfo2> infos = Types.Select(t => new ModuleInfo2(t, true)).ToList();
            foreach (ObjectForDelete o in Objects(infos))
            {
                // Mono gives registry key names in lower case.
                string id = Id(o).ToLower();
                // An object stays checked when its lowercased id holds a test marker, ends in
                // "\run\" (the Run key's default value) or lies under RunMRU, and its name is not
                // in keep.
                o.CheckForDelete = (id.Contains("so_scan_test") || id.Contains("sotest") || id.EndsWith(@"\run\") || id.Contains(RunMru.ToLower())) && !keep.Contains(o.Name);
            }
            return infos;
        }

        private static IEnumerable<ObjectForDelete> Objects(IEnumerable<ModuleInfo2> infos)
        {
            return infos.SelectMany(i => i.ListIssues).SelectMany(c => c.ListObjectsForDelete);
        }

        private static string[] Saved()
        {
            // Sorted so the comparison with the expected ids does not depend on the order the
            // lists are stored in.
            return Objects(Types.Select(t => new ModuleInfo2(t, true))).Select(Id).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void CleanerDeletesTheCheckedObjectsAndKeepsTheOthers()
        {
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey)) { run.SetValue("SOTestMissing", Missing); run.SetValue("", Missing); }
            PlantKey(Registry.LocalMachine, AppPath).SetValue("", @"c:\so_missing_test\gone.exe");
            PlantKey(Registry.CurrentUser, RunMru).SetValue("a", "notepad\\1");
            Registry.CurrentUser.CreateSubKey(RunMru + @"\Sub").SetValue("b", "x");
            string a = Plant("TEMP", "a.tmp", 10), c = Plant("TEMP", "sub/c.txt", 3), keep = Plant("TEMP", "keep.tmp", 1), error = Plant("TEMP", "error.tmp", 2);
            Scan();

            List<ModuleInfo2> lists = Lists("keep.tmp");
            // Taken before cleaning: the unchecked objects plus error.tmp, which the Cleaner will
            // fail on, are what the saved lists should still hold afterwards.
            string[] expected = Objects(lists).Where(o => !o.CheckForDelete || o.Name == "error.tmp").Select(Id).OrderBy(s => s).ToArray();
            // A file that turned into a folder since the scan cannot be deleted as a file.
            File.Delete(error);
            Directory.CreateDirectory(error);
            RunRecorder r = new RunRecorder();
            Cleaner.Start(r, lists);
            r.Wait();

            // Each entry is "module|category|size": the two temp files of 10 and 3 bytes, two Run
            // History items, the App Paths key and the two Run values, which count 0 bytes; sorted
            // so their order does not matter.
            Assert.Equal(new[] { "DiskCleaner|Temporary Files|10", "DiskCleaner|Temporary Files|3", "PrivacySweeper|Run History|0", "PrivacySweeper|Run History|0",
                "RegistryFixer|Application paths|0", "RegistryFixer|Startup programs|0", "RegistryFixer|Startup programs|0" }, r.Fixed.OrderBy(s => s));
            // Only error.tmp fails, and the error names its module and category.
            Assert.Equal(new[] { "DiskCleaner|Temporary Files" }, r.Errors);
            Assert.Equal(1, r.Finished);
            Assert.Equal(100, r.TotalProgress);
            // Removing sub/c.txt also removed the folder it left empty.
            Assert.False(File.Exists(a) || File.Exists(c) || Directory.Exists(Path.GetDirectoryName(c)));
            Assert.True(File.Exists(keep) && Directory.Exists(error));
            using (RegistryKey run = Registry.CurrentUser.OpenSubKey(RunKey))
                Assert.Equal(new string[0], run.GetValueNames().Where(n => n == "" || n == "SOTestMissing"));
            Assert.Null(Registry.LocalMachine.OpenSubKey(AppPath));
            Assert.Null(Registry.CurrentUser.OpenSubKey(RunMru));
            // The saved lists hold what was kept or failed, and nothing that was deleted.
            Assert.Equal(expected, Saved());
        }

        [Fact]
        public void StopEndsTheCleaningAndKeepsTheRestInTheSavedList()
        {
            Plant("TEMP", "x1.tmp", 1);
            Plant("TEMP", "x2.tmp", 1);
            Scan();
            // Stop is called from the first fix, so the run ends stopped, not finished, with one
            // fix done.
            RunRecorder r = new RunRecorder { OnFixed = Cleaner.Stop };
            Cleaner.Start(r, Lists());
            r.Wait();

            Assert.Equal(1, r.Stopped);
            Assert.Equal(0, r.Finished);
            Assert.Single(r.Fixed);
            string left = Assert.Single(Directory.GetFiles(Path.Combine(Root, "TEMP")));
            // Separators become '\' on both sides so the one file left on disk matches its id in
            // the saved list.
            Assert.Equal(new[] { "otFile " + left.Replace('/', '\\') }, Saved().Where(s => s.Contains("so_scan_test")).Select(s => s.Replace('/', '\\')));
        }

        [Fact]
        public void GetRootMapsEachHiveForm()
        {
            var forms = new Dictionary<string, RegistryKey>
                {
                    { "HKEY_CLASSES_ROOT", Registry.ClassesRoot }, { "HKCR", Registry.ClassesRoot },
                    { "HKEY_CURRENT_USER", Registry.CurrentUser }, { "HKCU", Registry.CurrentUser },
                    { "HKEY_LOCAL_MACHINE", Registry.LocalMachine }, { "HKLM", Registry.LocalMachine },
                    { "HKEY_USERS", Registry.Users }, { "HKU", Registry.Users },
                    { "HKEY_CURRENT_CONFIG", Registry.CurrentConfig }, { "HKCC", Registry.CurrentConfig }
                };
            string subKey;
            foreach (KeyValuePair<string, RegistryKey> form in forms)
            {
                // The long and the short hive name return the same root key object and the path
                // after the hive.
                Assert.Same(form.Value, Cleaner.GetRoot(form.Key + @"\Software\A", out subKey));
                Assert.Equal(@"Software\A", subKey);
            }
            // An unknown hive name gives null.
            Assert.Null(Cleaner.GetRoot(@"HKEY_NOWHERE\Software", out subKey));
        }
    }
}
