/*
 * Tests the Scanner, which runs the registry fixer, disk cleaner and privacy sweeper in turn and
 * reports through IScannerCallback. PlantedScanTest points the environment variables used by the
 * modules' rules at folders under its own temporary root. It also clears each module's saved
 * options and can plant one issue per module; Dispose restores the variables and options and
 * removes what was planted. RunRecorder records every callback and sets an event when a scan or
 * cleanup finishes or stops, and Scan blocks on that event before the asserts run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using intfs;
using Microsoft.Win32;
using SystemOptimizer.Logic.Scanner;
using Xunit;

namespace SystemOptimizer.Tests
{
    /// <summary>Collects what the Scanner and the Cleaner report.</summary>
    public class RunRecorder : IScannerCallback, ICleanerCallback
    {
        /// <summary>
        /// Modules in the order ChangeModule announced them. SetModuleProgress writes to the last
        /// entry, so it needs at least one ChangeModule call first, or the index becomes -1 and
        /// throws.
        /// </summary>
        public readonly List<ModuleType> Modules = new List<ModuleType>();
        /// <summary>
        /// Each issue or fix is stored as "module|category|size", for example
        /// "DiskCleaner|Temporary Files|10".
        /// </summary>
        public readonly List<string> Issues = new List<string>(), Fixed = new List<string>(), Errors = new List<string>();
        public readonly Dictionary<ModuleType, long> Counts = new Dictionary<ModuleType, long>(), Sizes = new Dictionary<ModuleType, long>();
        public readonly Dictionary<ModuleType, int> ModuleProgress = new Dictionary<ModuleType, int>();
        /// <summary>
        /// Set by whichever end notification arrives, whether finish or stop and whether from the
        /// scanner or the cleaner.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public int TotalProgress, TotalCount, Finished, Stopped;
        public long TotalSize;
        /// <summary>
        /// OnOperation runs on every ChangeOperation and OnFixed after every fixed issue, letting a
        /// test act in the middle of a run.
        /// </summary>
        public Action OnOperation, OnFixed;

        public void SetTotalProgress(int progress) { TotalProgress = progress; }
        public void SetModuleProgress(int progress) { ModuleProgress[Modules[Modules.Count - 1]] = progress; }
        public void ChangeModule(ModuleType moduleType) { Modules.Add(moduleType); }
        public void ChangeOperation(string moduleOperation) { OnOperation?.Invoke(); }
        public void SetModuleIssuesCount(ModuleType mt, int issuesCnt) { Counts[mt] = issuesCnt; }
        public void SetModuleSize(ModuleType mt, long size) { Sizes[mt] = size; }
        public void SetTotalIssuesCount(int issuesCnt) { TotalCount = issuesCnt; }
        public void SetTotalSize(long size) { TotalSize = size; }
        public int AddNewIssue(ModuleType moduleType, string categoryName, long size, bool checkthread) { Issues.Add(moduleType + "|" + categoryName + "|" + size); return 0; }
        public void ScanFinished() { Finished++; Done.Set(); }
        public void ScanStopped() { Stopped++; Done.Set(); }
        public void IssueFixed(ModuleType moduleType, string strCategory, long size) { Fixed.Add(moduleType + "|" + strCategory + "|" + size); OnFixed?.Invoke(); }
        public void IssueFixedError(ModuleType moduleType, string strCategory) { Errors.Add(moduleType + "|" + strCategory); }
        public void CleanupFinished() { Finished++; Done.Set(); }
        public void CleanupStopped() { Stopped++; Done.Set(); }

        /// <summary>
        /// Fails the test if no finish or stop arrives within three minutes.
        /// </summary>
        public void Wait() { Assert.True(Done.WaitOne(TimeSpan.FromMinutes(3))); }
    }

    /// <summary>
    /// Points the rule lists' environment variables at folders of the test's own, lets every module
    /// run with its default options, and removes what the test planted.
    /// </summary>
    public abstract class PlantedScanTest : IDisposable
    {
        protected const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", Missing = "\"c:\\so_missing_test\\gone.exe\" /min";
        protected static readonly ModuleType[] Types = { ModuleType.RegistryFixer, ModuleType.DiskCleaner, ModuleType.PrivacySweeper };
        /// <summary>
        /// The originals of these are kept in _variables and set back in Dispose.
        /// </summary>
        private static readonly string[] Variables = { "TEMP", "SystemRoot", "LOCALAPPDATA", "APPDATA", "USERPROFILE" };
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "so_scan_test");
        private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
        private readonly Dictionary<ModuleType, Dictionary<string, bool>> _options = new Dictionary<ModuleType, Dictionary<string, bool>>();
        /// <summary>
        /// Keys planted through PlantKey, each as a root with a sub-path, deleted with their
        /// sub-keys in Dispose.
        /// </summary>
        private readonly List<KeyValuePair<RegistryKey, string>> _keys = new List<KeyValuePair<RegistryKey, string>>();

        protected PlantedScanTest()
        {
            // Removes leftovers of an earlier run, so the scan finds only this test's files.
            if (Directory.Exists(Root)) Directory.Delete(Root, true);
            foreach (string name in Variables)
            {
                _variables[name] = Environment.GetEnvironmentVariable(name);
                // Root was computed before TEMP changes, so it stays under the original temp
                // folder; for example, TEMP becomes <temp>/so_scan_test/TEMP.
                Environment.SetEnvironmentVariable(name, Directory.CreateDirectory(Path.Combine(Root, name)).FullName);
            }
            foreach (ModuleType type in Types)
            {
                _options[type] = new ModuleOptionsKeeper(type).LoadOptions();
                // Saving an empty dictionary makes each module run with its default options.
                new ModuleOptionsKeeper(type).Save(new Dictionary<string, bool>());
            }
        }

        public void Dispose()
        {
            foreach (KeyValuePair<string, string> v in _variables) Environment.SetEnvironmentVariable(v.Key, v.Value);
            foreach (KeyValuePair<ModuleType, Dictionary<string, bool>> o in _options)
                new ModuleOptionsKeeper(o.Key).Save(o.Value ?? new Dictionary<string, bool>());
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey))
            {
                run.DeleteValue("SOTestMissing", false);
                // The default value is removed only when it holds exactly the planted command.
                if (Equals(run.GetValue(""), Missing)) run.DeleteValue("");
            }
            foreach (KeyValuePair<RegistryKey, string> key in _keys) key.Key.DeleteSubKeyTree(key.Value, false);
            Directory.Delete(Root, true);
        }

        /// <summary>
        /// Creates a zero-filled file of the given size under the variable's folder, creating any
        /// missing parent folders; the size appears in the issue string, for example 10 gives
        /// "|10".
        /// </summary>
        protected string Plant(string variable, string file, int size)
        {
            string path = Path.Combine(Root, variable, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        /// <summary>Creates a key that is removed, with its sub-keys, afterwards.</summary>
        protected RegistryKey PlantKey(RegistryKey root, string path)
        {
            _keys.Add(new KeyValuePair<RegistryKey, string>(root, path));
            return root.CreateSubKey(path);
        }

        /// <summary>A Run value for a missing program (Registry Fixer), a temporary file (Disk Cleaner), a recent document (Privacy Sweeper).</summary>
        protected void PlantOnePerModule()
        {
            using (RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey)) run.SetValue("SOTestMissing", Missing);
            Plant("TEMP", "a.tmp", 10);
            // The relative path keeps its forward slashes; the folders for it are created by
            // Plant.
            Plant("APPDATA", @"Microsoft/Windows/Recent/report.docx.lnk", 6);
        }

        protected static RunRecorder Scan(Action<RunRecorder> prepare = null)
        {
            RunRecorder recorder = new RunRecorder();
            if (prepare != null) prepare(recorder);
            Scanner.Start(recorder);
            recorder.Wait();
            return recorder;
        }
    }

    public class ScannerTests : PlantedScanTest
    {
        [Fact]
        public void ScanRunsTheThreeModulesAndReportsIssuesProgressAndCounts()
        {
            PlantOnePerModule();
            RunRecorder r = Scan();

            // The modules are expected in this fixed order.
            Assert.Equal("RegistryFixer DiskCleaner PrivacySweeper", string.Join(" ", r.Modules));
            // A Run value for a missing program is reported with size 0.
            Assert.Contains("RegistryFixer|Startup programs|0", r.Issues);
            Assert.Contains("DiskCleaner|Temporary Files|10", r.Issues);
            Assert.Contains("PrivacySweeper|Recent Documents|6", r.Issues);
            long count = 0, size = 0;
            foreach (ModuleType type in Types)
            {
                ModuleInfo2 saved = new ModuleInfo2(type, true);
                // Each module's reported count and size must match what that module saved.
                Assert.Equal(saved.GetModuleParamValue(ModuleParam.IssuesCount), r.Counts[type]);
                Assert.Equal(saved.GetModuleParamValue(ModuleParam.Size), r.Sizes[type]);
                Assert.Equal(100, r.ModuleProgress[type]);
                count += r.Counts[type];
                size += r.Sizes[type];
            }
            // Every AddNewIssue call is counted exactly once across the module counts.
            Assert.Equal(r.Issues.Count, count);
            Assert.Equal(count, r.TotalCount);
            Assert.Equal(size, r.TotalSize);
            Assert.Equal(100, r.TotalProgress);
            Assert.Equal(1, r.Finished);
            Assert.Equal(0, r.Stopped);
        }

        [Fact]
        public void StopEndsTheScanAndStartsNoFurtherModule()
        {
            PlantOnePerModule();
            // Stops on the first operation change, which comes within the first module, so only
            // the registry fixer is announced.
            RunRecorder r = Scan(x => x.OnOperation = Scanner.Stop);

            Assert.Equal("RegistryFixer", string.Join(" ", r.Modules));
            Assert.Equal(1, r.Stopped);
            Assert.Equal(0, r.Finished);
        }
    }
}
