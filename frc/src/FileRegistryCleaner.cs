/*
 * Scans for files, folders, registry keys and values, and recycle bin items to remove, driven by
 * an encoded INI text built into the program. The mode picks which text is used. It is decoded and
 * parsed once, then kept. GetModuleOptions turns the parsed sections into on/off options and
 * merges them with saved settings. StartAnalyse then runs ProcessSection for each enabled section.
 * That method fills a CategoryListIssues with ObjectForDelete items by expanding file paths and
 * masks and by walking registry keys. Each item and each progress change is reported through
 * _mCallback, and the collected categories are saved through _moduleInfo2 at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Security.Permissions;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using NLog;
using Microsoft.Win32;
using Parser;
using intfs;

using Shell32;
using System.Windows;
using System.Windows.Threading;
using System.Runtime.InteropServices;

namespace frc
{
    public class FileRegistryCleaner : BaseModule
    {
        /* Mode of work: disk cleaner or privacy sweeper */
        public enum Mode { eDiskCleaner, ePrivacySweeper };
        /// <summary>
        /// Shell namespace number passed to Shell.Application.NameSpace to reach the recycle bin.
        /// </summary>
        const int CSIDL_BITBUCKET = 10;
        const int SHGFP_TYPE_CURRENT = 0; // Current value
        const int SHGFP_TYPE_DEFAULT = 1; // Default value
        /// <summary>
        /// Postfix tokens that ProcessFileProperty treats as flags rather than file masks: descend
        /// into subfolders, and add the starting folder itself.
        /// </summary>
        private const string Recurse_String_Def = "RECURSE";
        private const string Remove_Self_Def = "REMOVESELF";

        private static Logger _sLogger = LogManager.GetLogger("FileRegistryCleanerLogger");
        /// <summary>
        /// Last percentage passed to SetProgress; ProcessSection reads it as the base for the
        /// progress within its section.
        /// </summary>
        private int Progress;
        /// <summary>
        /// Null until ParseIniFileIfNeeded runs; after that the same parsed file is reused for
        /// every call.
        /// </summary>
        private FileData           ParsedFile;
        private Parser.BaseParser Parser = new BaseParser();
        private Mode WorkMode;


        /// <summary>
        /// Stores the value before forwarding it, so later code can read the current percentage;
        /// _mCallback must already be set.
        /// </summary>
        private void SetProgress(int progress)
        {
            Progress = progress;
            _mCallback.SetProgress(progress);
        }

        public FileRegistryCleaner (Mode m)
        {
            WorkMode = m;
        }

        /// <summary>
        /// Only sections whose detection succeeds become options, each valued by its Default flag.
        /// Saved values then take priority. Example: parsed {A: true, B: false} with saved {B:
        /// true} returns {B: true, A: true}. Every saved entry is kept, even one whose section was
        /// not detected this time.
        /// </summary>
        public override Dictionary<string, bool> GetModuleOptions()
        {
            ParseIniFileIfNeeded();

            string[] sections = ParsedFile.GetSections();
            Dictionary<string, bool> options = new Dictionary<string, bool>();
            for (int i = 0; i < sections.Length; ++i)
            {
                // fill in semi-free free flags
                EntrySet entryset = ParsedFile.GetSectionEntrySet(sections[i]);
                if (IsAppReallyExists(entryset))
                {
                    options.Add(sections[i], IsCheckDefault(entryset));
                }
            }

            // merge it with previous settings
            ModuleOptionsKeeper mok = new ModuleOptionsKeeper(ModuleType);
            // A null result means no saved settings, so an empty dictionary is used and every
            // detected section keeps its default.
            Dictionary<string, bool> prevOptions = mok.LoadOptions(false);
            if (prevOptions == null)
                prevOptions = new Dictionary<string, bool>();

            foreach (string key in options.Keys)
            {
                if (!prevOptions.ContainsKey(key))
                {
                    prevOptions[key] = options[key];
                }
            }

            return prevOptions;
        }

        public override void StartAnalyse()
        {
            base.StartAnalyse();
            // Progress and issues are reported through the callback, so analysis cannot run
            // without one.
            if (_mCallback == null)
            {
                _sLogger.Error("DiskCleaner.StartAnalyze: callback was not set");
                return;
            }     


            Dictionary<string, bool> options = GetModuleOptions();
            Dictionary<string, bool>.KeyCollection sections = options.Keys;
            int index = 0;
            // Share of the 100 percent per section; for 4 sections each gets 25. With no sections
            // the loop below does not run.
            float percentPriSection = 100.0f / options.Count;
            foreach (string sectionName in sections)
            {
                // Disabled sections still advance index, so the bar reaches the start of the next
                // section even when one is skipped.
                SetProgress((int)(index * percentPriSection));

                if (options[sectionName])
                {
                    _mCallback.SetCurrentOperation(sectionName);

                    // Checked only for enabled sections; a stop still ends with
                    // ModuleAnalyzingStopped.
                    if (IsStopped())
                        break;
                    ProcessSection(ParsedFile.GetSectionEntrySet(sectionName), sectionName, options[sectionName], percentPriSection);
                }
                index++;
            }

            // Progress is forced to 100 and the results are saved before the callback is told
            // whether the run stopped or finished.
            SetProgress(100);
            _moduleInfo2.Save();
            if (IsStopped())
                _mCallback.ModuleAnalyzingStopped();
            else
                _mCallback.ModuleAnalyzingFinished();

            SetStarted(false);
        }


        /* Private parts of the class below */

        private void ParseIniFileIfNeeded()
        {
            // Parsing happens once per instance; repeat calls reuse the result.
            if (ParsedFile != null)
                return;

            // The encoded INI bytes are chosen by mode, decoded, read as ASCII text and handed to
            // the parser through a StringReader.
            byte[] arr = WorkMode == Mode.eDiskCleaner ? files.DC : files.Privacy;

            byte[] decoded = CodecFunctions.Codec.Decode(arr);
            string asStr = System.Text.Encoding.ASCII.GetString(decoded);
            StringReader reader = new StringReader(asStr);

            if (_mCallback != null)
                _mCallback.SetCurrentOperation(strings.PARSING_FILE);
            ParsedFile = Parser.ParseNewFile(reader, _mCallback, asStr.Length);
        }

        /// <summary>
        /// Checks which hive the path starts with, either abbreviated or in full. It rewrites an
        /// abbreviation to the full hive name in regKey and returns the matching root key. Example:
        /// "HKCU\Software\X" becomes "HKEY_CURRENT_USER\Software\X" and Registry.CurrentUser is
        /// returned. Any other prefix returns null and leaves regKey unchanged.
        /// </summary>
        private RegistryKey ProcessShortRegName( ref string regKey)
        {
            if (regKey.IndexOf("HKLM") == 0 || regKey.IndexOf("HKEY_LOCAL_MACHINE") == 0)
            {
                regKey = regKey.Replace("HKLM", "HKEY_LOCAL_MACHINE");
                return Registry.LocalMachine;
            }
            else if (regKey.IndexOf("HKCU") == 0 || regKey.IndexOf("HKEY_CURRENT_USER") == 0)
            {
                regKey = regKey.Replace("HKCU", "HKEY_CURRENT_USER");
                return Registry.CurrentUser;
            }
            else if (regKey.IndexOf("HKCR") == 0 || regKey.IndexOf("HKEY_CLASSES_ROOT") == 0)
            {
                regKey = regKey.Replace("HKCR", "HKEY_CLASSES_ROOT");
                return Registry.ClassesRoot;
            }
            else if (regKey.IndexOf("HKU") == 0 || regKey.IndexOf("HKEY_USERS") == 0)
            {
                regKey = regKey.Replace("HKU", "HKEY_USERS");
                return Registry.Users;
            }

            _sLogger.Warn("Registry key unprocessed or already good: " + regKey);

            return null;
        }

        [DllImport("Shell32.dll", CharSet = CharSet.Unicode)]
        static extern UInt32 SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, UInt32 dwFlags, System.Text.StringBuilder pszPath);

        /// <summary>
        /// Tries Detect, Detect1, Detect2, and so on as registry keys, then DetectFile,
        /// DetectFile1, and so on as files, returning true at the first one found. A missing
        /// unnumbered name does not stop its loop, but the first missing numbered name does. A
        /// section with none of these properties counts as present; one that has some, none found,
        /// counts as absent.
        /// </summary>
        private bool IsAppReallyExists(EntrySet entryset)
        {
            String DetectProperty = "Detect";
            Property prop = null;
            bool bForceResult = false;
            string propString = DetectProperty;
            int index = 0;
            do
            {
                prop = entryset.FindPropertyByName(propString);

                // see if there is no such property
                if (prop == null && index > 0)
                    break;

                if (prop != null)
                {
                    bForceResult = true;

                    // The middle part holds the full key path with its hive; the hive prefix is
                    // cut off below so the rest can be opened under the returned root.
                    string path = prop.GetMiddlePart();

                    // try to open registry key and assume that if there is no
                    // errors then it is exist
                    RegistryKey hive = ProcessShortRegName(ref path);

                    try
                    {
                        // The key is opened rather than read with Registry.GetValue, which gives its
                        // default answer for a missing key under Mono. An unknown hive or any
                        // exception counts as not found.
                        if (hive.OpenSubKey(path.Substring(path.IndexOf('\\') + 1)) != null)
                            return true;
                    }
                    catch (Exception )
                    {
                    }
                }
                // preform next property
                index++;
                propString = DetectProperty + index;
            } while (true);


            DetectProperty = "DetectFile";
            propString = DetectProperty;
            index = 0;
            do
            {
                prop = entryset.FindPropertyByName(propString);

                if (prop == null && index > 0)
                    break;

                if (prop != null)
                {
                    bForceResult = true;
                    if (System.IO.File.Exists(prop.GetMiddlePart()))
                    {
                        return true;
                    }
                }

                index++;
                propString = DetectProperty + index;
            } while (true);

            // bForceResult is set once any detection property existed, so reaching this point
            // returns false in that case and true when there was nothing to check.
            return bForceResult ? false : true;
        }

        public bool IsCheckDefault(EntrySet entryset)
        {
            bool bRetVal = false;
            Property prop = entryset.FindPropertyByName("Default");
            if (prop != null )
            {
                // Only the text True, in any letter case, turns the default on; a missing property
                // or any other text gives false.
                if ( string.Compare( prop.GetMiddlePart(), "True", true) == 0) bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Collects one category of issues for a section. Excluded entries come from ExcludeKey1,
        /// ExcludeKey2, and so on, read until the first gap. FileKeyN entries are then processed,
        /// followed by RegKeyN entries. Progress moves from the value on entry across
        /// percPerSection as keys finish. Example: entering at 25 with a 25 percent share, 2 of 4
        /// keys done gives 25 + 25 * 2 / 4 = 37.
        /// </summary>
        public void ProcessSection(EntrySet entryset, string sectionName, bool checkDefault, float percPerSection)
        {
            IList<Property> list = entryset.Properties;
            Property prop = null;


            List<ObjectForDelete> objListDeletion = new List<ObjectForDelete>();
            CategoryListIssues catListIssues = new CategoryListIssues(sectionName, objListDeletion);
            // The category is registered before any scanning, so a section that finds nothing
            // still appears with an empty list.
            _moduleInfo2.AddCategoryListIssues(catListIssues);

            // This section name is handled by the shell recycle bin code instead of by file or
            // registry keys.
            if (sectionName == "Empty Recycle Bin")
            {
                ProcessRecycleBin(sectionName, checkDefault, catListIssues);
                return;
            }

            List<Property> excludeListFile = new List<Property>();
            List<Property> excludeListReg = new List<Property>();

            // get exlude list full list firstly
            int counter = 1;
            while ((prop = entryset.FindPropertyByName(string.Format("ExcludeKey{0}", counter))) != null)
            {
                string prefix = prop.GetPrefixArray()[0];
                // The first prefix sorts exclusions: REG ones go to registry processing, FILE and
                // PATH ones to file processing, and any other prefix is dropped.
                if (prefix == "REG")
                {
                    excludeListReg.Add(prop);
                }
                else if (prefix == "FILE" || prefix == "PATH")
                {
                    excludeListFile.Add(prop);
                }

                counter++;
            }

            counter = 1;
            int totalCalculated = 0;
            int allPropNumber = 0;
            int sectionProgress = Progress;
            // Counts every property whose name contains FileKey or RegKey, giving the total that
            // progress is divided by.
            foreach (Property tmp in entryset.Properties)
            {
                if (tmp.GetPropertyName().IndexOf("FileKey") != -1 || tmp.GetPropertyName().IndexOf("RegKey") != -1)
                    allPropNumber++;
            }
            /* Process all file keys in section */
            while ((prop = entryset.FindPropertyByName(string.Format("FileKey{0}", counter))) != null)
            {
                {
                    try
                    {
                        SetProgress((int)(sectionProgress + percPerSection * totalCalculated / allPropNumber));
                        if (IsStopped()) break;
                        // Incremented before the call, so an exception caught below still moves
                        // the loop on to the next FileKey.
                        counter++;
                        string realPath = prop.GetMiddlePart();
                        ProcessFileProperty(realPath, prop, excludeListFile, sectionName, catListIssues, checkDefault);
                        totalCalculated++;
                        SetProgress((int)(sectionProgress + percPerSection * totalCalculated / allPropNumber));
                    }
                    catch (System.Security.SecurityException e)
                    {
                        _sLogger.Error(string.Format("SectionName: {0}. SecurityException={1}", sectionName, e.Message));
                    }
                    catch (System.ArgumentException e)
                    {
                        _sLogger.Error(string.Format("SectionName: {0}. ArgumentException={1}", sectionName, e.Message));
                    }
                    catch (System.IO.IOException e)
                    {
                        _sLogger.Error(string.Format("SectionName: {0}. IOException={1}", sectionName, e.Message));
                    }
                    catch (System.UnauthorizedAccessException e)
                    {
                        _sLogger.Error(string.Format("UnauthorizedAccessException: Message={0}", e.Message));
                    }
                }
            }

            /* Process all reg keys in section */
            // RegKeys are numbered from 1, or on from the last FileKey number.
            if (entryset.FindPropertyByName("RegKey1") != null) counter = 1;
            while ((prop = entryset.FindPropertyByName(string.Format("RegKey{0}", counter))) != null)
            {
                {
                    // Unlike the file loop, a stop here leaves the section at once. Exceptions
                    // from registry processing are not caught in this loop.
                    if (IsStopped()) return;
                    counter++;
                    ProcessRegProperty(prop, excludeListReg, sectionName, catListIssues, checkDefault);
                    totalCalculated++;
                    SetProgress((int)(sectionProgress + percPerSection * totalCalculated / allPropNumber));
                }
            }
        }

        // Kept apart from ProcessSection: Mono compiles a method whole, and this one names WPF's
        // Application, which exists only on Windows.
        private void ProcessRecycleBin(string sectionName, bool checkDefault, CategoryListIssues catListIssues)
        {
            // For .INI file here are added static .NET lib (Interop.Shell32.dll) for empty recycle bin to processing
            // RB only on MTA thread module. If you will miss it, ERB control will be displayed only for STA.
            // For .XML file may be "Empty Recycle Bin" section (section analogue) needed.
            Dispatcher dispatcher = System.Windows.Application.Current.Dispatcher;
            // Invoke runs the scan synchronously on the application's dispatcher thread, and this
            // method returns only after it finishes.
            dispatcher.Invoke(new Action(() =>
            {
                Type shellType = Type.GetTypeFromProgID("Shell.Application");
                object shell = Activator.CreateInstance(shellType);
                // The shell object is created late-bound from its ProgID, and NameSpace is called
                // by reflection to get the recycle bin folder.
                Folder recycleBin = (Folder)shellType.InvokeMember("NameSpace", System.Reflection.BindingFlags.InvokeMethod, null, shell, new object[] { CSIDL_BITBUCKET });
                for (int i = 0; i < recycleBin.Items().Count; i++)
                {
                    FolderItem binItem = recycleBin.Items().Item(i);
                    string name = recycleBin.GetDetailsOf(binItem, 0);
                    // Column 0 gives the shown name; when that has no extension, the extension
                    // from the item's real path is added.
                    if (Path.GetExtension(name) == "")
                        name += Path.GetExtension(binItem.Path);

                    string sizeDetails = recycleBin.GetDetailsOf(binItem, 3);
                    int size;
                    // Takes the first space-separated token of column 3 as the size, so "12 KB"
                    // gives 12; text that does not parse leaves size at 0.
                    int.TryParse(sizeDetails.Split(' ').FirstOrDefault(), out size);
                    ObjectForDelete item = new ObjectForDelete(EObjectType.RecycleBin, name, binItem.Path, size, checkDefault, false, null, RegistryValueKind.Unknown);
                    catListIssues.Add(item);
                    _mCallback.NewIssue(sectionName, size);
                }
                // Releases the shell COM object once all items are read.
                Marshal.FinalReleaseComObject(shell);
            }));
        }

        //! this function processes file key with '*' or recurse feature inside
        public void ProcessFileProperty(string realPath, Property prop, List<Property> excludeList, string sectionName, CategoryListIssues catListIssues, bool checkDefault)
        {
            // Splits the key's postfix into flags and file masks, scans the path, then optionally
            // adds the starting folder itself.
            string path = realPath;
            List<string> masks = new List<string>();
            masks.AddRange(prop.GetPostfixArray());

            bool deleteParentIfEmpty = false;
            bool recurseFlag = false;
            for (int i = 0; i < masks.Count(); ++i)
            {
                string searchStr = masks[i];
                if (searchStr == Recurse_String_Def)
                {
                    recurseFlag = true;
                    // Removing shifts later entries down, so i is stepped back to recheck the same
                    // index. Example: ["*.tmp", "RECURSE"] leaves masks ["*.tmp"] with recurseFlag
                    // set.
                    masks.Remove(searchStr);
                    i--;
                }
                else if (searchStr == Remove_Self_Def)
                {
                    deleteParentIfEmpty = true;
                    masks.Remove(searchStr);
                    i--;
                }
            }

            ProcessAsterisksFileKeyRecurse("", path, excludeList, masks, sectionName, recurseFlag, catListIssues, checkDefault, deleteParentIfEmpty);
            // The starting folder is added after its contents have been scanned, and only if the
            // user may delete it.
            if (deleteParentIfEmpty) // place remove self logick additionaly
            {
                DirectoryInfo dirDi = new DirectoryInfo(path);
                UserAccessRights uac = new UserAccessRights(dirDi);
                if (uac.canDelete())
                {
                    ObjectForDelete item = new ObjectForDelete(EObjectType.otFolder, null, path, 0, checkDefault, false, null, RegistryValueKind.Unknown);
                    catListIssues.Add(item);
                }
            }
        }

        /// <summary>
        /// Expands the first wildcard path segment against real directories and recurses once per
        /// match until no '*' remains. Example: with "C:\Users\*\Temp" the mask is "*" and the
        /// directories under "C:\Users\" are listed; each full path found, such as "C:\Users\A",
        /// becomes pathProcessed while "\Temp" stays unprocessed.
        /// </summary>
        public void ProcessAsterisksFileKeyRecurse(string pathProcessed, string pathUnprocessed, List<Property> excludeList, List<string> masks, string sectionName, bool recurseFlag, CategoryListIssues catListIssues, bool checkDefault, bool deleteParentIfEmpty)
        {
            int pos = pathUnprocessed.IndexOf("*");
            if (pos < 0)
            {
                ProcessFileKeyRecurse(pathProcessed + pathUnprocessed, excludeList, masks, sectionName, recurseFlag, catListIssues, checkDefault, deleteParentIfEmpty);
                return;
            }

            // The segment runs from just after the last backslash before the star to just before
            // the next one, or to the end; with no backslash before the star it starts at 0.
            int startMask = pathUnprocessed.LastIndexOf('\\', pos) + 1;
            int endMask = pathUnprocessed.IndexOf('\\', pos);
            if (endMask == -1)
                endMask = pathUnprocessed.Length-1;
            else
                endMask--;

            string fileMask = pathUnprocessed.Substring(startMask, endMask - startMask + 1);
            string unprocessedContinueChunk = pathUnprocessed.Substring(0, startMask);

            // Only directories match, so a wildcard can stand in for a folder name but not for the
            // final file name, which masks handle.
            IEnumerable<string> iter = frc.DirectoryExtensions.EnumerateDirectories(pathProcessed + unprocessedContinueChunk, fileMask);
            foreach (string str in iter)
            {
                ProcessAsterisksFileKeyRecurse(str, pathUnprocessed.Substring(endMask + 1), excludeList, masks, sectionName, recurseFlag, catListIssues, checkDefault, deleteParentIfEmpty);
            }
        }

        //! This function processes simple file name. Meaning that it has no wildcards or directories in path.
        public void ProcessFile(string f, List<Property> excludeList, string sectionName, CategoryListIssues catListIssues, bool deleteParentIfEmpty)
        {
            // Records one file if it is writable and not excluded. FILE exclusions must match the
            // full name exactly. PATH exclusions apply when the file's folder starts with the
            // excluded path and its name fits any ';'-separated mask. The item is added with its
            // check flag set to true.
            FileInfo fileInfo = new System.IO.FileInfo(f);
            try
            {
                // A failed code-access write demand means the file is skipped with only a warning.
                FileIOPermission fp = new FileIOPermission(FileIOPermissionAccess.Write, f);
                fp.Demand();
            }
            catch (System.Security.SecurityException)
            {
                _sLogger.Warn("SecurityException, File cant be deleted: " + fileInfo.DirectoryName + "\\" + fileInfo.Name);
                return;
            }

            bool excluded = false;
            foreach (Property excl in excludeList)
            {
                string prefix = excl.GetPrefixArray()[0];
                if (prefix == "FILE")
                {
                    FileInfo dExclude = new System.IO.FileInfo(excl.GetMiddlePart() + "\\" + excl.GetPostfixArray()[0]);
                    if (fileInfo.FullName == dExclude.FullName)
                        excluded = true;
                }
                else if (prefix == "PATH")
                {
                    // A result of 0 means the folder path begins with the excluded path, so
                    // subfolders of it are covered too.
                    int middlepart = fileInfo.DirectoryName.IndexOf(excl.GetMiddlePart());
                    if (middlepart == 0)
                    {
                        string[] masks = excl.GetPostfixArray()[0].Split(';');
                        foreach (string mask in masks)
                        {
                            if (FitsMask(fileInfo.Name, mask))
                            {
                                excluded = true;
                                break;
                            }
                        }
                    }
                }

                if (excluded)
                    break;
            }

            if (!excluded)
            {
                UserAccessRights useraccess = new UserAccessRights(fileInfo.FullName);
                if (!fileInfo.IsReadOnly && useraccess.canDelete())
                {
                    try
                    {
                        // check that the file can really be opened for writing
                        FileStream writeAccessChecker = fileInfo.OpenWrite();
                        writeAccessChecker.Close();
                        // Reached only once the file opened for writing, so files locked by
                        // another process are left out. Any exception while opening skips the file
                        // silently.
                        ObjectForDelete item = new ObjectForDelete(EObjectType.otFile, fileInfo.Name, fileInfo.DirectoryName,(int) fileInfo.Length, true, deleteParentIfEmpty, null, RegistryValueKind.Unknown);
                        catListIssues.Add(item);
                        _mCallback.NewIssue(sectionName, (int)fileInfo.Length);
                    }
                    catch (Exception)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// With no masks the path itself is taken as one file. Otherwise each ';'-separated mask
        /// lists matching files in the folder, so a file that fits several masks is added once per
        /// match. When the recurse flag is set, each deletable subfolder is added before its own
        /// contents are scanned.
        /// </summary>
        public void ProcessFileKeyRecurse(string path, List<Property> excludeList, List<string> masks, string sectionName, bool recurseFlag, CategoryListIssues catListIssues, bool checkDefault, bool deleteParentIfEmpty)
        {
            if (masks.Count == 0) 
            {
                ProcessFile(path, excludeList, sectionName, catListIssues, deleteParentIfEmpty);
                return;
            }
            for (int i = 0; i < masks.Count; ++i)
            {
                string[] innermask = masks[i].Split(';');
                foreach (string mask in innermask)
                {
                    IEnumerable<string> iter;
                    try
                    {
                        // Access being denied on listing only skips this mask; the other masks and
                        // folders are still tried.
                        iter = frc.DirectoryExtensions.EnumerateFiles(path, mask);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        _sLogger.Error(string.Format("Section name {0}, UnauthorizedAccessException: Path = {1}. Message={2}", sectionName, path, e.Message));
                        continue;
                    }
                    foreach (string f in  iter)
                    {
                        // A stop only ends the loop over the current mask's files; the remaining
                        // masks and subfolders are still entered.
                        if (IsStopped()) 
							break;

                        ProcessFile(f, excludeList, sectionName, catListIssues, deleteParentIfEmpty);
                    }
                }
            }

            /* declared special flag to delete directories inside current */
            if (recurseFlag)
            {
                try
                {
                    IEnumerable<string> dirsToDelete = frc.DirectoryExtensions.EnumerateDirectories(path);
                    foreach (string dirToDelete in dirsToDelete)
                    {
                        DirectoryInfo dirDi = new DirectoryInfo(dirToDelete);
                        UserAccessRights uac = new UserAccessRights(dirDi);
                        if (uac.canDelete())
                        {
                            // Subfolders are always added with deletion of an empty parent set,
                            // and so is everything found inside them by the call below.
                            ObjectForDelete item = new ObjectForDelete(EObjectType.otFolder, null, dirToDelete, 0, true, true, null, RegistryValueKind.Unknown);
                            catListIssues.Add(item);
                        }

                        ProcessFileKeyRecurse(dirToDelete, excludeList, masks, sectionName, recurseFlag, catListIssues, checkDefault, true);
                    }
                }
                catch (UnauthorizedAccessException )
                {
                    _sLogger.Error("UnauthorizedAccessException: Directory: " + path );
                }
            }
        }
        /// <summary>
        /// Lists the processes that have a loaded module with this file name, compared without
        /// regard to case. Processes without threads are skipped, as are those whose module list
        /// throws.
        /// </summary>
        private static ArrayList getFileProcesses(String strFile)
        {

            ArrayList pListFound = new ArrayList();
            pListFound.Clear();

            System.Diagnostics.Process proc;
            System.Diagnostics.Process[] pStarted = System.Diagnostics.Process.GetProcesses();

            int i = 0;
            for (i = 0; i <= pStarted.GetUpperBound(0) - 1; i++)
            {
                proc = pStarted[i];
                if (proc.Threads.Count > 0)
                {
                    try
                    {
                        System.Diagnostics.ProcessModuleCollection modColl = proc.Modules;
                        int j = 0;
                        for (j = 0; j <= modColl.Count - 1; j++)
                        {
                            if (modColl[j].FileName.ToLower().CompareTo(strFile.ToLower()) == 0)
                            {
                                pListFound.Add(proc);
                                break;
                            }
                        }
                    }
                    catch (Exception) { }
                }
            }

            return pListFound;
        }

        /// <summary>
        /// A key with a postfix names a single value to record. Without one, the key and its whole
        /// subtree are walked. Paths with an unknown hive are dropped.
        /// </summary>
        public void ProcessRegProperty(Property prop, List<Property> excludeList, string sectionName, CategoryListIssues catListIssues, bool checkDefault)
        {
            string path = prop.GetMiddlePart();
            RegistryKey regKey = ProcessShortRegName(ref path);
            if (regKey == null)
                return;

            // optimization
            if (prop.GetPostfixArray().Count() > 0)
            {
                string valueName = prop.GetPostfixArray()[0];
                // remove base key
                string pathInKey = path.Remove(0, path.IndexOf("\\") + 1);

                try
                {
                    // Opened with write access. A missing key or value is only logged, while IO
                    // and security errors are logged and the property is skipped.
                    regKey = regKey.OpenSubKey(pathInKey, true);
                    // check exist value
                    if (regKey != null && regKey.GetValue(valueName) != null)
                    {
                        // The current data and kind of the value are stored in the item along with
                        // its name and key path.
                        ObjectForDelete item = new ObjectForDelete(EObjectType.otRegistryValue, valueName, path, 0, checkDefault, false, regKey.GetValue(valueName), regKey.GetValueKind(valueName));
                        catListIssues.Add(item);
                        _mCallback.NewIssue(sectionName, 0);
                    }
                    else
                    {
                        _sLogger.Warn("Registry key or value" + path + valueName + " not found! (Function ProcessRegProperty)");
                    }
                }
                catch (System.IO.IOException e)
                {
                    _sLogger.Error("Processing ProcessRegProperty function for stand alone registry value: Error = " + e.Message + " Path: " + path + " ValueName=" + valueName);
                }
                catch (System.Security.SecurityException e)
                {
                    _sLogger.Error("Processing ProcessRegProperty function for stand alone registry value: Error = " + e.Message + " Path: " + path + " ValueName=" + valueName);
                }

                return;
            }
            else
            {
                // Strips the hive name so the rest opens under the root key; a path without a
                // backslash is left whole.
                path = path.Remove(0, path.IndexOf("\\") + 1);   
            }
            


            ProcessRegPropertyRecurse(regKey, path, excludeList, sectionName, catListIssues, checkDefault, false);

        }

        /// <summary>
        /// Opens the subkey and adds it, unless it matches an exclusion, and then recurses into
        /// each of its subkeys. A parent is always added before its children, and children get both
        /// flags set to true. Each key opened here is closed on the way out.
        /// </summary>
        public void ProcessRegPropertyRecurse(RegistryKey rKey, string pathInKey, List<Property> excludeList, string sectionName, CategoryListIssues catListIssues, bool checkDefault, bool DeleteParentIfEmpty)
        {
            try
            {
                rKey = rKey.OpenSubKey(pathInKey, true);
            }
            catch (Exception e)
            {                

                // rKey still holds the parent here, so the log shows the parent's name followed by
                // the subkey that failed.
                _sLogger.Warn("Exception : " + e.Message + " Path:" + rKey.Name + "/" + pathInKey);
                return;
            }

            if (rKey == null)
            {
                return;
            }

            // Only full-name key matches are excluded, in any case as registry names are, and the
            // subkeys of an excluded key are skipped too.
            foreach (Property excl in excludeList)
            {
                string tmpStr = excl.GetMiddlePart();
                ProcessShortRegName(ref tmpStr);
                // Exclusions are expanded to full hive names first, since rKey.Name always starts
                // with the full name.
                if (string.Compare(rKey.Name, tmpStr, true) == 0)
                {
                    rKey.Close();
                    return;
                }
            }

            // Example: "HKEY_CURRENT_USER\Software\X" gives key "X" under path
            // "HKEY_CURRENT_USER\Software".
            int pos = rKey.Name.LastIndexOf('\\');
            string key = rKey.Name.Substring(pos + 1);
            string path = rKey.Name.Substring(0, pos);
            ObjectForDelete item = new ObjectForDelete(EObjectType.otRegistryKey, key, path, 0, true, DeleteParentIfEmpty, null, RegistryValueKind.Unknown);
            catListIssues.Add(item);
            _mCallback.NewIssue(sectionName, 0);  

            string[] names;
            try
            {
                 names = rKey.GetSubKeyNames();
                foreach (string name in names)
                {
                    if (IsStopped()) 
						break;

                    // Errors while listing or walking subkeys end the walk of this key without a
                    // log entry, and the key is still closed below.
                    ProcessRegPropertyRecurse(rKey, name, excludeList, sectionName, catListIssues, true, true);
                }
            }
            catch (Exception )
            {
            }
            rKey.Close();
        }


        bool FitsMask(string fileName, string fileMask)
        {
            // Turns a wildcard into an anchored regex that ignores case: '.' is literal, '*' is
            // any run and '?' is one character. Example: "*.log" becomes "^.*[.]log$", which
            // matches "a.LOG".
            Regex mask = new Regex('^' + fileMask.Replace(".", "[.]").Replace("*", ".*").Replace("?", ".") + '$', RegexOptions.IgnoreCase);
            return mask.IsMatch(fileName);
        }

        public override ModuleType ModuleType
        {
            get
            {
                // Maps the work mode to the reported module type, with DiskCleaner used when
                // neither mode matches.
                ModuleType mType = intfs.ModuleType.DiskCleaner;

                if (WorkMode == Mode.eDiskCleaner)
                {
                    mType = intfs.ModuleType.DiskCleaner;
                }
                else if (WorkMode == Mode.ePrivacySweeper)
                {
                    mType = intfs.ModuleType.PrivacySweeper;
                }

                return mType;
            }

        }
    }

}
