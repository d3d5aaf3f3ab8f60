/*
 * Tracks one module's found-issue count and derives a state and a title from it. Setting
 * FoundIssuesCount runs setIssueState, which assigns IssueState and FoundIssuesCountTitle. The
 * IssueState setter then raises PropertyChanged and, after it, the IssueStateChanged event.
 * ShowReport opens a report dialog for the module through the service passed to the constructor.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using intfs;
using SystemOptimizer.Services;
using System;
using SystemOptimizer.Helpers;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Class representing view model of module issue.
    /// </summary>
    public class IssuesVM:ViewModelBase
    {
        private readonly ReportDialogService _reportDialogService;       

        /// <summary>
        /// Nullable: a null count and a negative count both map to the Unknown state.
        /// </summary>
        private int? _foundIssuesCount;

        private IssueState _issueState;

        private string _foundIssuesCountTitle;

        /// <summary>
        /// Fires after every IssueState assignment, including repeated assignments of the same
        /// state.
        /// </summary>
        public event EventHandler IssueStateChanged;

        public IssuesVM(ReportDialogService reportDialogService,ModuleType moduleType)
        {
            _reportDialogService = reportDialogService;
            ModuleType = moduleType;
            ShowReport = new RelayCommand(showReport);
            // Built once per instance with a null argument and preset to the Unknown health state.
            UnknownStateData =new PCHealthVM(null) { State = PCHealthState.Unknown };          
        }

        /// <summary>
        /// Module type.
        /// </summary>
        public ModuleType ModuleType { get; set; }

        /// <summary>
        /// Count of issues found (negative = undefined).
        /// </summary>
        public int? FoundIssuesCount
        {
            get
            {
                return _foundIssuesCount;
            }

            set
            {
                _foundIssuesCount = value;
                // The backing field is stored first, so IssueStateChanged handlers already read
                // the new count. This happens before FoundIssuesCount itself raises its
                // notification.
                setIssueState();              
                RaisePropertyChanged(() => this.FoundIssuesCount);
            }
        }

        /// <summary>
        /// Found issues count title.
        /// </summary>
        public string FoundIssuesCountTitle
        {
            get
            {
                return _foundIssuesCountTitle;
            }

            set
            {
                _foundIssuesCountTitle = value;
                RaisePropertyChanged(() => this.FoundIssuesCountTitle);
            }
        }

        /// <summary>
        /// Data for undefined state.
        /// </summary>
        public PCHealthVM UnknownStateData { get; private set; }

        /// <summary>
        /// State of issue.
        /// </summary>
        public IssueState IssueState
        {
            get
            {
                return _issueState;
            }

            set
            {
                _issueState = value;
                RaisePropertyChanged(() => this.IssueState);
                raiseIssueStateChanged();
            }
        }

        /// <summary>
        /// Show report command.
        /// </summary>
        public ICommand ShowReport { get; private set; }

        private void showReport()
        {
            // A new report view model is created on each command invocation, using the ModuleType
            // held at that moment.
            ReportWindowVM reportWindowVM = new ReportWindowVM(ModuleType);
            _reportDialogService.ShowDialog(reportWindowVM);
        }       

        private void raiseIssueStateChanged()
        {
            if (IssueStateChanged != null)IssueStateChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Set issue state.
        /// </summary>
        private void setIssueState()
        {           
            // The lifted comparison treats both null and, for example, -1 as Unknown.
            if (!FoundIssuesCount.HasValue || FoundIssuesCount < 0)
            {
                IssueState = ViewModel.IssueState.Unknown;
            }
            else
            {
                // For example, a count of 3 gives Any and 0 gives Zero.
                IssueState = FoundIssuesCount.Value > 0 ? ViewModel.IssueState.Any : ViewModel.IssueState.Zero;
            }
            // The title checks only HasValue, so null gives an empty title while -1 gives "-1".
            FoundIssuesCountTitle = FoundIssuesCount.HasValue ? FoundIssuesCount.Value.ToString() : string.Empty;

        }
    }
}
