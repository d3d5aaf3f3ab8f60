/*
 * Runs a registry backup or restore on a BackgroundWorker and drives the percentage bar of the
 * window that shows it. Backup or Restore sets WorkMode and starts the worker, and worker_DoWork
 * reads WorkMode to pick a branch; both branches report progress up to 80. When the worker ends,
 * an error is shown and the window closes. Otherwise, if less than three seconds have passed since
 * _startTime, a WinForms timer steps the bar on to 100 before closing, which keeps the window on
 * screen for about three seconds. _startTime and WorkMode are shared between the UI thread and the
 * worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using Microsoft.Win32;
using SystemOptimizer.Logic.Cleaner;
using intfs;
using System.Windows.Forms;
using System.Collections.ObjectModel;
using SystemOptimizer.Services;

namespace SystemOptimizer.ViewModel
{
    public class RegistryBackupWindowVM : ClosableVM
    {
        #region constructor
        public RegistryBackupWindowVM()
            : base()
        {
            // Every way this window ends (error, timer reaching 100, or slow work) goes through
            // this command.
            CloseCommand = new RelayCommand(() =>
            {
                OwnerWindow.Close();
            });
            // ProgressChanged and RunWorkerCompleted are raised through the synchronization
            // context captured by RunWorkerAsync, so when the work is started from the UI thread
            // they can set bound properties and show dialogs directly.
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
        }
        #endregion

        #region public fields
        #region WorkMode

        /// <summary>
        /// The <see cref="WorkMode" /> property's name.
        /// </summary>
        public const string WorkModePropertyName = "WorkMode";

        /// <summary>
        /// Read by worker_DoWork to choose the branch, so it must be set before RunWorkerAsync is
        /// called.
        /// </summary>
        private Mode _workMode;

        /// <summary>
        /// Sets and gets the WorkMode property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public Mode WorkMode
        {
            get
            {
                return _workMode;
            }

            set
            {

                _workMode = value;
                RaisePropertyChanged(WorkModePropertyName);
            }
        }
        #endregion

        #region Percents

        /// <summary>
        /// The <see cref="Percents" /> property's name.
        /// </summary>
        public const string PercentsPropertyName = "Percents";

        private int _percents;

        /// <summary>
        /// Sets and gets the Percents property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int Percents
        {
            get
            {
                return _percents;
            }

            set
            {
                _percents = value;
                // Keeps the text label in step with the number, e.g. 42 gives "42%".
                PercentsTitle = string.Format("{0}%",_percents);
                RaisePropertyChanged(PercentsPropertyName);
            }
        }
        #endregion

        #region PercentsTitle

        /// <summary>
        /// The <see cref="PercentsTitle" /> property's name.
        /// </summary>
        public const string PercentsTitlePropertyName = "PercentsTitle";

        private string _percentsTitle;

        /// <summary>
        /// Sets and gets the PercentsTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string PercentsTitle
        {
            get
            {
                return _percentsTitle;
            }

            set
            {

                _percentsTitle = value;
                RaisePropertyChanged(PercentsTitlePropertyName);
            }
        }
        #endregion

        #endregion

        #region public methods
        public void Backup()
        {
            WorkMode = Mode.Backup;
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// The collection travels as the worker argument, and worker_DoWork casts it back to the
        /// same type.
        /// </summary>
        public void Restore(ObservableCollection<RegistryBackupVM> registryBackups)
        {
            WorkMode = Mode.Restore;
            _worker.RunWorkerAsync(registryBackups);
        }
        #endregion
        #region private fields
        private BackgroundWorker _worker;
        /// <summary>
        /// Set at the start of worker_DoWork and read in worker_RunWorkerCompleted to measure how
        /// long the work took.
        /// </summary>
        private DateTime _startTime;
        #endregion
        #region private methods

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            Percents = e.ProgressPercentage;
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed backup or restore shows its error, and the window closes without moving
            // the bar on.
            if (e.Error != null)
            {
                new MessageBoxDialogService().ShowDialog((string)System.Windows.Application.Current.FindResource("RegistryBackupDialog_Title"),
                                                         e.Error.Message, OwnerWindow, MessageBoxWindowVM.MessageBoxButtons.Ok);
                CloseCommand.Execute(null);
                return;
            }

            // Milliseconds since the worker started; this decides whether the bar is stretched out
            // or the window closes at once.
            int inteval = (int)DateTime.Now.Subtract(_startTime).TotalMilliseconds;

            if (inteval < 3000)
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                // Splits the remaining time into ten ticks because, from the 80 the worker last
                // reported, timer_Tick needs nine steps of 2 to reach 98 and a tenth to reach 100.
                // For example, 1000 ms elapsed gives 2000 / 10 = 200 ms per tick. Math.Max keeps
                // the interval at least 1 when fewer than 10 ms remain, e.g. 2995 ms elapsed gives
                // 5 / 10 = 0.
                timer.Interval = Math.Max(1, (3000 - inteval) / 10);
                timer.Tick += timer_Tick;
                timer.Start();
            }
            else
            {
                CloseCommand.Execute(null);
            }
        }

        void timer_Tick(object sender, EventArgs e)
        {
            // The check is made before adding, so the bar lands exactly on 100 and never
            // overshoots it, e.g. 98 + 2 = 100 stops the timer, sets 100 and closes.
            if ((Percents + 2) >= 100)
            {
                System.Windows.Forms.Timer timer = (System.Windows.Forms.Timer)sender;
                timer.Stop();
                Percents = 100;
                CloseCommand.Execute(null);
            }
            else
            {
                Percents += 2;
            }
        }

        /// <summary>
        /// Runs on a pool thread; any exception thrown by either branch arrives in
        /// worker_RunWorkerCompleted as e.Error.
        /// </summary>
        void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            _startTime = DateTime.Now;
            if (WorkMode == Mode.Backup)
            {
                Backup(worker);
            }
            else
            {
                ObservableCollection<RegistryBackupVM> registryBackups = (ObservableCollection<RegistryBackupVM>)e.Argument;
                Restore(worker, registryBackups);
            }
        }

        /// <summary>
        /// Loads the checked backups, merges their registry values so that the newest backup wins
        /// for each Path and Name, and writes back only values that are missing now. Existing
        /// values are never overwritten. Progress moves from 1 to 80.
        /// </summary>
        private void Restore(BackgroundWorker worker, IEnumerable<RegistryBackupVM> backups)
        {
            worker.ReportProgress(1, null);
            // Deserialize runs on each checked backup; any backup whose RegistryBackup stays null
            // is skipped by the filter below.
            List<RegistryBackupVM> restoreBackups = backups.Where(x => x.IsChecked).ToList();
            foreach (RegistryBackupVM registryBackup in restoreBackups)
            {
                registryBackup.Deserialize();
            }
            worker.ReportProgress(10, null);
            List<ObjectForDelete> result = new List<ObjectForDelete>();
            // Backups are ordered newest first, so the first entry kept for a Path and Name pair
            // comes from the newest backup. For example, if an older and a newer backup both hold
            // value "a" under the same key, only the newer one is kept. Key entries are ignored
            // here, because Backup stores keys as the values beneath them.
            foreach (ObjectForDelete obj in restoreBackups.Where(x => x.RegistryBackup != null).OrderByDescending(x => x.BackupDate).Select(x => x.RegistryBackup).SelectMany(x => x.Issues))
            {
                if (obj.EType == EObjectType.otRegistryValue)
                    if (result.All(x => (x.Path != obj.Path) || (x.Name != obj.Name)))
                        result.Add(obj);
            }
            worker.ReportProgress(20, null);
            for (int index = 0; index < result.Count; index++)
            {
                ObjectForDelete item = result[index];
                string subKey = null;
                // GetRoot splits the full path into a root hive key, which is returned, and the
                // subkey path, which comes back through the out parameter.
                RegistryKey root = Cleaner.GetRoot(item.Path, out subKey);
                // The key is opened read-only here just to test what exists; CreateSubKey below
                // reopens it writable when a value must be written.
                RegistryKey createdRoot = root.OpenSubKey(subKey);

                // The value is written when the key is missing, when a named value is absent, or
                // when the default value (empty name) is unset and the backup holds one.
                if ((createdRoot == null) || ((item.Name != string.Empty) && !(createdRoot.GetValueNames().Contains(item.Name))) || ((item.Name == string.Empty) && (createdRoot.GetValue(item.Name) == null) && (item.RegistryValue != null)))
                {
                    createdRoot?.Close();
                    createdRoot = root.CreateSubKey(subKey);
                    createdRoot.SetValue(item.Name, item.RegistryValue, item.RegistryValueType);
                }
                createdRoot?.Close();
                // Maps the loop onto 20..80. For example, with 5 items, index 2 gives 20 + 60 ×
                // 0.4 = 44. The index never reaches Count, so 80 is reported after the loop.
                worker.ReportProgress((int)(20 + 60 * ((double)index / result.Count)));
            }
            worker.ReportProgress(80);
        }

        /// <summary>
        /// Scans the RegistryFixer, PrivacySweeper and DiskCleaner modules afresh and gathers every
        /// registry key or value marked CheckForDelete. Each key is expanded into the values stored
        /// under it, and the result is serialized as a new backup. Progress moves from 1 to 80.
        /// </summary>
        private static void Backup(BackgroundWorker worker)
        {
            worker.ReportProgress(1, null);
            RegistryBackup backup = new RegistryBackup();
            RegistryBackupVM backupVM = new RegistryBackupVM();
            ModuleInfo2 moduleInfo = new ModuleInfo2(ModuleType.RegistryFixer, true);
            List<CategoryListIssues> categoryListIssues = new List<CategoryListIssues>(moduleInfo.ListIssues);
            worker.ReportProgress(10, null);
            moduleInfo = new ModuleInfo2(ModuleType.PrivacySweeper, true);
            categoryListIssues.AddRange(moduleInfo.ListIssues);
            worker.ReportProgress(20, null);
            moduleInfo = new ModuleInfo2(ModuleType.DiskCleaner, true);
            categoryListIssues.AddRange(moduleInfo.ListIssues);
            worker.ReportProgress(30, null);
            backup.Date = DateTime.Now;
            backup.Issues = new List<ObjectForDelete>();
            List<ObjectForDelete> listObjects = categoryListIssues.SelectMany(x => x.ListObjectsForDelete).Where(x => (x.EType == EObjectType.otRegistryKey || x.EType == EObjectType.otRegistryValue) && x.CheckForDelete).ToList();
            worker.ReportProgress(35, null);
            for (int index = 0; index < listObjects.Count; index++)
            {
                ObjectForDelete obj = listObjects[index];
                // Values are stored as found. A key is turned into the values beneath it, because
                // Restore only rebuilds values; a key with no values anywhere under it adds
                // nothing.
                if (obj.EType == EObjectType.otRegistryValue)
                {
                    backup.Issues.Add(obj);
                }
                else
                {
                    string newKey = null;
                    // For key entries, Name is the key's own name, so the full key path is Path
                    // joined to Name.
                    RegistryKey root = Cleaner.GetRoot(string.Format("{0}\\{1}", obj.Path, obj.Name), out newKey);
                    // A key that is gone since the scan adds nothing.
                    using (RegistryKey createdKeys = root.OpenSubKey(newKey))
                    {
                        if (createdKeys != null)
                            backup.Issues.AddRange(ReadTrunk(createdKeys));
                    }
                }
                // Maps the loop onto 35..70; for example, index 3 of 6 gives 35 + 35 × 0.5 = 52.
                worker.ReportProgress((int)(35 + 35 * ((double)index / listObjects.Count)));
            }

            worker.ReportProgress(70);
            backupVM.RegistryBackup = backup;
            backupVM.Serialize();
            worker.ReportProgress(80);
        }

        /// <summary>
        /// Walks a key depth first, adding its own values, then recursing into each subkey. Each
        /// value records root.Name as its full key path together with its data and kind. A subkey
        /// that throws while being opened or read is skipped along with everything under it.
        /// </summary>
        private static List<ObjectForDelete> ReadTrunk(RegistryKey root)
        {
            List<ObjectForDelete> result = new List<ObjectForDelete>();
            foreach (string valueName in root.GetValueNames())
            {
                result.Add(new ObjectForDelete()
                {
                    CheckForDelete = true,
                    EType = EObjectType.otRegistryValue,
                    Name = valueName,
                    Path = root.Name,
                    RegistryValue = root.GetValue(valueName),
                    RegistryValueType = root.GetValueKind(valueName)
                });
            }
            foreach (string key in root.GetSubKeyNames())
            {
                try
                {
                    using (RegistryKey createdKey = root.OpenSubKey(key))
                        result.AddRange(ReadTrunk(createdKey));
                }
                catch
                { }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Selects the branch that worker_DoWork takes.
        /// </summary>
        public enum Mode
        {
            Backup,
            Restore
        }
    }
}
