using System;
using GalaSoft.MvvmLight;
using intfs;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SystemOptimizer.Helpers;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Live scan state: the current module's title and icon, the current operation, and the module
    /// and total progress.
    /// </summary>
    public class ScanProcessVM : ViewModelBase
    {
        #region CurrentModuleTitle

        /// <summary>
        /// The <see cref="CurrentModuleTitle" /> property's name.
        /// </summary>
        public const string CurrentModuleTitlePropertyName = "CurrentModuleTitle";

        private string _currentModuleTitle;

        /// <summary>
        /// Sets and gets the CurrentModuleTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CurrentModuleTitle
        {
            get
            {
                return _currentModuleTitle;
            }

            set
            {
                _currentModuleTitle = value;
                RaisePropertyChanged(CurrentModuleTitlePropertyName);
            }
        }

        #endregion

        #region CurrentOperatonTitle

        /// <summary>
        /// The <see cref="CurrentOperatonTitle" /> property's name.
        /// </summary>
        public const string CurrentOperatonTitlePropertyName = "CurrentOperatonTitle";

        private string _currentOperatonTitle;

        /// <summary>
        /// Sets and gets the CurrentOperatonTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string CurrentOperatonTitle
        {
            get
            {
                return _currentOperatonTitle;
            }

            set
            {
                _currentOperatonTitle = value;
                RaisePropertyChanged(CurrentOperatonTitlePropertyName);
            }
        }

        #endregion

        #region CurrentModuleIcon

        /// <summary>
        /// The <see cref="CurrentModuleIcon" /> property's name.
        /// </summary>
        public const string CurrentModuleIconPropertyName = "CurrentModuleIcon";

        private ImageSource _currentModuleIcon = null;

        /// <summary>
        /// Sets and gets the CurrentModuleIcon property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public ImageSource CurrentModuleIcon
        {
            get
            {
                return _currentModuleIcon;
            }

            set
            {
                _currentModuleIcon = value;
                if (_currentModuleIcon != null)
                {
                    // The image is frozen so that bindings on other threads can use it, and so WPF
                    // skips change tracking.
                    _currentModuleIcon.Freeze();
                }
                RaisePropertyChanged(CurrentModuleIconPropertyName);
            }
        }

        #endregion

        #region CurrentModuleType

        /// <summary>
        /// Has no change notification of its own. Setting it updates the icon and title through
        /// setModuleData.
        /// </summary>
        private ModuleType _currentModuleType = ModuleType.None;

        /// <summary>
        /// Sets and gets the CurrentModuleType property.
        /// </summary>
        public ModuleType CurrentModuleType
        {
            get
            {
                return _currentModuleType;
            }

            set
            {
                _currentModuleType = value;
                setModuleData();
            }
        }

        #endregion

        #region TotalProgress

        /// <summary>
        /// The <see cref="TotalProgress" /> property's name.
        /// </summary>
        public const string TotalProgressPropertyName = "TotalProgress";

        private int _totalProgress = 0;

        /// <summary>
        /// Sets and gets the TotalProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int TotalProgress
        {
            get
            {
                return _totalProgress;
            }

            set
            {
                _totalProgress = value;
                RaisePropertyChanged(TotalProgressPropertyName);
            }
        }

        #endregion

        #region ModuleProgress

        /// <summary>
        /// The <see cref="ModuleProgress" /> property's name.
        /// </summary>
        public const string ModuleProgressPropertyName = "ModuleProgress";

        private int _moduleProgress = 0;

        /// <summary>
        /// Sets and gets the ModuleProgress property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public int ModuleProgress
        {
            get
            {
                return _moduleProgress;
            }

            set
            {
                _moduleProgress = value;
                RaisePropertyChanged(ModuleProgressPropertyName);
            }
        }

        #endregion

        #region private fields
        readonly string _registryCleanerIconUri = "pack://application:,,,/Resources/img/registry-cleaner-icon.png";
        readonly string _diskCleanerIconUri = "pack://application:,,,/Resources/img/disk-cleaner-icon.png";
        readonly string _privacySweeperIconUri = "pack://application:,,,/Resources/img/privacy-sweeper-icon.png";
        #endregion
        #region private methods
        /// <summary>
        /// Maps the module to its packed icon resource. Default, or any unlisted type, clears the
        /// icon. The title is updated in every case.
        /// </summary>
        private void setModuleData()
        {
            string moduleIconUri = string.Empty;
            switch (CurrentModuleType)
            {
                case ModuleType.RegistryFixer:
                    moduleIconUri = _registryCleanerIconUri;
                    break;
                case ModuleType.DiskCleaner:
                    moduleIconUri = _diskCleanerIconUri;
                    break;
                case ModuleType.PrivacySweeper:
                    moduleIconUri = _privacySweeperIconUri;
                    break;
                case ModuleType.None:
                    break;
            }
            if (string.IsNullOrEmpty(moduleIconUri))
            {
                CurrentModuleIcon = null;
            }
            else
            {
                CurrentModuleIcon = new BitmapImage(new Uri(moduleIconUri));
            }
            CurrentModuleTitle = ModuleInfoHelper.GetModuleName(CurrentModuleType);
        }
        #endregion
    }
}
