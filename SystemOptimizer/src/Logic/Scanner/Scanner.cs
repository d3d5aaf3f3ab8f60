/*
 * Scans run on the background thread that Start opens. Run walks the three modules in order,
 * resets the per-module counters, and hands itself to each module as its callback. The modules
 * report back through the IModuleCallback methods, which turn their progress and issues into
 * per-module and running totals for the IScannerCallback. Stop and Run share _stopped and
 * _currentModule under _locker.
 */
using System;
using System.Threading;
using frc;
using intfs;
using rf;

namespace SystemOptimizer.Logic.Scanner
{
    /// <summary>
    /// Runs the Registry Fixer, the Disk Cleaner and the Privacy Sweeper one after the other on a
    /// worker thread and relays what they report to an IScannerCallback. Each module gets an equal
    /// share of the total progress and saves its own issue list (ModuleInfo2).
    /// </summary>
    public class Scanner : IModuleCallback
    {
        /// <summary>
        /// Stop reaches only the scan started last, because Start replaces this.
        /// </summary>
        private static Scanner _sInstance;

        private readonly IScannerCallback _callback;
        private readonly IModule[] _modules;
        private readonly object _locker = new object();
        private IModule _currentModule;
        /// <summary>
        /// Gives the module's slot for total progress and its type in NewIssue, and keeps its last
        /// value after the loop.
        /// </summary>
        private int _currentIndex;
        private bool _stopped;
        /// <summary>
        /// Run resets the module counters before each module, while the totals add up across all
        /// modules of one scan.
        /// </summary>
        private int _moduleIssues;
        private long _moduleSize;
        private int _totalIssues;
        private long _totalSize;

        private Scanner(IScannerCallback callback)
        {
            _callback = callback;
            _modules = new IModule[]
                {
                    new RegistryFixer(),
                    new FileRegistryCleaner(FileRegistryCleaner.Mode.eDiskCleaner),
                    new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper)
                };
        }

        public static void Start(IScannerCallback callback)
        {
            _sInstance = new Scanner(callback);
            var thread = new Thread(_sInstance.Run) {IsBackground = true, Name = "Scanner"};
            thread.Start();
        }

        /// <summary>
        /// Stops the running module; no further module is started.
        /// </summary>
        public static void Stop()
        {
            Scanner scanner = _sInstance;
            if (scanner == null) return;
            lock (scanner._locker)
            {
                scanner._stopped = true;
                if (scanner._currentModule != null)
                    scanner._currentModule.StopAnalyse();
            }
        }

        private void Run()
        {
            for (int i = 0; i < _modules.Length; i++)
            {
                IModule module = _modules[i];
                // Checking _stopped and publishing the module under one lock pairs with Stop:
                // either Stop sees the module and calls StopAnalyse, or Run sees the flag and
                // breaks before starting it.
                lock (_locker)
                {
                    if (_stopped) break;
                    _currentModule = module;
                    _currentIndex = i;
                }
                _moduleIssues = 0;
                _moduleSize = 0;
                _callback.ChangeModule(module.ModuleType);
                _callback.SetModuleIssuesCount(module.ModuleType, 0);
                _callback.SetModuleSize(module.ModuleType, 0);
                SetProgress(0);

                module.SetModuleCallback(this);
                module.StartAnalyse();

                // Once StartAnalyse returns, the module is cleared so that a later Stop does not
                // call StopAnalyse on it.
                lock (_locker)
                {
                    _currentModule = null;
                }
                SetProgress(100);
            }

            // The flag is read after the loop, so a stop during the last module still ends with
            // ScanStopped.
            if (_stopped)
                _callback.ScanStopped();
            else
                _callback.ScanFinished();
        }

        #region IModuleCallback

        public void SetProgress(int progress)
        {
            // Only the top is clamped. For example, with three modules, the second (index 1) at 50
            // gives a total of (100 + 50) / 3 = 50, in integer division.
            progress = Math.Min(progress, 100);
            _callback.SetModuleProgress(progress);
            _callback.SetTotalProgress((_currentIndex * 100 + progress) / _modules.Length);
        }

        public void SetCurrentOperation(string operation)
        {
            _callback.ChangeOperation(operation);
        }

        public void NewIssue(string strCategory, int size)
        {
            // The issue is credited to the module Run is on, since _currentIndex is set before
            // StartAnalyse.
            ModuleType moduleType = _modules[_currentIndex].ModuleType;
            _moduleIssues++;
            _moduleSize += size;
            _totalIssues++;
            _totalSize += size;

            _callback.AddNewIssue(moduleType, strCategory, size);
            _callback.SetModuleIssuesCount(moduleType, _moduleIssues);
            _callback.SetModuleSize(moduleType, _moduleSize);
            _callback.SetTotalIssuesCount(_totalIssues);
            _callback.SetTotalSize(_totalSize);
        }

        /// <summary>
        /// Run reports the end itself from _stopped, so these notices need no action here.
        /// </summary>
        public void ModuleAnalyzingFinished()
        {
        }

        public void ModuleAnalyzingStopped()
        {
        }

        public void ObjectLocked(string fullExePathOfLockingProcess, string sectionName)
        {
        }

        #endregion
    }
}
