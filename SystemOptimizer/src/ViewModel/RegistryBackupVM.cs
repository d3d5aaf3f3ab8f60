/*
 * Wraps one registry backup file for display and selection, and defines the serializable record of
 * what the backup holds: a date and a list of issues. The path constructor accepts a file only if
 * it has the ".sob" extension and PathToDate yields a date. Otherwise FilePath is not assigned
 * here, and callers use that to skip the file. Setting RegistryBackup copies its Date into
 * BackupDate, which refreshes BackupDateTitle, so Deserialize updates both display properties.
 * Serialize derives the target path from BackupDate before writing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using intfs;
using GalaSoft.MvvmLight.Command;
using System.Linq.Expressions;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// ВМ для резервной копии реестра
    /// </summary>
    public class RegistryBackupVM : SerializableVM<RegistryBackup>
    {

        private DateTime _backupDate;
        private string _backupDateTitle;
        private bool _isChecked;
        private RegistryBackup _registryBackup;

        public RegistryBackupVM()
        { 
        }

        public RegistryBackupVM(string path)
        {
            // Both tests must pass; a path with another extension, or one PathToDate cannot turn
            // into a date, leaves BackupDate and FilePath untouched.
            if (PathToDate(path) != null && Path.GetExtension(path) == ".sob")
            {
                BackupDate = PathToDate(path).Value;
                FilePath = path;
            }
        }
        
        public DateTime BackupDate
        {
            get
            {
                return _backupDate;
            }
            set
            {
                _backupDate = value;
                RaisePropertyChanged(() => BackupDate);
                // The title is rebuilt on every set, after BackupDate's own notification, so the
                // two never disagree; its format follows the current culture's short date and time
                // patterns.
                BackupDateTitle = String.Format(CultureInfo.CurrentCulture, "{0} {1}", value.ToShortDateString(), value.ToShortTimeString());
            }
        }

        public string BackupDateTitle
        {
            get
            {
                return _backupDateTitle;
            }
            set
            {
                _backupDateTitle = value;
                RaisePropertyChanged(() => BackupDateTitle);
            }
        }

        public bool IsChecked 
        {
            get
            {
                return _isChecked;
            }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public RegistryBackup RegistryBackup
        {
            get
            {
                return _registryBackup;
            }
            set
            {
                _registryBackup = value;
                // Assigning null keeps the previous BackupDate instead of resetting it.
                if (_registryBackup != null)
                {
                    BackupDate = _registryBackup.Date;
                }
            }
        }

        public void Serialize()
        {
            // The write target is recomputed from the current BackupDate, not taken from the path
            // the object was loaded from.
            FilePath = DateToPath(BackupDate, "sob");
            Serialize(FilePath, RegistryBackup);
        }

        public void Deserialize()
        {
            RegistryBackup = Deserialize(FilePath);
        }

        protected override string FolderPath
        {
            get
            {
                // LoadData in the settings view model builds this same folder path on its own, so
                // the two must be changed together.
                return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\Backups";
            }
        }
    }

    /// <summary>
    /// Класс, содержащий "проблемы" в реестре(т.е. ключи и значения)
    /// </summary>
    [Serializable]
    public class RegistryBackup
    {
        public DateTime Date { get; set; }

        public List<ObjectForDelete> Issues { get; set; }
    }
}
