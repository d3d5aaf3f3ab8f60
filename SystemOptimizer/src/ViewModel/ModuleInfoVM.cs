/*
 * Models one optimizer module for the main window: title, version, image, issue count, last-scan
 * text and a tri-state check box kept in step with its categories. Checking the module pushes the
 * value down to every category, while checking a category recomputes the module as true, false or
 * null. A _checkingProcess flag keeps the two directions from feeding back into each other. Both
 * directions are skipped while ReportWindowService reports an init process.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using intfs;
using SystemOptimizer.Contracts;
using System.Globalization;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Logic;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;

namespace SystemOptimizer.ViewModel
{
    public class ModuleInfoVM : ViewModelBase, ICanBeChecked
    {
        /// <summary>
        /// Each instance has its own ReportDialogService for the default IssuesVM; callers may
        /// replace Issues afterwards.
        /// </summary>
        ReportDialogService _reportDialogService = new ReportDialogService();
        public ModuleInfoVM(ModuleType moduleType)
        {
            Id = Guid.NewGuid();
            ModuleType = moduleType;

            Issues = new IssuesVM(_reportDialogService, ModuleType);
            // Assigning through the setter hooks the empty collection, and UpdateChecked then sets
            // IsChecked to true, since All is true on an empty sequence, unless an init process is
            // running. The constructor subscribes to its own PropertyChanged only afterwards, so
            // nothing is pushed down.
            Categories = new ObservableCollection<CategoryInfoVM>();

            LastScanNeverIconVisibility = Visibility.Collapsed;
            PropertyChanged += ModuleInfoVM_PropertyChanged;
        }

        /// <summary>
        /// Pushes a definite module value to every category; null, meaning mixed, leaves categories
        /// as they are. While the flag is set, each category's change returns early from
        /// UpdateChecked instead of recomputing the module mid-loop.
        /// </summary>
        void ModuleInfoVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" && !_checkingProcess && !ReportWindowService.GetInstance().IsInitProcess)
            {
                _checkingProcess = true;
                if (IsChecked != null)
                {
                    foreach (CategoryInfoVM categoryInfoVM in Categories)
                    {
                        categoryInfoVM.IsChecked = IsChecked.Value;
                    }
                }
                _checkingProcess = false;
            }
        }

        #region Properties
        private string _imageUrl;
        public ModuleType ModuleType { get; set; }

        int _issuesFound;

        bool? _isChecked;
        DateTime _lastScan;

        private string _moduleVersion;
        private string _title;
        private string _lastScanDateText;

        private IssuesVM _issues;

        private Visibility _lastScanNeverIconVisibility;

        private ObservableCollection<CategoryInfoVM> _categories;

        /// <summary>
        /// True while one direction of check synchronization runs, so the other direction's handler
        /// does nothing.
        /// </summary>
        private bool _checkingProcess;

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
                // Selecting a module that has categories broadcasts a null CategoryInfoVM through
                // the default Messenger.
                if (IsSelected && Categories.Count > 0)
                {
                    Messenger.Default.Send(new GenericMessage<CategoryInfoVM>(null));
                }
            }
        }

        public ObservableCollection<CategoryInfoVM> Categories
        {
            get
            {
                return _categories;
            }
            // Hooks every category in the new collection, plus later additions and removals, then
            // recomputes IsChecked.
            set
            {
                _categories = value;
                foreach (var category in _categories)
                {
                    category.PropertyChanged += categoryInfoVm_PropertyChanged;
                }
                _categories.CollectionChanged += _categories_CollectionChanged;
                UpdateChecked();
            }
        }

        /// <summary>
        /// Added categories are hooked and removed ones unhooked, so only current members drive the
        /// module state, which is then recomputed.
        /// </summary>
        void _categories_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (CategoryInfoVM categoryInfo in e.NewItems)
                {
                    categoryInfo.PropertyChanged += categoryInfoVm_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (CategoryInfoVM categoryInfo in e.OldItems)
                {
                    categoryInfo.PropertyChanged -= categoryInfoVm_PropertyChanged;
                }
            }           
            UpdateChecked();
        }

        void categoryInfoVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
            {
                UpdateChecked();
            }
        }

        /// <summary>
        /// Example: categories true, true, false give null; all true gives true; all false gives
        /// false. Skipped while either guard is set.
        /// </summary>
        private void UpdateChecked()
        {
            if (!_checkingProcess && !ReportWindowService.GetInstance().IsInitProcess)
            {
                _checkingProcess = true;
                if (_categories.All(x => x.IsChecked == true))
                {
                    IsChecked = true;
                }
                else if (_categories.All(x => x.IsChecked == false))
                {
                    IsChecked = false;
                }
                else
                {
                    IsChecked = null;
                }
                _checkingProcess = false;
            }
        }

        public int FoundIssuesCount
        {
            get
            {
                return _issuesFound;
            }
            set
            {
                // Also copies the count into Issues, which must already be set.
                _issuesFound = value;
                Issues.FoundIssuesCount = value;
                RaisePropertyChanged(() => FoundIssuesCount);
            }
        }

        public Guid Id { get; set; }

        public bool? IsChecked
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

        /// <summary>
        /// Through ICanBeChecked, the mixed state reads as false, and a set always stores a
        /// definite value, which the PropertyChanged handler then pushes to all categories.
        /// </summary>
        bool ICanBeChecked.IsChecked
        {
            get { return IsChecked ?? false; }
            set { this.IsChecked = value; }
        }

        public IssuesVM Issues
        {
            get
            {
                return _issues;
            }
            set
            {
                _issues = value;
                RaisePropertyChanged(() => Issues);
            }
        }

        public DateTime LastScan
        {
            get
            {
                return _lastScan;
            }
            set
            {
                _lastScan = value;
                // The text depends on ModuleHealth.State, not on the date. Unknown shows the
                // MainWindow_LastScanNeverLabel resource and its icon; any other state shows value
                // as a short date in the current culture. ModuleHealth must be set before LastScan
                // is assigned.
                if (ModuleHealth.State == PCHealthState.Unknown)
                {
                    LastScanDateText = (string)Application.Current.FindResource("MainWindow_LastScanNeverLabel");
                    LastScanNeverIconVisibility = Visibility.Visible;
                }
                else
                {
                    LastScanDateText = String.Format(CultureInfo.CurrentCulture, "{0}", value.ToShortDateString());
                    LastScanNeverIconVisibility = Visibility.Collapsed;
                }
            }
        }

        public Visibility LastScanNeverIconVisibility
        {
            get
            {
                return _lastScanNeverIconVisibility;
            }
            set
            {
                _lastScanNeverIconVisibility = value;
                RaisePropertyChanged(() => LastScanNeverIconVisibility);
            }
        }

        public string LastScanDateText
        {
            get
            {
                return _lastScanDateText;
            }
            set
            {
                _lastScanDateText = value; RaisePropertyChanged(() => LastScanDateText);
            }
        }
        public PCHealthVM ModuleHealth { get; set; }

        public string ModuleVersion
        {
            get
            {
                return _moduleVersion;
            }
            set
            {
                _moduleVersion = value;
                RaisePropertyChanged(() => ModuleVersion);
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string ImageUrl
        {
            get
            {
                return _imageUrl;
            }
            set
            {
                _imageUrl = value;
                RaisePropertyChanged(() => ImageUrl);
            }
        }

        private bool _isSelected;
        #endregion
    }
}
