/*
 * Base class for the registry checks. Start stores the callback and resets state with Init, then
 * runs the subclass's StartAnalyze and finally reports 100. Subclasses read values with
 * GetStringRegValue and turn command lines into file paths with GetFilePath. They then call
 * CheckFileExist or CheckFolderExist, which pass stale entries to ValueForDelete; it forwards them
 * to the callback only when the user has the right to remove them. Progress moves by fixed deltas
 * or by per-item shares. A stop flag guarded by a lock is acted on when a subclass calls
 * CheckStopped.
 */
using System;
using System.Linq;
using System.IO;

namespace rf.SubModules
{
    abstract class SubModuleBase
    {
        /// <summary>
        /// Guards _isStopped, so SetStopped can be called from another thread while the scan runs.
        /// </summary>
        private object StopLocker = new object();
        private bool _isStopped;

        /// <summary>
        /// Null when Start gets no callback. Then no progress is sent and nothing is reported for
        /// deletion.
        /// </summary>
        protected ISubModuleCallback _mCallback = null;
        public abstract string SubModuleAction { get; }

        /// <summary>
        /// A float, so fractional per-item shares from CalculateProgress add up before being cut to
        /// an int for reporting.
        /// </summary>
        protected float mProgress = 0;
        protected int mProgressDelta = 0;
        protected float PercentOnItem = 0;

        protected abstract void StartAnalyze();

        /// <summary>
        /// Init clears the stop flag, so a SetStopped(true) made before Start has no effect. A
        /// StopException out of StartAnalyze leaves Start before the final 100.
        /// </summary>
        public void Start(ISubModuleCallback callback)
        {
            if (callback != null)
            {
                _mCallback = callback;
                _mCallback.SetProgress(0);
            }

            Init();

            StartAnalyze();

            UpdateProgress(100);
        }

        /// <summary>
        /// Progress starts again from 0. With a delta of 100, one bare UpdateProgress() call moves
        /// progress straight to 100. Modules that report in smaller steps change the delta.
        /// </summary>
        protected virtual void Init()
        {
            mProgress = 0;
            mProgressDelta = 100;

            SetStopped(false);
        }

        /// <summary>
        /// Returns data only for String and ExpandString values. A missing value makes GetValueKind
        /// throw, and the exception is caught and turned into null, as are other value kinds such
        /// as DWORD. The name "" selects the default value.
        /// </summary>
        protected static string GetStringRegValue(Microsoft.Win32.RegistryKey rk, string value)
        {
            string result = null;
            try
            {
                Microsoft.Win32.RegistryValueKind rvKind = rk.GetValueKind(value);
                if (rvKind == Microsoft.Win32.RegistryValueKind.String || rvKind == Microsoft.Win32.RegistryValueKind.ExpandString)
                {
                    // For ExpandString data, GetValue expands environment variables by default.
                    result = (string)rk.GetValue(value);
                }
            }
            catch (System.Exception)
            {
                result = null;
            }
            return result;
        }

        /// <summary>
        /// Input is lowercased and its environment variables expanded first, so the returned path
        /// is lowercase. The first matching rule decides where the path ends: a comma, a quoted
        /// path, .exe or .cpl, rundll32 with a .dll, a .dll, or a first word with no dot after it.
        /// When no rule matches, the whole expanded string is returned.
        /// </summary>
        protected string GetFilePath(string strExeCallIn)
        {
            string exeCallIn = Environment.ExpandEnvironmentVariables(strExeCallIn.ToLowerInvariant());
            string resultStr = exeCallIn;
            string addend = "";
            // The text after a comma is dropped. For example "c:\app\x.exe,0" is retried as
            // "c:\app\x.exe", which the .exe rule returns whole.
            int commaPos = resultStr.IndexOf(",");
            if (commaPos > -1)
            {//extract icons from the applications here
                string beforeComma = resultStr.Substring(0, commaPos);
                return GetFilePath(beforeComma);
            }

            // For example "\"c:\a b\x.exe\" /s": the quotes sit at 0 and 13, start becomes 1, and
            // the result is "c:\a b\x.exe".
            int startapos = exeCallIn.IndexOf(_sQuote);
            int endapos = startapos;
            if (startapos > -1)
            {
                // A closing quote that follows directly, as in an empty "", is passed over until a
                // quote at least two characters further on is found. With no closing quote, start
                // becomes -1 and the whole string is returned.
                while (((endapos - startapos) < 2) && (endapos != -1))
                {
                    startapos = endapos;
                    endapos = exeCallIn.IndexOf(_sQuote, endapos + 1);
                }
                if (endapos > -1)
                {
                    startapos++;
                }
                else
                {
                    startapos = -1;
                }
            }
            else if (((endapos = exeCallIn.IndexOf(_sExeExtension)) > -1) || ((endapos = exeCallIn.IndexOf(_sCplExtension)) > -1))
            {
                startapos = 0;
                endapos += _sExeExtension.Length;
            }
            else if ((startapos = exeCallIn.IndexOf(_sRunDll32)) > -1)
            {
                endapos = exeCallIn.IndexOf(_sDllExtension);
                if (endapos < 0)
                {
                    startapos = -1;
                }
                else
                {
                    startapos = startapos + _sRunDll32.Length + 1;
                    endapos += _sDllExtension.Length;
                }
            }
            else if (((endapos = exeCallIn.IndexOf(_sDllExtension)) > -1))
            {
                startapos = 0;
                endapos += _sDllExtension.Length;
            }
            else if ((endapos = exeCallIn.IndexOf(" ")) > -1)
            {
                if (exeCallIn.IndexOf(".", endapos) == -1)
                {
                    startapos = 0;
                    addend = ".exe";
                }
                else
                {
                    startapos = endapos = -1;
                }
            }

            if (startapos > -1 && endapos > startapos)
            {
                resultStr = exeCallIn.Substring(startapos, endapos - startapos);
                // A leading variable, a slash or rundll32 is taken as the launcher, removed and
                // the rest resolved again. For example "rundll32.exe shell32.dll" first yields
                // "rundll32.exe", then "shell32.dll".
                if (resultStr[0] == '%' || resultStr[0] == '/' || resultStr.Contains(_sRunDll32))
                {//try to define path to exe for variables
                    string regexeCall = resultStr;
                    // When the match was quoted, the quotes are put back so that Replace removes
                    // them with it.
                    if (startapos > -1 && exeCallIn[startapos] == '"' || startapos > 0 && exeCallIn[startapos - 1] == '"')
                    {
                        regexeCall = "\"" + resultStr + "\"";
                    }
                    string reststr = exeCallIn.Replace(regexeCall, "");
                    resultStr = GetFilePath(reststr.Trim());
                }
                resultStr += addend;
            }
            return resultStr;
        }

        /// <summary>
        /// Zero means "add mProgressDelta"; any other value sets progress absolutely. So this call
        /// cannot set progress back to 0.
        /// </summary>
        protected void UpdateProgress(int progress = 0)
        {
            if (progress == 0)
            {
                mProgress += mProgressDelta;
            }
            else
            {
                mProgress = progress;
            }

            if (_mCallback != null)
                _mCallback.SetProgress((int)(mProgress));
        }

        /// <summary>
        /// Returns true when the file is judged missing, meaning the entry is stale. Empty paths,
        /// paths starting with a slash and listed exceptions return false.
        /// </summary>
        protected bool JustCheckFileExist(string filePath)
        {
            bool resBool = false;
            if (filePath == "")
            {
                return false;
            }
            // Arguments such as "/S" that GetFilePath returns cannot be checked as files.
            if (filePath[0] == '/')
            {//example: /verclsid.exe" /S /C {e6e3ec26-fede-45fd-bcd0-7f34353d7f56} /I
                return false;
            }
            if (IsInExceptions(filePath))
            {
                return false;
            }
            if (!File.Exists(filePath))
            {
                resBool = true;
                if (!filePath.Contains("\\"))
                {
                    // A bare name such as "shell32.dll" counts as present when it exists in the
                    // system directory.
                    resBool = !FindItInSystem32(filePath);
                }
                else if (filePath.Contains(_sProgramFilesx86))
                {
                    // For example, a missing "c:\program files (x86)\a\b.exe" counts as present if
                    // "c:\program files\a\b.exe" exists.
                    resBool = !File.Exists(filePath.Replace(_sProgramFilesx86, _sProgramFiles));
                }
                else if (filePath.Contains(_sProgramFiles))
                {
                    resBool = !File.Exists(filePath.Replace(_sProgramFiles, _sProgramFilesx86));
                }
                else if (filePath.Contains(_sSystem32Files))
                {
                    // A file missing from system32 counts as present when the same path under
                    // syswow64 exists, and the reverse in the next branch.
                    string path64 = filePath.Replace(_sSystem32Files, _sSystem32Files64);
                    resBool = !File.Exists(path64);
                }
                else if (filePath.Contains(_sSystem32Files64))
                {
                    resBool = !File.Exists(filePath.Replace(_sSystem32Files64, _sSystem32Files));
                }
            }
            return resBool;
        }

        protected void CheckFileExist(string filePath, Microsoft.Win32.RegistryKey rk, string hive, string valueName, object valueValue, Microsoft.Win32.RegistryValueKind rvk)
        {
            if (JustCheckFileExist(filePath))
            {
                ValueForDelete(rk, hive, valueName, valueValue, rvk);
            }
        }

        protected void CheckFolderExist(string folder, Microsoft.Win32.RegistryKey rk, string hive, string valueName, object valueValue, Microsoft.Win32.RegistryValueKind rvk)
        {
            // Nothing is tested without a callback, because a report would go nowhere.
            if (_mCallback != null && !System.IO.Directory.Exists(folder))
            {
                ValueForDelete(rk, hive, valueName, valueValue, rvk);
            }
        }

        //Exceptions
        private static string[] _arrExceptions = { "%*", "%1", "%2", "%3", "iexplore", "iexplore.exe", "regedit", "regedit.exe" };

        //*exetensions
        private static string _sExeExtension = ".exe"; private static string _sCplExtension = ".cpl";
        private static string _sQuote = "\""; private static string _sRunDll32 = "rundll32";
        private static string _sDllExtension = ".dll";
        //*paths
        private static string _sProgramFiles = "program files"; private static string _sProgramFilesx86 = "program files (x86)";
        private static string _sSystem32Files = "system32"; private static string _sSystem32Files64 = "syswow64";

        /// <summary>
        /// The whole path must equal an entry after lowercasing. "%1" or "regedit.exe" match, but
        /// "c:\windows\regedit.exe" does not.
        /// </summary>
        private bool IsInExceptions(string file)
        {
            bool doesInclude = false;
            string shortFile = file.ToLowerInvariant();
            foreach (var exc in _arrExceptions)
            {
                if (shortFile.Equals(exc))
                {
                    doesInclude = true;
                    break;
                }
            }
            return doesInclude;
        }
        private bool FindItInSystem32(string dll)
        {
            // For example, "x.dll" becomes "C:\Windows\System32\x.dll" when that is the system
            // directory.
            string fullPath = Environment.SystemDirectory + "\\" + dll;
            return File.Exists(fullPath);
        }

        /// <summary>
        /// A null value name means the whole key and requires the delete right; otherwise the
        /// set-value right is required. The root's name, such as HKEY_LOCAL_MACHINE, is sent to the
        /// callback together with the subkey path.
        /// </summary>
        protected void ValueForDelete(Microsoft.Win32.RegistryKey keyRoot, string hive,
            string valueName, object valueValue, Microsoft.Win32.RegistryValueKind rvk)
        {
            if (_mCallback != null)
            {
                intfs.UserAccessRights uar = new intfs.UserAccessRights(keyRoot, hive);
                if (((valueName == null) && uar.canDelete()) ||
                    ((valueName != null) && uar.canSetValue()))
                    _mCallback.ValueForDelete(keyRoot.Name, hive, valueName, valueValue, rvk);
            }
        }

        protected void CalculateProgress(int nItems, int maxProgress)
        {
            // For example, 200 items and 100 give 0.5 points each.
            PercentOnItem = (float)maxProgress / nItems;
        }

        protected void ProgressItemProcessed()
        {
            // Adds to the current progress rather than replacing it.
            mProgress += PercentOnItem;
            if(_mCallback != null)
                _mCallback.SetProgress((int)(mProgress));
        }

        public void SetStopped(bool stopped)
        {
            lock (StopLocker)
            {
                _isStopped = stopped;
            }
        }
        protected void CheckStopped()
        {
            bool toStop = false;
            lock (StopLocker)
            {
                toStop = _isStopped;
            }

            // Thrown outside the lock, so the lock is always released first.
            if (toStop)
                throw new StopException();
        }
    }
}
