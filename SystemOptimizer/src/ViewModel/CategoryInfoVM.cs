/*
 * Represents one category of issues whose three-state check box stays in step with its
 * IssueObjectVM items. Checking the category pushes a definite value down to every issue. A change
 * to any issue's IsChecked, or to the collection, recomputes the category as true, false or null
 * (mixed). _checkingProcess keeps the two directions from re-triggering each other, and both are
 * skipped while ReportWindowService reports IsInitProcess. Selecting the category broadcasts it
 * through the MVVM Light messenger.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using GalaSoft.MvvmLight.Messaging;
using SystemOptimizer.Contracts;
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;

namespace SystemOptimizer.ViewModel
{
    public class CategoryInfoVM : ViewModelBase, ICanBeChecked, ISelectable
    {
        private bool? _isChecked;
        private bool _isSelected;
        private ObservableCollection<IssueObjectVM> _issues;
        private int _issuesCount;
        private String _title;
        #region checking
        /// <summary>
        /// True while either propagation direction runs, so the IsChecked changes it makes are not
        /// propagated back.
        /// </summary>
        private Boolean _checkingProcess = false;

        void CategoryInfoVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked" && !_checkingProcess)
            {
                // While the report is initialising, individual issue states are left untouched.
                if (ReportWindowService.GetInstance().IsInitProcess)
                    return;
                _checkingProcess = true;
                // A mixed (null) state is never pushed down; only true or false changes the
                // issues.
                if (IsChecked != null)
                    foreach (IssueObjectVM x in Issues)
                    {
                        x.IsChecked = IsChecked.Value;
                    }
                _checkingProcess = false;
            }
        }

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        bool ICanBeChecked.IsChecked
        {
            // Through the interface, the mixed state reads as false.
            get { return IsChecked ?? false; }
            set { IsChecked = value; }
        }

        #endregion
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);

                // Only selecting sends the message; deselecting is silent.
                if (IsSelected)
                    Messenger.Default.Send(new GenericMessage<CategoryInfoVM>(this));
            }
        }

        public ObservableCollection<IssueObjectVM> Issues
        {
            get { return _issues; }
            set
            {
                _issues = value;
                RaisePropertyChanged(() => Issues);

                // value must not be null, since Count and the subscriptions below dereference it.
                IssuesCount = value.Count;

                foreach (var vm in _issues)
                {
                    vm.PropertyChanged += issueObjectVm_PropertyChanged;
                }

                _issues.CollectionChanged += _issues_CollectionChanged;

                UpdateChecked();
            }
        }

        void _issues_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps item subscriptions matched to membership, so added issues affect the category
            // state and removed ones stop doing so.
            if (e.NewItems != null)
                foreach (var o in e.NewItems)
                {
                    ((IssueObjectVM)o).PropertyChanged += issueObjectVm_PropertyChanged;
                }
            if (e.OldItems != null)
                foreach (var o in e.OldItems)
                {
                    ((IssueObjectVM)o).PropertyChanged -= issueObjectVm_PropertyChanged;
                }
            UpdateChecked();
        }

        void issueObjectVm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsChecked")
                UpdateChecked();
        }
        private void UpdateChecked()
        {
            if (_checkingProcess || ReportWindowService.GetInstance().IsInitProcess)
                return;
            _checkingProcess = true;
            // All is true on an empty collection, so a category with no issues becomes checked.
            // Issue states {true, false} give null; {false, false} give false.
            if (_issues.All(x => x.IsChecked))
                IsChecked = true;
            else if (_issues.All(x => !x.IsChecked))
                IsChecked = false;
            else
                IsChecked = null;
            _checkingProcess = false;
        }

        public int IssuesCount
        {
            get { return _issuesCount; }
            set
            {
                _issuesCount = value;
                RaisePropertyChanged(()=>IssuesCount);
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public virtual ICommand TryChangeSelection { get; protected set; }

        public CategoryInfoVM()
        {
            // The command is disabled while the category is already selected.
            TryChangeSelection = new RelayCommand(onSelectionChangeAttempt, () => !IsSelected);

            // Issues is assigned before PropertyChanged is hooked. The initial IsChecked computed
            // here is therefore not pushed down to the issues.
            Issues = new ObservableCollection<IssueObjectVM>();
            PropertyChanged += CategoryInfoVM_PropertyChanged;
        }

        private void onSelectionChangeAttempt()
        {
            if (IsSelected)
                return;

            // Receivers get the message twice per attempt: once from the IsSelected setter and
            // once here.
            IsSelected = true;
            Messenger.Default.Send(new GenericMessage<CategoryInfoVM>(this));
        }
    }
}
