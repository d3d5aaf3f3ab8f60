/*
 * Backs up registry keys and values named by module issue lists into an XML file, then restores it
 * and checks names, data and value kinds. The constructor points the product's InstallFolder at a
 * fresh temporary folder, so each test's backups land there and GetFilesList sees only them;
 * Dispose puts the value back and removes what the tests created. The nested Module hands
 * ExpImpRegistry one category of chosen objects, each checked or not.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using intfs;
using Microsoft.Win32;
using SystemOptimizer.Logic.Cleaner.ExpImpRegistry;
using Xunit;

namespace SystemOptimizer.Tests
{
    /// <summary>
    /// Points the product's InstallFolder at a temporary folder, so backups land in its
    /// RegistryBackup folder, and plants the keys and values to back up under HKCU.
    /// </summary>
    public class ExpImpRegistryTests : IDisposable
    {
        private const string Product = @"SOFTWARE\DORVETEC\System Optimizer";
        private const string Test = @"Software\SystemOptimizerTestsXml";
        private const string Hkcu = @"HKEY_CURRENT_USER\" + Test;
        /// <summary>
        /// A new Guid for each test instance gives each test its own empty folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "so-xml-" + Guid.NewGuid().ToString("N"));
        private readonly object _oldInstallFolder;
        /// <summary>
        /// A field initializer runs before the constructor creates the product key, so this records
        /// whether the key existed before the test.
        /// </summary>
        private readonly bool _productExisted = Registry.CurrentUser.OpenSubKey(Product) != null;
        private readonly ExpImpRegistry _exp = new ExpImpRegistry();

        private class Module : BaseModule
        {
            public Module(ModuleType type, params ObjectForDelete[] objects)
            {
                // Set before StartAnalyse and before the list is filled, so ModuleType returns the
                // chosen type from the start.
                _type = type;
                StartAnalyse();
                // All given objects go into one category named "test" in the module's issue list.
                GetModuleInfo2().AddCategoryListIssues(new CategoryListIssues("test", objects.ToList()));
            }
            private readonly ModuleType _type;
            public override ModuleType ModuleType { get { return _type; } }
            public override Dictionary<string, bool> GetModuleOptions() { return null; }
        }

        public ExpImpRegistryTests()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Product))
            {
                // The old value, or null when there was none, is kept for Dispose.
                _oldInstallFolder = rk.GetValue("InstallFolder");
                rk.SetValue("InstallFolder", _folder);
            }
        }

        public void Dispose()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Product))
            {
                // A null old value means InstallFolder did not exist, so it is deleted rather than
                // set.
                if (_oldInstallFolder == null) rk.DeleteValue("InstallFolder", false);
                else rk.SetValue("InstallFolder", _oldInstallFolder);
            }
            // The product key is removed only when this test created it; the test key tree and the
            // backup folder are always removed.
            if (!_productExisted) Registry.CurrentUser.DeleteSubKeyTree(Product, false);
            Registry.CurrentUser.DeleteSubKeyTree(Test, false);
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        private static ObjectForDelete Obj(EObjectType type, string name, string path, bool check)
        {
            return new ObjectForDelete(type, name, path, 0, check);
        }

        private string BackupOnly(params IModule[] modules)
        {
            Assert.True(_exp.BackupRegistryKeys(modules));
            // Assert.Single fails unless exactly one backup file exists, which holds because each
            // test's folder starts empty.
            return Assert.Single(_exp.GetFilesList());
        }

        [Fact]
        public void BacksUpCheckedKeysAndValuesAndRestoresThemWithTheirKinds()
        {
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Test + @"\checked"))
            {
                // Leading and trailing spaces and a line break show that string data passes
                // through the XML unchanged.
                rk.SetValue("s", " two\r\nlines ");
                rk.SetValue("e", "%TEMP%\\x", RegistryValueKind.ExpandString);
                rk.SetValue("d", -5, RegistryValueKind.DWord);
                // 1L << 40 is 1099511627776, beyond the range of a DWord.
                rk.SetValue("q", 1L << 40, RegistryValueKind.QWord);
                rk.SetValue("m", new[] { "a", "b" }, RegistryValueKind.MultiString);
                rk.SetValue("b", new byte[] { 0, 1, 255 }, RegistryValueKind.Binary);
                // A sub-key of the checked key, to show a key is backed up with its whole tree.
                rk.CreateSubKey("Sub").SetValue("", "deep");
            }
            using (RegistryKey rk = Registry.CurrentUser.CreateSubKey(Test))
            {
                rk.SetValue("", "default");
                rk.SetValue("v", 7, RegistryValueKind.DWord);
                // Skip and the unchecked key stay unchecked in the lists, so they are not there
                // after the restore.
                rk.SetValue("Skip", "unchecked");
                rk.CreateSubKey("unchecked");
            }
            // Keys stand as their parent path and name, as the scanners list them.
            string file = BackupOnly(
                new Module(ModuleType.RegistryFixer, Obj(EObjectType.otRegistryKey, "checked", Hkcu, true),
                    Obj(EObjectType.otRegistryKey, "unchecked", Hkcu, false), Obj(EObjectType.otFile, "f", _folder, true)),
                new Module(ModuleType.PrivacySweeper, Obj(EObjectType.otRegistryValue, "", Hkcu, true),
                    Obj(EObjectType.otRegistryValue, "v", Hkcu, true), Obj(EObjectType.otRegistryValue, "Skip", Hkcu, false)));
            // The whole tree is removed, so everything found afterwards came from the backup.
            Registry.CurrentUser.DeleteSubKeyTree(Test);

            _exp.RestoreBackup(file);

            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(Test))
            {
                // Only the checked sub-key comes back.
                Assert.Equal(new[] { "checked" }, rk.GetSubKeyNames());
                // The default value sorts first, as the empty name before "v".
                Assert.Equal(new[] { "", "v" }, rk.GetValueNames().OrderBy(x => x));
                Assert.Equal("default", rk.GetValue(""));
                Assert.Equal(7, rk.GetValue("v"));
                Assert.Equal(RegistryValueKind.DWord, rk.GetValueKind("v"));
            }
            using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(Test + @"\checked"))
            {
                Assert.Equal(" two\r\nlines ", rk.GetValue("s"));
                Assert.Equal(RegistryValueKind.String, rk.GetValueKind("s"));
                // Read without expansion, so the stored text must still hold %TEMP% as written.
                Assert.Equal("%TEMP%\\x", rk.GetValue("e", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                Assert.Equal(RegistryValueKind.ExpandString, rk.GetValueKind("e"));
                Assert.Equal(-5, rk.GetValue("d"));
                Assert.Equal(RegistryValueKind.DWord, rk.GetValueKind("d"));
                Assert.Equal(1L << 40, rk.GetValue("q"));
                Assert.Equal(RegistryValueKind.QWord, rk.GetValueKind("q"));
                Assert.Equal(new[] { "a", "b" }, rk.GetValue("m"));
                Assert.Equal(RegistryValueKind.MultiString, rk.GetValueKind("m"));
                Assert.Equal(new byte[] { 0, 1, 255 }, rk.GetValue("b"));
                Assert.Equal(RegistryValueKind.Binary, rk.GetValueKind("b"));
                Assert.Equal("deep", rk.OpenSubKey("Sub").GetValue(""));
            }

            // Returns true once the named file is removed, after which no backups are listed.
            Assert.True(_exp.DeleteBackupFiles(new List<string> { file }));
            Assert.Empty(_exp.GetFilesList());
        }

        [Fact]
        public void BackupWithNothingCheckedIsAnEmptyRegistryElement()
        {
            Registry.CurrentUser.CreateSubKey(Test).SetValue("v", 1);
            string file = BackupOnly(new Module(ModuleType.RegistryFixer, Obj(EObjectType.otRegistryValue, "v", Hkcu, false)));

            XElement root = XDocument.Load(file).Root;
            Assert.Equal("registry", root.Name.LocalName);
            // The backup still has a registry root element, only with no children.
            Assert.Empty(root.Elements());
        }
    }
}
