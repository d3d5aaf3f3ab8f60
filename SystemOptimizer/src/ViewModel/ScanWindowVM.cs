/*
 * Drives the window that runs either a scan or a clean, as chosen by WindowMode. The constructor
 * wires each command to a private handler. It enables Stop and disables Start, because
 * OnWindowLoaded calls startScan at once. startScan and stopScan flip the two button flags and
 * then hand off to ScanWindowService or CleanWindowService, depending on the mode. Cleaning runs
 * use ModuleInfos, which UpdateModuleInfos rebuilds from the static module type list, so that list
 * must be filled before a cleaning window loads. Both report commands open dialogs through the one
 * ReportDialogService this instance owns.
 */
#region Usings
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.CommandWpf; // its RelayCommand re-queries CanExecute through WPF's CommandManager
using SystemOptimizer.Services;
using SystemOptimizer.Services.Controllers;
using SystemOptimizer.ViewModelController;
using intfs;
#endregion
namespace SystemOptimizer.ViewModel
{
	/// <summary>
	/// Scan window view model.
	/// </summary>
	public class ScanWindowVM : ClosableVM
	{
		#region Fields (4)

		readonly ReportDialogService _reportDialogService;
		bool _startButtonEnabled;
		bool _stopButtonEnabled;
		/// <summary>
		/// startScan and stopScan read this field directly, so a change made through Mode only
		/// takes effect on the next start or stop.
		/// </summary>
		WindowMode _windowMode;

		#endregion Fields

		#region Enums (1)

		/// <summary>
		/// Work mode of Scanwindow. For scanning or cleaning
		/// </summary>
		public enum WindowMode
		{
			Scanning,
			Cleaning
		}

		#endregion Enums

		#region Constructors (1)

		public ScanWindowVM( PCHealthVM pcHealth, WindowMode mode )
		{
			// Hidden rather than Collapsed, so the close button still keeps its layout space.
			CloseButtonVisibility = Visibility.Hidden;
			_reportDialogService = new ReportDialogService();
			_windowMode = mode;
			PCHealth = pcHealth;
			// pcHealth must be non-null, since its MainWindow is read here and
			// MainWindow.OwnerWindow is read a few lines later.
			MainWindow = pcHealth.MainWindow;
			ProcessInfo = new ScanProcessVM();
			SummaryReport = new ScanSummaryReportVM();
			Issues = new ObservableCollection<IssueInfoVM>();
			ParentWindow = MainWindow.OwnerWindow;
			CloseCommand = new RelayCommand( () => OwnerWindow.Close() );
			StartScan = new RelayCommand( startScan );
			StopScan = new RelayCommand( stopScan );
			// CanExecute sums IssuesFound over all issues. Two issues with 0 and 3 give 3, so the
			// command is enabled; an empty collection sums to 0 and disables it.
			ShowDetailedReport = new RelayCommand( showTotalReport, () => Issues.Sum( x => x.IssuesFound ) > 0 );
			ShowReport = new RelayCommand<ModuleType>( showReport );
			StopButtonEnabled = true;
			StartButtonEnabled = false;
		}

		#endregion Constructors

		#region Properties (14)

		public PCHealthVM PCHealth
		{
			get;
			set;
		}

		public MainWindowVM MainWindow
		{
			get;
			set;
		}

		public ModuleInfoVM ModuleToScan
		{
			get;
			set;
		}

		public ObservableCollection<IssueInfoVM> Issues
		{
			get;
			set;
		}

		public ScanSummaryReportVM SummaryReport
		{
			get;
			set;
		}

		public ScanProcessVM ProcessInfo
		{
			get;
			set;
		}

		public ICommand StartScan
		{
			get;
			set;
		}

		public ICommand StopScan
		{
			get;
			set;
		}

		public ICommand ShowDetailedReport
		{
			get;
			set;
		}

		public ICommand ShowReport
		{
			get;
			set;
		}

		/// <summary>
		/// Passed as is to CleanWindowService.StartClean in Cleaning mode, and null until
		/// UpdateModuleInfos runs or a caller sets it.
		/// </summary>
		public List<ModuleInfo2> ModuleInfos
		{
			get;
			set;
		}

		public bool StartButtonEnabled
		{
			get
			{
				return _startButtonEnabled;
			}
			set
			{
				_startButtonEnabled = value;
				RaisePropertyChanged( () => StartButtonEnabled );
			}
		}

		public WindowMode Mode {
			get
			{
				return _windowMode;
			}
			set
			{
				_windowMode = value;
				RaisePropertyChanged( () => Mode );
			}
		}

		public bool StopButtonEnabled
		{
			get
			{
				return _stopButtonEnabled;
			}
			set
			{
				_stopButtonEnabled = value;
				RaisePropertyChanged( () => StopButtonEnabled );
			}
		}

		#endregion Properties

		#region Methods (6)

		// Public Methods (1)

		public void UpdateModuleInfos()
		{
			// Builds a new list on each call, so repeated calls replace the entries instead of
			// appending: one ModuleInfo2 per entry of _arrModuleTypes, three in all.
			ModuleInfos = new List<ModuleInfo2>();
			foreach( var type in _arrModuleTypes )
			{
				ModuleInfo2 moduleInfo = new ModuleInfo2( type, true );
				ModuleInfos.Add( moduleInfo );
			}
		}

		// Private, Methods (4)

		void startScan()
		{
			// The flags change before the service call, so Stop is already enabled when the run
			// begins.
			StartButtonEnabled = false;
			StopButtonEnabled = true;
			if( _windowMode == WindowMode.Scanning )
				ScanWindowService.StartScan( this );
			else
				CleanWindowService.StartClean( this, ModuleInfos );
		}

		void stopScan()
		{
			StartButtonEnabled = true;
			StopButtonEnabled = false;
			if( _windowMode == WindowMode.Scanning )
				ScanWindowService.StopScan();
			else
				CleanWindowService.StopClean();
		}

		void showTotalReport()
		{
			_reportDialogService.ShowDialog( OwnerWindow );
		}

		void showReport( ModuleType moduleType )
		{
			// Each per-module report gets its own ReportWindowVM for the given module type, while
			// showTotalReport passes the owner window instead.
			ReportWindowVM reportWindowVM = new ReportWindowVM( moduleType );
			_reportDialogService.ShowDialog( reportWindowVM );
		}

		//  Override Methods (1)

		protected override void OnWindowLoaded( RoutedEventArgs args )
		{
			base.OnWindowLoaded( args );
			// The run starts as soon as the window loads, which matches the Stop-enabled,
			// Start-disabled state set in the constructor.
			startScan();
		}

		#endregion Methods

		#region Members (1)

		// Private Members (1)

		private static readonly ModuleType[] _arrModuleTypes = 
		{
			ModuleType.DiskCleaner,
			ModuleType.PrivacySweeper,
			ModuleType.RegistryFixer};

		#endregion Members
	}
}
