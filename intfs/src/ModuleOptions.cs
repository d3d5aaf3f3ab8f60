/*
 * Defines the data kept between scans. ObjectForDelete describes one file, registry or other item
 * with its byte size, and CategoryListIssues groups such items under a name and totals them.
 * ModuleInfo2 holds a module's categories, binary-serializes them to a per-module file beside the
 * entry assembly and reads them back through a binder that limits the allowed types. ModuleInfo
 * keeps a separate record of issue count and last scan time in the current user's registry.
 */
using System;

namespace intfs
{
    public class ModuleOption
    {
        /// <summary>
        /// Имя секции
        /// </summary>
        public string SectionName { get; set; }
        /// <summary>
        /// Проверяемый раздел
        /// </summary>
        public bool ForAnalysing { get; set; }        
    }

    /// <summary>
    /// Serializable so ModuleInfo2 can write it with BinaryFormatter; the parameterless constructor
    /// leaves every field at its default, including a size of 0.
    /// </summary>
    [Serializable]
    public class ObjectForDelete
    {   
        public EObjectType EType;

        /// <summary>
        /// Raw size in bytes; FormatSize renders it and GetSize returns it unchanged for totals.
        /// </summary>
        protected int _mSize;
        /// <summary>
        /// Конструктор без параметров для десериализации
        /// </summary>
        public ObjectForDelete(){}
        
        public ObjectForDelete(EObjectType type, string name, string path , int size, bool checkForDefaultForDelete, bool deleteParentIfEmpty = false, object registryValue = null, Microsoft.Win32.RegistryValueKind rvk = Microsoft.Win32.RegistryValueKind.Unknown )
        {
            EType = type;
            Name = name;            
            Path = path;                        
            CheckForDelete = checkForDefaultForDelete;
            DeleteParentIfEmpty = deleteParentIfEmpty;
            RegistryValue = registryValue;
            RegistryValueType = rvk;

            _mSize = size;
        }

        public string Path { get; set; }
        public string Name { get; set; }
        public object RegistryValue { get; set; }
        public Microsoft.Win32.RegistryValueKind RegistryValueType { get; set; }
        public bool DeleteParentIfEmpty { get; set; }
        
        public string Size { get { return FormatSize(); } }
        
        /// <summary>
        /// Any type not listed, such as otFolder, falls back to the file label.
        /// </summary>
        public string Type
        {
            get 
            {
                string result = Strings.OBJECT_TYPE_FILE;
                if (EType == EObjectType.otFile)
                {
                    result = Strings.OBJECT_TYPE_FILE;
                }
                else if (EType == EObjectType.otRegistryKey)
                {
                    result = Strings.OBJECT_TYPE_REGISTRY_KEY;
                }
                else if (EType == EObjectType.otRegistryValue)
                {
                    result = Strings.OBJECT_TYPE_REGISTRY_VALUE;
                }
                else if (EType == EObjectType.Clipboard)
                {
                    result = Strings.OBJECT_TYPE_CLIPBOARD;
                }
                else if (EType == EObjectType.RecycleBin)
                {
                    result = Strings.OBJECT_TYPE_RECYCLE_BIN;
                }
                
                return result;
            }                       
        }

        /// <summary>
        /// Sizes under 10 KiB use the bytes format and sizes under 10 MiB the kilobytes format,
        /// both with integer division. For example, 20000 gives 20000 / 1024 = 19 in the kilobytes
        /// format, and 15000000 gives 15000000 / 1024 / 1024 = 14 in the megabytes format.
        /// </summary>
        protected string FormatSize()
        {
            string result;
            if (_mSize < 10 * 1024)
            {
                result = string.Format(Strings.WORD_BYTES, _mSize);
            }
            else if (_mSize < 10 * 1024 * 1024)
            {
                long iKBytes = _mSize / 1024;
                result = string.Format(Strings.WORD_KILOBYTES, iKBytes);
            }
            else
            {
                long iMBytes = _mSize / 1024 / 1024;
                result = string.Format(Strings.WORD_MEGABYTES, iMBytes);
            }

            return result;
        }

        public bool CheckForDelete { get; set; }

        public int GetSize()
        {
            return _mSize;
        }
    }
    
    
    /// <summary>
    /// Named group of items; the constructor keeps the list it is given, so later changes by the
    /// caller show up here.
    /// </summary>
    [Serializable]
    public class CategoryListIssues
    {
        public System.Collections.Generic.List<ObjectForDelete> ListObjectsForDelete;

        public CategoryListIssues(string name, System.Collections.Generic.List<ObjectForDelete> list)
        {
            Name = name;
            ListObjectsForDelete = list;
        }

        /// <summary>
        /// Skips folders; IssuesCount counts the remaining items and Size adds their byte sizes
        /// whether or not CheckForDelete is set, and any other param leaves 0. Example: a file of
        /// 100 bytes and a registry value of 0 bytes give a count of 2 and a size of 100.
        /// </summary>
        public long GetCategoryParamValue(ModuleParam param)
        {
            long paramValue = 0;
            foreach (ObjectForDelete ofd in ListObjectsForDelete)
            {
                if (ofd.EType != EObjectType.otFolder)
                {
                    if (param == ModuleParam.IssuesCount)
                    {
                        paramValue++;
                    }
                    else if (param == ModuleParam.Size)
                    {
                        paramValue += ofd.GetSize();
                    }
                }
            }
            return paramValue;
        }

        /// <summary>
        /// Unlike GetCategoryParamValue, this counts only items marked CheckForDelete, again
        /// without folders, and returns their total size through the out parameter.
        /// </summary>
        public int GetIssuesAndSize(out long size)
        {
            int issues = 0;
            size = 0;
            foreach (ObjectForDelete ofd in ListObjectsForDelete)
            {
                if (ofd.CheckForDelete && ofd.EType != EObjectType.otFolder)
                {
                    issues++;
                    size += ofd.GetSize();
                }
            }
            return issues;
        }

        /// <summary>
        /// Locks on the list itself so concurrent Add calls don't interleave.
        /// </summary>
        public void Add(ObjectForDelete ofd)
        {
            lock (ListObjectsForDelete)
            {
                ListObjectsForDelete.Add(ofd); 
            }
        }

        public string Name { get; set; }
    }

    /// <summary>
    /// Keeps the issue count and last scan time under HKEY_CURRENT_USER at the module-info key path
    /// plus the module type name; the constructor resets both values and then loads whatever is
    /// stored.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(ModuleType moduleType)
        {
            ModuleType = moduleType;
            ModuleVersion = GetModuleVersion();
            
            LastScan = null;
            IssuesFound = 0;
            Load();
        }

        public bool Save()
        {
            bool result = false;

            string moduleInfoPath = Options.GetModuleInfoKeyPath() + @"\" + ModuleType;

            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(moduleInfoPath);
            if (rk != null)
            {
                rk.SetValue(Options.MODULE_INFO_ISSUESFOUND, IssuesFound, Microsoft.Win32.RegistryValueKind.DWord);
                // A null LastScan is written as an empty string, which Load's TryParse rejects, so
                // LastScan stays null.
                rk.SetValue(Options.MODULE_INFO_LAST_SCAN, LastScan.ToString(), Microsoft.Win32.RegistryValueKind.String);

                result = true;
                rk.Close();
            }

            return result;
        }

        public bool Load()
        {
            bool result = false;

            string moduleInfoPath = Options.GetModuleInfoKeyPath() + @"\" + ModuleType;

            // CreateSubKey also creates a missing key, so a first Load leaves an empty key and the
            // defaults: 0 issues and a null LastScan.
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(moduleInfoPath);
            if (rk != null)
            {
                IssuesFound = (int)rk.GetValue(Options.MODULE_INFO_ISSUESFOUND, 0);
                string sLastScan = GetStringRegValue(rk, Options.MODULE_INFO_LAST_SCAN);
                DateTime dtLastScan;
                if (DateTime.TryParse(sLastScan, out dtLastScan))
                {
                    LastScan = dtLastScan;
                }
                result = true;
                rk.Close();
            }

            return result;
        }

        /// <summary>
        /// Returns null when the value is missing, because GetValueKind then throws and the catch
        /// applies, or when it is not a String or ExpandString value.
        /// </summary>
        protected static string GetStringRegValue(Microsoft.Win32.RegistryKey rk, string value)
        {
            string result = null;

            try
            {
                Microsoft.Win32.RegistryValueKind kind = rk.GetValueKind(value);
                if (kind == Microsoft.Win32.RegistryValueKind.String || kind == Microsoft.Win32.RegistryValueKind.ExpandString)
                {
                    result = (string)rk.GetValue(value);
                }
            }
            catch (Exception)
            {
                result = null;
            }

            return result;
        }

        public ModuleType ModuleType { get; set; }

        public string ModuleVersion { get; set; }

        public DateTime? LastScan { get; set; }

        public int IssuesFound { get; set; }

        /// <summary>
        /// Gives Major.Minor only, dropping build and revision.
        /// </summary>
        private static string GetModuleVersion()
        {
            System.Reflection.Assembly curr = System.Reflection.Assembly.GetExecutingAssembly();
            System.Version v1 = curr.GetName().Version;

            string moduleVersion = string.Format("{0}.{1}", v1.Major, v1.Minor);

            return moduleVersion;
        }
    }

    [Serializable]
    public class ModuleInfo2
    {
        /// <summary>
        /// Each file name belongs to one module type; GetListIssuesFileName falls back to abc.lst
        /// for any other type.
        /// </summary>
        private static readonly string REGISTRYFIXER_ISSUES_FILE_NAME = "rfi.lst";
        private static readonly string DISKCLEANER_ISSUES_FILE_NAME = "dci.lst";
        private static readonly string PRIVACYSWEEPER_ISSUES_FILE_NAME = "ps.lst";

        /// <summary>
        /// ModuleType is not serialized, so a deserialized copy has the default type; Load
        /// therefore copies only the issue list and LastScan into this instance and keeps its own
        /// type.
        /// </summary>
        [NonSerialized]
        private ModuleType _moduleType;
        /// <summary>
        /// True when the last Load found no saved file, or when Load was never run, as with
        /// needLoad false.
        /// </summary>
        private bool _noOneScanning = true;
        private System.Collections.Generic.List<CategoryListIssues> _listIssues = new System.Collections.Generic.List<CategoryListIssues>();

        /// <summary>
        /// LastScan starts at the current time and is overwritten only when a saved list loads.
        /// </summary>
        public ModuleInfo2(ModuleType moduleType, bool needLoad = true)
        {
            ModuleType = moduleType;            
            LastScan = DateTime.Now;
            if (needLoad) Load();
        }

        private ModuleInfo2()
        {
        }

        /// <summary>
        /// Версия модуля
        /// </summary>
        public string ModuleVersion
        {
            get 
            {
                System.Reflection.Assembly curr = System.Reflection.Assembly.GetExecutingAssembly();
                System.Version v1 = curr.GetName().Version;

                string moduleVersion = string.Format("{0}.{1}", v1.Major, v1.Minor);

                return moduleVersion; 
            }
        }

        public DateTime LastScan { get; set; }

        /// <summary>
        /// Example: two categories with 3 and 2 non-folder items give 5 for IssuesCount.
        /// </summary>
        public long GetModuleParamValue(ModuleParam param)
        {
            // если модуль ни разу не сканировался, то _listIssues == 0 
            // и возвращается сумма = 0, а это неверно.
            // метод должен вернуть признак того, что сканирование не проводилось
            if (_noOneScanning) return -1;
            long result = 0;
            foreach (CategoryListIssues cli in _listIssues)
            {
                result += cli.GetCategoryParamValue(param);
            }

            return result;
        }

        public ModuleType ModuleType 
        {
            get { return _moduleType; }
            set { _moduleType = value; }
        }

        public System.Collections.Generic.List<CategoryListIssues> ListIssues
        {            
            get { return _listIssues; }
        }

        public void AddCategoryListIssues(CategoryListIssues categoryListIssues)
        {
            lock (_listIssues)
            {
                _listIssues.Add(categoryListIssues);
            }
        }

        /// <summary>
        /// FileMode.Create replaces an existing file. The whole object, including _noOneScanning,
        /// goes into the stream, and any error is printed to the console and reported as false.
        /// </summary>
        public bool Save()
        {
            bool bFlag = false;
            try
            {
                string sFullPath = GetListIssuesFileName();
                if (sFullPath != null)
                {
                    System.IO.FileStream fw = new System.IO.FileStream(sFullPath, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();                                
                    bf.Serialize(fw, this);
                    fw.Close();
                    bFlag = true;
                }
            }
            catch (Exception ex)
            {
                bFlag = false;
                System.Console.WriteLine(ex.Message);
            }

            return bFlag;
        }

        public bool Load()
        {
            bool bFlag = false;
            string sFullPath = GetListIssuesFileName();
            // The flag is cleared as soon as the file exists, so a file that then fails to
            // deserialize still counts as scanned, and sums run over the unchanged current list.
            if (sFullPath != null && System.IO.File.Exists(sFullPath))
            {
                _noOneScanning = false;
                System.IO.FileStream fr = null;
                try
                {
                    fr = new System.IO.FileStream(sFullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    // The binder is set before Deserialize, so every type named in the stream
                    // passes through IssuesBinder.
                    bf.Binder = new IssuesBinder();
                    ModuleInfo2 mi2 = (ModuleInfo2)(bf.Deserialize(fr));
                    _listIssues = mi2._listIssues;
                    LastScan = mi2.LastScan;
                    fr.Close();
                    bFlag = true;
                }
                catch (Exception ex)
                {
                    if (fr != null)
                        fr.Close();
                    bFlag = false;
                    System.Console.WriteLine(ex.Message);
                }
            }
            else
            {
                // файл списка неисправностей для данного модуля не существует
                _noOneScanning = true;
            }
            
            return bFlag;
        }

        private string GetListIssuesFileName()
        {
            string sFileName = "abc.lst";
            if (ModuleType == ModuleType.RegistryFixer)
            {
                sFileName = REGISTRYFIXER_ISSUES_FILE_NAME;
            }
            else if (ModuleType == ModuleType.DiskCleaner)
            {
                sFileName = DISKCLEANER_ISSUES_FILE_NAME;
            }
            else if (ModuleType == ModuleType.PrivacySweeper)
            {
                sFileName = PRIVACYSWEEPER_ISSUES_FILE_NAME;
            }

            
            // The file sits in the entry assembly's directory, e.g. rfi.lst beside the executable
            // for RegistryFixer.
            System.IO.FileInfo fiExe = new System.IO.FileInfo(System.Reflection.Assembly.GetEntryAssembly().Location);
            string sFullPath = fiExe.Directory.FullName + @"\" + sFileName;

            return sFullPath;
        }

        /// <summary>
        /// Ограничивает десериализацию типами списка неисправностей
        /// </summary>
        private sealed class IssuesBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Resolves the name without throwing, then rejects unknown or disallowed types with a
            /// SerializationException, which Load catches and reports as false.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new System.Runtime.Serialization.SerializationException("Type is not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Arrays are checked by element type, and generics pass only as List&lt;T&gt; with an
            /// allowed T. Everything else must come from this assembly or be a primitive, enum,
            /// string, DateTime or decimal. Example: List&lt;ObjectForDelete&gt; passes,
            /// Dictionary&lt;string,bool&gt; does not.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                if (type.IsArray) return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    if (type.GetGenericTypeDefinition() != typeof(System.Collections.Generic.List<>)) return false;
                    foreach (Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg)) return false;
                    }
                    return true;
                }
                return type.Assembly == typeof(ModuleInfo2).Assembly || type.IsPrimitive || type.IsEnum
                    || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
            }
        }
    }
}
