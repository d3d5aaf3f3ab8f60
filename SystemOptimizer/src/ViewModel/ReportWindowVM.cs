/*
 * Backs the detailed scan report window. It holds the module list and a single selected category,
 * and offers commands to start cleaning or to close. ReportWindowService fills the window once it
 * has loaded and saves it before it closes. Categories announce their selection through the
 * default Messenger; this view model clears IsSelected on the category selected before, so only
 * one stays selected. Closing records an analytics event with value 2 when the window closes so
 * cleaning can start, and 1 otherwise.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using GalaSoft.MvvmLight.Messaging;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;
using SystemOptimizer.Services.Controllers;
using intfs;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace SystemOptimizer.ViewModel
{
    public class ReportWindowVM : ClosableVM
    {
        #region constructor

        public ReportWindowVM(ModuleType selectedModule)
            : base()
        {
            _selectedModule = selectedModule;
            // RunCleaner is enabled only while no PCHealth action is running and at least one
            // module is checked or partly checked (IsChecked null). The lambda runs only when
            // CanExecute is queried, so Modules is set by then.
            RunCleaner = new RelayCommand(onRunCleaner, () => (App.MainWindowVm.PCHealth.CurrentAction == OptimizerAction.None) && Modules.Any(x => ((x.IsChecked == null) || (bool)x.IsChecked)));
            StaySlow = new RelayCommand(onStaySlow);
            CloseCommand = new RelayCommand(() => onClose());
            Modules = new ObservableCollection<ModuleInfoVM>();
            // The default Messenger keeps this instance registered as a recipient of category
            // selection messages.
            Messenger.Default.Register<GenericMessage<CategoryInfoVM>>(this, categorySelectionChanged);
        }

        #endregion

        #region Modules

        public ObservableCollection<ModuleInfoVM> Modules { get; set; }

        #endregion

        #region RunCleaner

        public virtual ICommand RunCleaner { get; protected set; }

        #endregion

        #region SelectedCategory

        /// <summary>
        /// The <see cref="SelectedCategory" /> property's name.
        /// </summary>
        public const string SelectedCategoryPropertyName = "SelectedCategory";

        private CategoryInfoVM _selectedCategory = null;

        /// <summary>
        /// Sets and gets the SelectedCategory property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public CategoryInfoVM SelectedCategory
        {
            get
            {
                return _selectedCategory;
            }

            set
            {

                _selectedCategory = value;
                RaisePropertyChanged(SelectedCategoryPropertyName);
            }
        }

        #endregion

        #region StaySlow

        public virtual ICommand StaySlow { get; protected set; }

        #endregion

        #region private fields

        private ModuleType _selectedModule;

        #endregion

        #region private methods

        /// <summary>
        /// Nothing happens when the same category is announced again, so a repeated message cannot
        /// clear the selection it just made.
        /// </summary>
        private void categorySelectionChanged(GenericMessage<CategoryInfoVM> obj)
        {
            if (SelectedCategory != obj.Content)
            {
                if (SelectedCategory != null)
                {
                    SelectedCategory.IsSelected = false;
                }
                SelectedCategory = obj.Content;
            }
        }

        protected override void OnWindowLoaded(RoutedEventArgs args)
        {
            base.OnWindowLoaded(args);
            Analytics.AddEvent(EventTypes.DetailedStatsDialogShown, 0);
            ReportWindowService.GetInstance().FillWindow(this);
        }

        private void onClose(bool becauseClean = false)
        {
            ReportWindowService.GetInstance().SaveWindow(this);
            if (becauseClean)
                Analytics.AddEvent(EventTypes.DetailedStatsDialogClosed, 2);
            else
                Analytics.AddEvent(EventTypes.DetailedStatsDialogClosed, 1);
            OwnerWindow.Close();
        }
        /// <summary>
        /// Closes a parent window unless it is the main window, saves this window, closes with
        /// analytics value 2, and only then opens the clean window.
        /// </summary>
        private void onRunCleaner()
        {
            if ((ParentWindow != null) && (ParentWindow != App.MainWindowVm.OwnerWindow))
            {
                ParentWindow.Close();
            }
            ReportWindowService.GetInstance().SaveWindow(this);
            onClose(true);            
            App.MainWindowVm.PCHealth.ShowCleanWindow(null);
        }

        private void onStaySlow()
        {
            onClose();
        }

        /// <summary>
        /// Select module
        /// </summary>
        public void SelectModule()
        {
            // Selects the first category of the module matching the constructor's module type,
            // falling back to the first module. It requires that module to have at least one
            // category; an empty Modules list leaves the selection unchanged.
            if (Modules.Count > 0)
            {
                ModuleInfoVM selectedModuleVm = null;               
                foreach(var item in Modules)
                {
                    if (item.ModuleType == _selectedModule)
                    {
                        selectedModuleVm = item;
                        break;
                    }
                }
                if (selectedModuleVm == null)
                {
                    selectedModuleVm = Modules[0];
                }
                selectedModuleVm.Categories[0].IsSelected = true;
                SelectedCategory = selectedModuleVm.Categories[0];
            }
        }
        #endregion
    }
}
