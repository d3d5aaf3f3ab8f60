/*
 * Runs FileRegistryCleaner scans in disk cleaner and privacy sweeper mode over files and HKCU keys
 * planted for each test, and checks the sections, items, sizes and issue reports they give. The
 * constructor points TEMP, SystemRoot, LOCALAPPDATA, APPDATA and USERPROFILE at sub-folders of one
 * test folder and saves an empty option set for both modules, so each scan sees only planted data
 * and the sections' defaults. Dispose puts the variables and options back and deletes the planted
 * keys and the test folder. Plant and PlantKey create the data, Scan runs a full scan, and Items
 * flattens a section into strings to compare.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using frc;
using intfs;
using Microsoft.Win32;
using Parser;
using Xunit;

namespace SystemOptimizer.Tests
{
    /// <summary>
    /// The Disk Cleaner and the Privacy Sweeper over their own encoded rule lists, with the lists'
    /// environment variables pointed at folders under one test folder.
    /// </summary>
    public class FrcTests : IDisposable
    {
        /// <summary>
        /// Records each new issue as "category:size" in the order reported and counts finished
        /// analyses; the other callbacks do nothing.
        /// </summary>
        private class Recorder : IModuleCallback
        {
            public readonly List<string> Issues = new List<string>();
            public int Finished;
            public void SetProgress(int progress) { }
            public void SetCurrentOperation(string operation) { }
            public void NewIssue(string strCategory, int size) { Issues.Add(strCategory + ":" + size); }
            public void ModuleAnalyzingFinished() { Finished++; }
            public void ModuleAnalyzingStopped() { }
            public void ObjectLocked(string fullExePathOfLockingProcess, string sectionName) { }
        }

        private const string Temp = "Temporary Files", Logs = "Log Files", Bin = "Empty Recycle Bin";
        private const string Recent = "Recent Documents", Run = "Run History", Chrome = "Google Chrome Cache";
        private const string Explorer = @"Software\Microsoft\Windows\CurrentVersion\Explorer\";
        /// <summary>
        /// Each variable names _root plus its name in lower case, so SystemRoot names
        /// _root/systemroot.
        /// </summary>
        private static readonly string[] Variables = { "TEMP", "SystemRoot", "LOCALAPPDATA", "APPDATA", "USERPROFILE" };

        private readonly string _root = Path.Combine(Path.GetTempPath(), "so_frc_test");
        private readonly Dictionary<string, string> _savedVariables = new Dictionary<string, string>();
        private readonly Dictionary<ModuleType, Dictionary<string, bool>> _savedOptions = new Dictionary<ModuleType, Dictionary<string, bool>>();
        private readonly List<string> _plantedKeys = new List<string>();

        public FrcTests()
        {
            // A folder left by an earlier run is removed so no old files turn up in a scan.
            if (Directory.Exists(_root)) Directory.Delete(_root, true);
            foreach (string name in Variables)
            {
                _savedVariables[name] = Environment.GetEnvironmentVariable(name);
                // Only this process's variables change, and the scans then find their paths under
                // the test folder.
                Environment.SetEnvironmentVariable(name, Dir(name));
            }
            foreach (ModuleType type in new[] { ModuleType.DiskCleaner, ModuleType.PrivacySweeper })
            {
                ModuleOptionsKeeper keeper = new ModuleOptionsKeeper(type);
                _savedOptions[type] = keeper.LoadOptions();
                // An empty set leaves each section at its Default, as the options test shows.
                keeper.Save(new Dictionary<string, bool>());
            }
        }

        public void Dispose()
        {
            // A variable that was unset was saved as null, and setting null removes it again.
            foreach (KeyValuePair<string, string> v in _savedVariables) Environment.SetEnvironmentVariable(v.Key, v.Value);
            foreach (KeyValuePair<ModuleType, Dictionary<string, bool>> o in _savedOptions)
                new ModuleOptionsKeeper(o.Key).Save(o.Value ?? new Dictionary<string, bool>());
            foreach (string key in _plantedKeys) Registry.CurrentUser.DeleteSubKeyTree(key, false);
            Directory.Delete(_root, true);
        }

        private string Dir(string variable, string sub = "")
        {
            // Path.Combine skips an empty sub, so Dir("TEMP") is _root/temp and Dir("TEMP", "sub")
            // is _root/temp/sub; the folder is created either way.
            string dir = Path.Combine(_root, variable.ToLower(), sub);
            Directory.CreateDirectory(dir);
            return dir;
        }

        private string Plant(string variable, string file, int size = 1)
        {
            // For "sub/c.txt" the folder "sub" is created under the variable's folder; for "a.tmp"
            // the folder part is empty and the file lands in the variable's folder itself.
            string path = Path.Combine(Dir(variable, Path.GetDirectoryName(file)), Path.GetFileName(file));
            // Zero bytes of the given length, so the file's size is exactly size.
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        /// <summary>Creates an HKCU key; the first missing part of its path is removed afterwards.</summary>
        private RegistryKey PlantKey(string path)
        {
            string[] parts = path.Split('\\');
            // Walks the path one part at a time; for Explorer + "RunMRU" where only RunMRU is
            // absent, the RunMRU path is recorded and Dispose deletes that tree. When the whole
            // path exists nothing is recorded.
            for (int i = 1; i <= parts.Length; i++)
            {
                string part = string.Join("\\", parts, 0, i);
                if (Registry.CurrentUser.OpenSubKey(part) == null)
                {
                    _plantedKeys.Add(part);
                    break;
                }
            }
            // Opens the key if it exists, and creates every missing part otherwise.
            return Registry.CurrentUser.CreateSubKey(path);
        }

        private static FileRegistryCleaner Scan(FileRegistryCleaner.Mode mode, Recorder recorder, Dictionary<string, bool> options = null)
        {
            FileRegistryCleaner cleaner = new FileRegistryCleaner(mode);
            if (options != null) cleaner.SetModuleOptions(options);
            cleaner.SetModuleCallback(recorder);
            cleaner.StartAnalyse();
            // StartAnalyse has returned with the finish already reported, so the scan is complete
            // here.
            Assert.Equal(1, recorder.Finished);
            return cleaner;
        }

        /// <summary>The items of one section, as "type name size" with the folders' paths in place of names.</summary>
        private static string[] Items(ModuleInfo2 info, string section)
        {
            // Single throws unless exactly one section has that name; folder items have a null
            // Name, so their path stands in, with '/' separators.
            return info.ListIssues.Single(c => c.Name == section).ListObjectsForDelete
                .Select(o => o.EType + " " + (o.Name ?? o.Path.Replace('\\', '/')) + " " + o.GetSize() + (o.DeleteParentIfEmpty ? " parent" : ""))
                .ToArray();
        }

        [Fact]
        public void DiskCleanerScanReportsMatchedFilesFoldersAndSizes()
        {
            Plant("TEMP", "a.tmp", 10);
            Plant("TEMP", "b.lock");
            File.SetAttributes(Plant("TEMP", "ro.tmp"), FileAttributes.ReadOnly);
            Plant("TEMP", "sub/c.txt", 3);
            Plant("SystemRoot", "setup.log", 5);
            Plant("SystemRoot", "setup.txt");
            Plant("SystemRoot", "Logs/CBS/CBS.log");
            Plant("SystemRoot", "Logs/CBS/CbsPersist.cab", 7);
            Plant("SystemRoot", "Panther/setupact.log", 2);
            Plant("LOCALAPPDATA", "CrashDumps/app.dmp", 4);

            Recorder recorder = new Recorder();
            FileRegistryCleaner cleaner = Scan(FileRegistryCleaner.Mode.eDiskCleaner, recorder,
                new Dictionary<string, bool> { { Temp, true }, { Logs, true } });

            ModuleInfo2 info = cleaner.GetModuleInfo2();
            // Sections come as Temp then Logs, with no Recycle Bin since no shell32.dll is
            // planted; b.lock and the read-only ro.tmp are planted in TEMP yet absent from the
            // Temp list below.
            Assert.Equal(new[] { Temp, Logs }, info.ListIssues.Select(c => c.Name));
            // RECURSE adds each sub-folder before its files, both removed with their parent;
            // REMOVESELF adds the folder itself after its files.
            Assert.Equal(new[] { "otFile a.tmp 10", "otFolder " + Dir("TEMP", "sub") + " 0 parent", "otFile c.txt 3 parent",
                "otFile app.dmp 4 parent", "otFolder " + Dir("LOCALAPPDATA", "CrashDumps") + " 0" }, Items(info, Temp));
            // Of the five files planted under SystemRoot, setup.txt and Logs/CBS/CBS.log are not
            // listed.
            Assert.Equal(new[] { "otFile setup.log 5", "otFile CbsPersist.cab 7", "otFile setupact.log 2" }, Items(info, Logs));
            // Only files raise issues: the folder items of size 0 have no entry, and each file's
            // issue carries its own size.
            Assert.Equal(new[] { "Temporary Files:10", "Temporary Files:3", "Temporary Files:4", "Log Files:5", "Log Files:7", "Log Files:2" }, recorder.Issues);

            // The saved list is read back.
            ModuleInfo2 saved = new ModuleInfo2(ModuleType.DiskCleaner, true);
            // 10 + 3 + 4 + 5 + 7 + 2 = 31, the sizes of all six listed files.
            Assert.Equal(31, saved.GetModuleParamValue(ModuleParam.Size));
            Assert.Equal(Items(info, Temp), Items(saved, Temp));
            Assert.Equal(Items(info, Logs), Items(saved, Logs));
        }

        [Fact]
        public void PrivacySweeperScanReportsFilesKeysAndValues()
        {
            Plant("APPDATA", @"Microsoft/Windows/Recent/report.docx.lnk", 6);
            Plant("APPDATA", @"Microsoft/Windows/Recent/desktop.ini");
            PlantKey(Explorer + @"RecentDocs\.docx").SetValue("0", "report.docx");
            PlantKey(@"Software\Microsoft\Windows\CurrentVersion\Applets\Regedit").SetValue("LastKey", "Computer\\HKEY_CURRENT_USER");
            PlantKey(Explorer + "RunMRU").SetValue("a", "notepad\\1");
            PlantKey(Explorer + @"UserAssist\Settings").SetValue("NoLog", 1);
            PlantKey(Explorer + @"UserAssist\{CEBFF5CD}\Count");

            Recorder recorder = new Recorder();
            ModuleInfo2 info = Scan(FileRegistryCleaner.Mode.ePrivacySweeper, recorder).GetModuleInfo2();

            // The browser section is off by default and its browser is not here.
            Assert.Equal(new[] { Recent, Run }, info.ListIssues.Select(c => c.Name).OrderBy(n => n));
            string[] recent = Items(info, Recent);
            Assert.Equal("otFile report.docx.lnk 6", recent[0]);
            // The key named by the rule has no parent flag while its sub-key .docx has one; case
            // is ignored in these checks.
            Assert.Contains("otRegistryKey RecentDocs 0", recent, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("otRegistryKey .docx 0 parent", recent, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("otRegistryValue LastKey 0", recent, StringComparer.OrdinalIgnoreCase);
            string[] run = Items(info, Run);
            Assert.Contains("otRegistryKey RunMRU 0", run, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("otRegistryKey UserAssist 0", run, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("otRegistryKey {CEBFF5CD} 0 parent", run, StringComparer.OrdinalIgnoreCase);
            Assert.Contains("otRegistryKey Count 0 parent", run, StringComparer.OrdinalIgnoreCase);
            // The excluded key and its sub-keys are passed over (Mono's registry gives lower-case names).
            Assert.DoesNotContain("otRegistryKey Settings 0 parent", run, StringComparer.OrdinalIgnoreCase);
            // Every listed item here, keys and values of size 0 included, raised one issue.
            Assert.Equal(recent.Length + run.Length, recorder.Issues.Count);

            ModuleInfo2 saved = new ModuleInfo2(ModuleType.PrivacySweeper, true);
            Assert.Equal(recent, Items(saved, Recent));
            Assert.Equal(run, Items(saved, Run));
        }

        [Fact]
        public void OptionsOfferDetectedSectionsWithDefaultsThenSavedChoices()
        {
            FileRegistryCleaner dc = new FileRegistryCleaner(FileRegistryCleaner.Mode.eDiskCleaner);
            // With no shell32.dll planted, the disk cleaner offers only Temp, on by default, and
            // Logs, off by default.
            Assert.Equal(new Dictionary<string, bool> { { Temp, true }, { Logs, false } }, dc.GetModuleOptions());

            // Detected by a file of the shell, the Recycle Bin is offered only where that file is.
            Plant("SystemRoot", "System32/shell32.dll");
            // A fresh instance, with System32/shell32.dll now under SystemRoot, offers Recycle Bin
            // switched on.
            Assert.True(new FileRegistryCleaner(FileRegistryCleaner.Mode.eDiskCleaner).GetModuleOptions()[Bin]);

            // Detect (a registry key) or DetectFile (a file) finds the browser.
            Assert.False(new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper).GetModuleOptions().ContainsKey(Chrome));
            PlantKey(@"Software\Google\Chrome");
            // Offered once its key exists, yet off by default; the key is then removed so the next
            // check rests on the file alone.
            Assert.False(new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper).GetModuleOptions()[Chrome]);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Google\Chrome");
            Plant("LOCALAPPDATA", "Google/Chrome/User Data/Local State");
            Assert.False(new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper).GetModuleOptions()[Chrome]);

            // A saved choice wins over the Default; a section switched off finds nothing.
            Plant("TEMP", "a.tmp");
            Plant("SystemRoot", "setup.log");
            // Options set on dc are saved: the new instance Scan creates below is given no options
            // and still uses them.
            Assert.True(dc.SetModuleOptions(new Dictionary<string, bool> { { Temp, false }, { Logs, true }, { Bin, false } }));
            Assert.Equal(new Dictionary<string, bool> { { Temp, false }, { Logs, true }, { Bin, false } }, dc.GetModuleOptions());
            Recorder recorder = new Recorder();
            Scan(FileRegistryCleaner.Mode.eDiskCleaner, recorder);
            // Only setup.log of 1 byte is found; a.tmp is left since Temp is now off.
            Assert.Equal(new[] { "Log Files:1" }, recorder.Issues);
        }

        [Fact]
        public void MasksAndExclusionsChooseTheFiles()
        {
            Plant("TEMP", "keep.LOCK");
            Plant("TEMP", "a.tmp");
            Plant("TEMP", "locked.tmp");
            Plant("TEMP", "xlock");
            Plant("TEMP", "deep/x.lock");
            Plant("LOCALAPPDATA", "Google/Chrome/User Data/Default/Cache/index");
            Plant("LOCALAPPDATA", "Google/Chrome/User Data/Default/Cache/data_1", 2);
            Plant("LOCALAPPDATA", "Google/Chrome/User Data/Profile 1/Cache/f_01", 3);
            Plant("LOCALAPPDATA", "Google/Chrome/User Data/Profile 1/Cache/index", 4);

            Recorder recorder = new Recorder();
            FileRegistryCleaner cleaner = Scan(FileRegistryCleaner.Mode.eDiskCleaner, recorder,
                new Dictionary<string, bool> { { Temp, true } });
            // "*.lock" takes any case and only a real dot, and covers the sub-folders of the excluded path.
            Assert.Equal(new[] { "otFile a.tmp 1", "otFile locked.tmp 1", "otFile xlock 1", "otFolder " + Dir("TEMP", "deep") + " 0 parent" },
                Items(cleaner.GetModuleInfo2(), Temp).OrderBy(s => s));

            // A '*' in the folder walks every profile; the excluded file is one profile's only.
            cleaner = Scan(FileRegistryCleaner.Mode.ePrivacySweeper, new Recorder(), new Dictionary<string, bool> { { Chrome, true } });
            // Of the four cache files, the 1-byte index in Default is excluded while the 4-byte
            // index in Profile 1 is kept.
            Assert.Equal(new[] { "otFile data_1 2", "otFile f_01 3", "otFile index 4" },
                Items(cleaner.GetModuleInfo2(), Chrome).OrderBy(s => s));

            // A FILE exclusion names one file; a PATH exclusion's masks are split on ';' and take '?'.
            Property file = new Property(), path = new Property();
            // Built by hand: the prefix is the exclusion kind, the middle the folder, the postfix
            // the file name or the masks.
            file.AddPrefixValue("FILE"); file.SetMiddlePart(Dir("TEMP")); file.AddPostfixValue("a.tmp");
            path.AddPrefixValue("PATH"); path.SetMiddlePart(Dir("TEMP")); path.AddPostfixValue("*.zip;lock?d.*");
            CategoryListIssues found = new CategoryListIssues("x", new List<ObjectForDelete>());
            cleaner.SetModuleCallback(new Recorder());
            // Both .tmp files are excluded: a.tmp by the FILE rule, and locked.tmp by "lock?d.*"
            // with '?' taking the 'e'.
            foreach (string f in Directory.GetFiles(Dir("TEMP"), "*.tmp"))
                cleaner.ProcessFile(f, new List<Property> { file, path }, "x", found, false);
            Assert.Empty(found.ListObjectsForDelete);
        }

        [Fact]
        public void SectionTakesRegKeysFromOneWalksFoldersOnceAndSkipsAnUnknownHive()
        {
            Plant("TEMP", "a.tmp");
            Plant("TEMP", "sub/b.log");
            PlantKey(@"Software\SOFrcTest");
            // One section S: a FileKey over TEMP with masks *.tmp and *.log and RECURSE, one HKCU
            // key, and a key and a value under the unknown hive HKXX.
            string rules = "[S]\nFileKey1=PATH|" + Dir("TEMP") + "|*.tmp|*.log|RECURSE\nRegKey1=HKCU\\Software\\SOFrcTest\n"
                + "RegKey2=HKXX\\Software\\SOFrcTest\nRegKey3=HKXX\\Software\\SOFrcTest|Value\n";
            // Both standard sections are off, so the scan itself finds nothing here.
            FileRegistryCleaner cleaner = Scan(FileRegistryCleaner.Mode.eDiskCleaner, new Recorder(), new Dictionary<string, bool> { { Temp, false }, { Logs, false } });
            cleaner.ProcessSection(new BaseParser().ParseNewFile(new StringReader(rules), null, rules.Length).GetSectionEntrySet("S"), "S", true, 100);

            // The sub-folder and b.log appear once each, and the two HKXX entries add nothing.
            Assert.Equal(new[] { "otFile a.tmp 1", "otFolder " + Dir("TEMP", "sub") + " 0 parent", "otFile b.log 1 parent", "otRegistryKey SOFrcTest 0" },
                Items(cleaner.GetModuleInfo2(), "S"), StringComparer.OrdinalIgnoreCase);
        }
    }
}
