/*
 * Backs the settings page that lists registry backups, groups them by month and keeps three levels
 * of check state consistent: each backup, each month key, and the select-all/deselect-all pair.
 * LoadData fills RegistryBackups from the Backups folder, and every change to that collection
 * rebuilds GroupedBackups with fresh keys. Check changes travel through PropertyChanged handlers.
 * The shared _selectingProcess flag marks a bulk change in progress so that handlers fired by it
 * do not cascade back. Restore and Remove run only while some backup is checked. Restore hands the
 * collection to a dialog view model; Remove asks for confirmation, then drops checked items and
 * calls their Remove.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using System.Windows.Forms;
using System.Collections.ObjectModel;
using SystemOptimizer.ViewModel;
using SystemOptimizer.Services;

namespace SystemOptimizer.ViewModel.Settings
{
    public class RegistryBackupSettingsVM : GalaSoft.MvvmLight.ViewModelBase, IPersistentVM
    {
        public RegistryBackupSettingsVM()
        {
            RegistryBackups = new ObservableCollection<RegistryBackupVM>();
            RegistryBackups.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(onRegistryBackupsCollectionChanged);
            // Both commands share one predicate; with no backups loaded, Any is false and both
            // stay disabled.
            Restore = new RelayCommand(restoreBackups, () => RegistryBackups.Any(x => x.IsChecked));
            Remove = new RelayCommand(removeBackups, () => RegistryBackups.Any(x => x.IsChecked));
            this.PropertyChanged += new PropertyChangedEventHandler(RegistryBackupSettingsVM_PropertyChanged);
        }

        private void RegistryBackupSettingsVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectAllChecked")
            {
                // Only turning the box on acts; the flag is raised first so the per-item and
                // per-key handlers ignore the events this loop fires, and clearing
                // DeselectAllChecked inside it keeps that branch inert.
                if (!_selectingProcess && SelectAllChecked)
                {
                    _selectingProcess = true;
                    foreach (var group in GroupedBackups)
                    {
                        group.Key.IsChecked = true;
                        foreach (var backup in group.Value)
                        {
                            backup.IsChecked = true;
                        }
                    }
                    DeselectAllChecked = false;
                    _selectingProcess = false;
                }
            }
            else if (e.PropertyName == "DeselectAllChecked" && !_selectingProcess && DeselectAllChecked)
            {
                _selectingProcess = true;
                foreach (var group in GroupedBackups)
                {
                    group.Key.IsChecked = false;
                    foreach (var backup in group.Value)
                    {
                        backup.IsChecked = false;
                    }
                }
                // Mirror of the select-all branch: every key and backup is unchecked, then the
                // opposite box is cleared while the flag still blocks feedback.
                SelectAllChecked = false;
                _selectingProcess = false;
            }
        }

        public ObservableCollection<RegistryBackupVM> RegistryBackups { get; set; }
        /// <summary>
        /// Replaced wholesale on each collection change, so any reference held to an earlier key or
        /// group goes stale.
        /// </summary>
        public Dictionary<BackupsGroupKey, ObservableCollection<RegistryBackupVM>> GroupedBackups { get; set; }

        /// <summary>
        /// _selectingProcess is set for the duration of a bulk update, and each handler checks it
        /// to avoid reacting to its own changes.
        /// </summary>
        private bool _deselectAllChecked, _selectAllChecked, _selectingProcess;
        public bool SelectAllChecked 
        {
            get
            {
                return _selectAllChecked;
            }
            set
            {
                _selectAllChecked = value;
                RaisePropertyChanged(() => SelectAllChecked);
            }
        }
        
        public bool DeselectAllChecked 
        {
            get
            {
                return _deselectAllChecked;
            }
            set
            {
                _deselectAllChecked = value;
                RaisePropertyChanged(() => DeselectAllChecked);
            }
        }

        public ICommand Restore { get; set; }
        public ICommand Remove { get; set; }

        public Window OwnerWindow { get; set; }

        public void UpdateData()
        {
        }

        public void SaveData()
        {
        }

        public void LoadData()
        {
            RegistryBackups.Clear();
            // A missing folder leaves the list empty; files the RegistryBackupVM constructor
            // rejects have no FilePath and are skipped.
            string dir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Backups";
            if (Directory.Exists(dir))
            {
                foreach (var backupPath in Directory.GetFiles(dir))
                {
                    RegistryBackupVM backup = new RegistryBackupVM(backupPath);                    
                    if (backup.FilePath != null)
                    {
                        // Each Add fires the collection-changed handler, so the groups are rebuilt
                        // once per accepted file.
                        RegistryBackups.Add(backup);
                        backup.PropertyChanged += new PropertyChangedEventHandler(backup_PropertyChanged);
                    }
                }
            }
        }

        void backup_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "IsChecked" && !_selectingProcess)
            {
                // Example: with three backups and two checked, neither All holds, so both global
                // boxes end up false.
                if(RegistryBackups.All(x => x.IsChecked))
                {
                    SelectAllChecked = true;
                    DeselectAllChecked = false;
                }
                else if (RegistryBackups.All(x => !x.IsChecked))
                {
                    SelectAllChecked = false;
                    DeselectAllChecked = true;
                }
                else
                {
                    SelectAllChecked = false;
                    DeselectAllChecked = false;
                }

                // After the global boxes, the sender's month key is set: true if all of its group
                // is checked, false if none is, null if mixed (two of three checked gives null).
                var item = GroupedBackups.FirstOrDefault(x => x.Value.Any(y => y == (RegistryBackupVM)sender));                

                if(item.Value.All(x => x.IsChecked))
                {
                    item.Key.IsChecked = true;
                }
                else if(item.Value.All(x => !x.IsChecked))
                {
                    item.Key.IsChecked = false;
                }
                else
                {
                    item.Key.IsChecked = null;
                }
            }
        }

        private void onRegistryBackupsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {            
            // Backups are grouped by month and year, newest first. Each key is named by the
            // current UI culture's month name followed by the year and starts unchecked, whatever
            // its backups' states are.
            GroupedBackups =
                (from x in RegistryBackups
                 group x by new { x.BackupDate.Month, x.BackupDate.Year } into xs
                 orderby xs.Key.Year descending, xs.Key.Month descending
                 select xs)
                 .ToDictionary(key => new BackupsGroupKey { IsChecked = false, Name = String.Format("{0} {1}", CultureInfo.CurrentUICulture.DateTimeFormat.GetMonthName(key.Key.Month), key.Key.Year) }, val => new ObservableCollection<RegistryBackupVM>(val.ToList()));

            foreach (var item in GroupedBackups)
            {
                // The keys are new objects, so the handler must be attached again after every
                // rebuild.
                item.Key.PropertyChanged += new PropertyChangedEventHandler(Key_PropertyChanged);
            }

            RaisePropertyChanged(() => GroupedBackups);
        }

        private void Key_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" && !_selectingProcess)
            {                
                _selectingProcess = true;
                BackupsGroupKey key = (BackupsGroupKey)sender;
                KeyValuePair<BackupsGroupKey, ObservableCollection<RegistryBackupVM>> group = GroupedBackups.First(x => x.Key == key);

                // A null key means mixed, as set by backup_PropertyChanged, which fires this
                // handler without the flag raised; skipping null stops that indeterminate state
                // from overwriting the backups' own checks.
                if (key.IsChecked != null)
                {
                    foreach (var item in group.Value)
                    {
                        item.IsChecked = key.IsChecked.Value;
                    }
                }

                // A group change can complete or empty the whole selection, so the global boxes
                // are recomputed the same way as in backup_PropertyChanged.
                if (RegistryBackups.All(x => x.IsChecked))
                {
                    SelectAllChecked = true;
                    DeselectAllChecked = false;
                }
                else if (RegistryBackups.All(x => !x.IsChecked))
                {
                    SelectAllChecked = false;
                    DeselectAllChecked = true;
                }
                else
                {
                    SelectAllChecked = false;
                    DeselectAllChecked = false;
                }
                _selectingProcess = false;
            }            
        }

        private void restoreBackups()
        {
            RegistryBackupWindowVM vm = new RegistryBackupWindowVM();
            vm.ParentWindow = OwnerWindow;
            RegistryBackupDialogService dialogService = new RegistryBackupDialogService();
            // The whole collection is passed, checked or not, before the dialog is shown.
            vm.Restore(RegistryBackups);
            dialogService.ShowDialog(vm);
        }

        private void removeBackups()
        {
            MessageBoxDialogService message = new MessageBoxDialogService();
            var result = message.ShowDialog((string)System.Windows.Application.Current.FindResource("CommonResources_FileDeletingDialogTitle"), (string)System.Windows.Application.Current.FindResource("SettingsWindow_BackupDeletingReguest"), OwnerWindow, MessageBoxWindowVM.MessageBoxButtons.YesNo);
            // The result is nullable; both false and null leave the backups in place.
            if (result == true)
            {
                // The snapshot is needed because removing from RegistryBackups while enumerating
                // the Where query would throw; each removal also rebuilds the groups with
                // unchecked keys.
                List<RegistryBackupVM> backups = RegistryBackups.Where(x => x.IsChecked).ToList();
                foreach (var backup in backups)
                {
                    RegistryBackups.Remove(backup);
                    backup.Remove();
                }                
            }
        }
    }
}
