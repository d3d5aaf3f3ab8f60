/*
 * Holds the cleanup options for one module as a list of titled checkboxes tagged with a
 * ModuleType. UpdateData and SaveData pass the whole view model to static methods of
 * ModuleSettingsService, which fill Properties or persist it. DiskCleanerSettingsVM only fixes the
 * module type.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using intfs;
using Controllers = SystemOptimizer.Services.Controllers.Settings;
using CollectionChangedEventArgs = System.Collections.Specialized.NotifyCollectionChangedEventArgs;
using PropertyChangedEventArgs = System.ComponentModel.PropertyChangedEventArgs;

namespace SystemOptimizer.ViewModel.Settings
{
    /// <summary>
    /// Cleanup options for a single module, shown as a list of checkable entries. Loading and
    /// saving are handled by ModuleSettingsService.
    /// </summary>
    public class ModuleSettingsVM : ViewModelBase, IPersistentVM
    {
        public ModuleSettingsVM(ModuleType moduleType)
        {
            // Starts empty so the service can add items to it. Replacing the collection through
            // the public setter raises no change notification.
            Properties = new ObservableCollection<ModuleSettingsItemInfo>();
            ModuleType = moduleType;
        }

        public ObservableCollection<ModuleSettingsItemInfo> Properties { get; set; }

        public ModuleType ModuleType { get; set; }

        /// <summary>
        /// Virtual, so a subclass can replace loading or saving for its module.
        /// </summary>
        public virtual void UpdateData() { Controllers.ModuleSettingsService.FillModuleVM(this); }

        public virtual void SaveData() { Controllers.ModuleSettingsService.SaveModuleSettings(this); }
    }

    /// <summary>
    /// Module settings fixed to the drive cleaner.
    /// </summary>
    public class DiskCleanerSettingsVM : ModuleSettingsVM
    {
        public DiskCleanerSettingsVM() : base(ModuleType.DiskCleaner) { }
    }

    public class ModuleSettingsItemInfo : ViewModelBase
    {
        /// <summary>
        /// Leaves the title null and the option unchecked until they are assigned.
        /// </summary>
        public ModuleSettingsItemInfo() { }

        public ModuleSettingsItemInfo(String optionName, Boolean isChecked)
        {
            PropertyTitle = optionName;
            IsChecked = isChecked;
        }

        private String _propertyTitle;
        public String PropertyTitle 
        {
            get { return _propertyTitle; }
            set 
            {
                _propertyTitle = value;
                RaisePropertyChanged(() => PropertyTitle);
            }
        }

        private Boolean _isChecked;
        public Boolean IsChecked 
        {
            get { return _isChecked; }
            set
            {
                // Notification is raised on every assignment, even when the value is unchanged.
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }
    }
}
