/*
 * Tests the registry fixer end to end against real registry entries that the constructor plants
 * and Dispose removes. Each planted entry points either at a missing path or at a file created in
 * a temporary folder. ModuleRecorder captures the callbacks during StartAnalyse, and the saved
 * results are read back per category through ModuleInfo2 to check which entries were flagged. The
 * fixer's stored options are read before each test and written back afterwards, because one test
 * switches a sub-module off and that choice outlives the instance. The stop tests call StopAnalyse
 * from inside the issue callback, so the stop arrives while StartAnalyse is still running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using intfs;
using Microsoft.Win32;
using Xunit;

namespace SystemOptimizer.Tests
{
    /// <summary>Collects what a module reports through IModuleCallback.</summary>
    public class ModuleRecorder : IModuleCallback
    {
        /// <summary>
        /// Holds one entry per NewIssue call, so a category repeats once for each issue it reports;
        /// its count is compared with the saved issue count.
        /// </summary>
        public readonly List<string> Issues = new List<string>();
        /// <summary>
        /// Holds every progress value in the order reported; the tests read only the last one,
        /// which must be 100 after a finished scan.
        /// </summary>
        public readonly List<int> Progress = new List<int>();
        /// <summary>
        /// Counts of the finish and stop notifications; a scan is expected to end with exactly one
        /// of them at 1.
        /// </summary>
        public int Finished, Stopped;
        /// <summary>
        /// Runs inside NewIssue after the category is recorded, so a test can react, for example by
        /// stopping the scan, while the module is still scanning.
        /// </summary>
        public Action<string> OnIssue;

        public void SetProgress(int progress) { Progress.Add(progress); }
        public void SetCurrentOperation(string operation) { }
        public void NewIssue(string strCategory, int size) { Issues.Add(strCategory); OnIssue?.Invoke(strCategory); }
        public void ModuleAnalyzingFinished() { Finished++; }
        public void ModuleAnalyzingStopped() { Stopped++; }
        public void ObjectLocked(string fullExePathOfLockingProcess, string sectionName) { }
    }

    public class RegistryFixerTests : IDisposable
    {
        /// <summary>
        /// Category names exactly as the module reports them; the tests match them as whole
        /// strings.
        /// </summary>
        private const string ActiveX = "ActiveX and COM objects", SharedDlls = "Shared DLLs", AppPaths = "Application paths", AutoRun = "Startup programs", MuiCache = "MUI cache";
        private const string UnusedExts = "Unused file extensions", EmptyExt = ".so_test_empty";
        /// <summary>
        /// Two class ids whose InprocServer32 default value names a missing DLL and a present DLL.
        /// </summary>
        private const string Clsid = @"CLSID\{50DE7E57-0000-4000-8000-00000000A001}", ClsidPresent = @"CLSID\{50DE7E57-0000-4000-8000-00000000A002}";
        private const string SharedDllKey = @"Software\Microsoft\Windows\CurrentVersion\SharedDLLs";
        private const string AppPathKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string RunKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        // The second MUI cache location; the first (ShellNoRoam) is absent, as on current systems.
        private const string MuiKey = @"Software\Classes\Local Settings\Software\Microsoft\Windows\Shell\MuiCache";
        /// <summary>
        /// Its folder is never created, so every entry built from it names a missing file.
        /// </summary>
        private const string Missing = @"c:\so_missing_test\gone";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "so_rf_test");
        /// <summary>
        /// Paths of the two created files without their extension; entries add .dll or .exe. With a
        /// temp path of /tmp/ it becomes \tmp\so_rf_test\present.
        /// </summary>
        private readonly string _present;
        /// <summary>
        /// Dispose writes back an empty dictionary when this is null.
        /// </summary>
        private readonly Dictionary<string, bool> _savedOptions;

        public RegistryFixerTests()
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "present.dll"), "x");
            File.WriteAllText(Path.Combine(_folder, "present.exe"), "x");
            // The sub-modules lower-case the paths and test them with backslashes (MONO_IOMAP maps them).
            _present = _folder.ToLower().Replace('/', '\\') + @"\present";
            // Read before any test changes the options, so Dispose can put them back.
            _savedOptions = new ModuleOptionsKeeper(ModuleType.RegistryFixer).LoadOptions();

            // Sets the key's default value (the empty name), which the first test expects to be
            // saved as a registry value with an empty name.
            Registry.ClassesRoot.CreateSubKey(Clsid + @"\InprocServer32").SetValue("", Missing + ".dll");
            Registry.ClassesRoot.CreateSubKey(ClsidPresent + @"\InprocServer32").SetValue("", _present + ".dll");
            // An extension key with nothing under it.
            Registry.ClassesRoot.CreateSubKey(EmptyExt).Close();
            RegistryKey shared = Registry.LocalMachine.CreateSubKey(SharedDllKey);
            // The value names are the file paths; the DWord data plays no part in these tests.
            shared.SetValue(Missing + "_shared.dll", 1, RegistryValueKind.DWord);
            shared.SetValue(_present + ".dll", 1, RegistryValueKind.DWord);
            Registry.LocalMachine.CreateSubKey(AppPathKey + "so_test_missing.exe").SetValue("", Missing + ".exe");
            Registry.LocalMachine.CreateSubKey(AppPathKey + "so_test_present.exe").SetValue("", _present + ".exe");
            RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey);
            // Quoted path followed by an argument; only the missing one is expected to be flagged,
            // so the path has to be read out of the quotes.
            run.SetValue("SOTestMissing", "\"" + Missing + ".exe\" /min");
            run.SetValue("SOTestPresent", "\"" + _present + ".exe\" /min");
            // A bare program name with no folder, which the Turkish culture test expects not to be
            // flagged.
            run.SetValue("SOTestIexplore", "IEXPLORE.EXE");
            RegistryKey mui = Registry.CurrentUser.CreateSubKey(MuiKey);
            mui.SetValue(Missing + ".exe", "Gone");
            mui.SetValue(_present + ".exe", "Present");
            // A binary value whose name is no path.
            mui.SetValue("LangID", new byte[] { 9, 4 }, RegistryValueKind.Binary);
        }

        /// <summary>
        /// Every delete passes false, so an entry that is already gone raises no error; the options
        /// are restored before the folder is removed.
        /// </summary>
        public void Dispose()
        {
            Registry.ClassesRoot.DeleteSubKeyTree(Clsid, false);
            Registry.ClassesRoot.DeleteSubKeyTree(ClsidPresent, false);
            Registry.ClassesRoot.DeleteSubKeyTree(EmptyExt, false);
            // CreateSubKey opens the shared key for writing whether or not it already exists; only
            // the two planted values are removed, and the key itself stays.
            RegistryKey shared = Registry.LocalMachine.CreateSubKey(SharedDllKey);
            shared.DeleteValue(Missing + "_shared.dll", false);
            shared.DeleteValue(_present + ".dll", false);
            Registry.LocalMachine.DeleteSubKeyTree(AppPathKey + "so_test_missing.exe", false);
            Registry.LocalMachine.DeleteSubKeyTree(AppPathKey + "so_test_present.exe", false);
            RegistryKey run = Registry.CurrentUser.CreateSubKey(RunKey);
            run.DeleteValue("SOTestMissing", false);
            run.DeleteValue("SOTestPresent", false);
            run.DeleteValue("SOTestIexplore", false);
            // The whole MUI cache key is removed, not only the planted values.
            Registry.CurrentUser.DeleteSubKeyTree(MuiKey, false);
            new ModuleOptionsKeeper(ModuleType.RegistryFixer).Save(_savedOptions ?? new Dictionary<string, bool>());
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Reads what the last scan saved for one category; a category without issues yields an
        /// empty list rather than null, so the asserts work either way.
        /// </summary>
        private static List<ObjectForDelete> Saved(string category)
        {
            ModuleInfo2 info = new ModuleInfo2(ModuleType.RegistryFixer, true);
            CategoryListIssues list = info.ListIssues.Find(c => c.Name == category);
            return list == null ? new List<ObjectForDelete>() : list.ListObjectsForDelete;
        }

        [Fact]
        public void ScanReportsEntriesOfMissingFilesAndSavesThem()
        {
            ModuleRecorder recorder = new ModuleRecorder();
            rf.RegistryFixer fixer = new rf.RegistryFixer();
            fixer.SetModuleCallback(recorder);
            // The asserts below read the results immediately, so StartAnalyse is expected to
            // return only after the scan has ended.
            fixer.StartAnalyse();

            Assert.Equal(1, recorder.Finished);
            Assert.Equal(0, recorder.Stopped);
            Assert.Equal(100, recorder.Progress[recorder.Progress.Count - 1]);
            foreach (string category in new[] { ActiveX, SharedDlls, AppPaths, AutoRun })
                Assert.Contains(category, recorder.Issues);

            ModuleInfo2 saved = new ModuleInfo2(ModuleType.RegistryFixer, true);
            // The saved issue count must equal the number of NewIssue calls.
            Assert.Equal(recorder.Issues.Count, saved.GetModuleParamValue(ModuleParam.IssuesCount));

            // The COM entry is saved under the InprocServer32 key path, and the match ignores
            // case.
            ObjectForDelete com = Assert.Single(Saved(ActiveX), o => o.Path.EndsWith(Clsid + @"\InprocServer32", StringComparison.OrdinalIgnoreCase));
            Assert.Equal(EObjectType.otRegistryValue, com.EType);
            Assert.Equal("", com.Name);
            // Upper-casing both sides makes the comparison independent of case.
            Assert.DoesNotContain(Saved(ActiveX), o => o.Path.ToUpper().Contains(ClsidPresent.ToUpper()));

            Assert.Single(Saved(SharedDlls), o => o.Name == Missing + "_shared.dll");
            Assert.DoesNotContain(Saved(SharedDlls), o => o.Name == _present + ".dll");

            // Filtered to the planted keys because the machine can hold other app paths that are
            // also flagged; the third argument makes the name comparison ignore case.
            ObjectForDelete app = Assert.Single(Saved(AppPaths), o => o.Name.StartsWith("so_test_"));
            Assert.Equal(EObjectType.otRegistryKey, app.EType);
            Assert.Equal("so_test_missing.exe", app.Name, true);

            ObjectForDelete autorun = Assert.Single(Saved(AutoRun), o => o.Name.StartsWith("SOTest"));
            Assert.Equal("SOTestMissing", autorun.Name);
            // The saved path puts the hive's full name in front of the Run key, compared without
            // regard to case.
            Assert.Equal(@"HKEY_CURRENT_USER\" + RunKey, autorun.Path, true);

            // Past the last sub-module there is none left to flag.
            fixer.StopAnalyse();
        }

        [Fact]
        public void MuiCacheSecondHiveIsScannedWhenTheFirstIsAbsent()
        {
            ModuleRecorder recorder = new ModuleRecorder();
            rf.RegistryFixer fixer = new rf.RegistryFixer();
            fixer.SetModuleCallback(recorder);
            fixer.StartAnalyse();

            // MUI cache entries are saved under the value name, which is the full program path.
            Assert.Single(Saved(MuiCache), o => o.Name == Missing + ".exe");
            Assert.DoesNotContain(Saved(MuiCache), o => o.Name == _present + ".exe");
        }

        [Fact]
        public void TurkishCultureStillMatchesNamesWithCapitalI()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // Under tr-TR, lower-casing "I" gives a dotless ı, so names such as IEXPLORE.EXE and
            // LangID only match lower-case text if the comparison does not depend on the culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("tr-TR");
            try
            {
                rf.RegistryFixer fixer = new rf.RegistryFixer();
                fixer.SetModuleCallback(new ModuleRecorder());
                fixer.StartAnalyse();
            }
            finally
            {
                // Restored in finally, so a scan that throws does not leave the thread culture
                // Turkish for later tests.
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // "LangID" is no path and IEXPLORE is one of the names taken as present.
            Assert.DoesNotContain(Saved(MuiCache), o => o.Name == "LangID");
            Assert.DoesNotContain(Saved(AutoRun), o => o.Name == "SOTestIexplore");
            Assert.Contains(Saved(AutoRun), o => o.Name == "SOTestMissing");
        }

        [Fact]
        public void SwitchedOffSubModuleFindsNothing()
        {
            rf.RegistryFixer fixer = new rf.RegistryFixer();
            Dictionary<string, bool> options = fixer.GetModuleOptions();
            // The fixer is expected to expose 16 option switches.
            Assert.Equal(16, options.Count);
            options[ActiveX] = false;
            // A fresh instance reads the switch back as false, so options saved here persist
            // beyond the instance.
            Assert.True(fixer.SetModuleOptions(options));
            Assert.False(new rf.RegistryFixer().GetModuleOptions()[ActiveX]);

            ModuleRecorder recorder = new ModuleRecorder();
            fixer.SetModuleCallback(recorder);
            fixer.StartAnalyse();

            // The switched-off category is never reported, while the sub-modules that remain
            // switched on still report.
            Assert.DoesNotContain(ActiveX, recorder.Issues);
            Assert.Contains(SharedDlls, recorder.Issues);
            Assert.Equal(1, recorder.Finished);
        }

        [Fact]
        public void StopDuringScanEndsItStopped()
        {
            rf.RegistryFixer fixer = new rf.RegistryFixer();
            ModuleRecorder recorder = new ModuleRecorder();
            // Stops on the first issue, from inside the callback.
            recorder.OnIssue = category => fixer.StopAnalyse();
            fixer.SetModuleCallback(recorder);
            fixer.StartAnalyse();

            Assert.Equal(1, recorder.Stopped);
            Assert.Equal(0, recorder.Finished);
            // The auto-run sub-module runs first; the stop ends the scan there.
            Assert.Equal(new[] { AutoRun }, recorder.Issues);
        }

        [Fact]
        public void StopMissedByTheSubModuleStillEndsTheScan()
        {
            rf.RegistryFixer fixer = new rf.RegistryFixer();
            ModuleRecorder recorder = new ModuleRecorder();
            // Stops only when the unused extensions sub-module reports, so the stop lands inside
            // that sub-module.
            recorder.OnIssue = category => { if (category == UnusedExts) fixer.StopAnalyse(); };
            fixer.SetModuleCallback(recorder);
            fixer.StartAnalyse();

            // Here the user's FileExts key is absent, so the sub-module may check for the stop no
            // more after its last extension; the sub-modules after it are not run.
            Assert.Equal(1, recorder.Stopped);
            // The last reported issue still comes from the sub-module that was stopped.
            Assert.Equal(UnusedExts, recorder.Issues[recorder.Issues.Count - 1]);
            Assert.DoesNotContain(AppPaths, recorder.Issues);
        }

        [Fact]
        public void AccessRightsNeedAnExistingObject()
        {
            // A null key, a missing file and a missing folder all report false.
            Assert.False(new UserAccessRights((RegistryKey)null).canReadKey());
            Assert.False(new UserAccessRights(Path.Combine(_folder, "none.txt")).canDelete());
            Assert.False(new UserAccessRights(new DirectoryInfo(Path.Combine(_folder, "none"))).canDelete());
            // This platform keeps no access rules: an existing object grants every right.
            Assert.True(new UserAccessRights(Registry.CurrentUser.OpenSubKey(RunKey)).canSetValue());
            Assert.True(new UserAccessRights(Path.Combine(_folder, "present.dll")).canDelete());
            Assert.True(new UserAccessRights(new DirectoryInfo(_folder)).canDelete());
        }
    }
}
