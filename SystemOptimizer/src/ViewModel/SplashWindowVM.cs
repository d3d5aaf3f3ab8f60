/*
 * Runs the splash screen. On load it logs the start, starts analytics monitoring, counts the
 * launch and builds the MainWindowVM, whose form is filled on a BackgroundWorker. When the worker
 * finishes, the splash stays up until at least 3000 ms have passed since the view model build
 * began. CloseCommand then shows the main window and closes the splash.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;
using SystemOptimizer.Services;
using intfs;
using Application = System.Windows.Application;

using Timer=System.Windows.Forms.Timer;

namespace SystemOptimizer.ViewModel
{
	public class SplashWindowVM : ClosableVM
	{
		string _currentAction;
		MainWindowVM _viewModel;
		DateTime _startTime;

		public SplashWindowVM()
		{
			CloseCommand = new RelayCommand(() =>
				{
					var service = new MainWindowDialogService();
					service.Show( _viewModel );
					OwnerWindow.Close();
				} );
			CurrentAction = (string) Application.Current.FindResource("SplashWindow_LoadingRules");
		}

		public string CurrentAction 
		{ 
			get { return _currentAction; }
			set
			{
				_currentAction = value;
				RaisePropertyChanged( () => CurrentAction );
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="args"></param>
		protected override void OnWindowLoaded( RoutedEventArgs args )
		{
			base.OnWindowLoaded( args );
			Analytics.AddEvent(EventTypes.ProgramStarted);
            // Start tracking info
			Analytics.StartMonitoring();
			createMainWindowViewModel();
			Options.LaunchCount++;
        }

		#region MainWindow ViewModel

		private void createMainWindowViewModel()
		{
			// Recorded before the view model is built, so the time spent constructing it counts
			// toward the 3000 ms.
			_startTime = DateTime.Now;
			var registrationService = new RegistrationDialogService();
			var scanDialogService = new ScanDialogService();
			var reportDialogService = new ReportDialogService();
			_viewModel = new MainWindowVM( registrationService, scanDialogService, reportDialogService )
			{
				SplashWindowVM = this
			};
			var worker = new BackgroundWorker();
			worker.DoWork += worker_DoWork;
			worker.RunWorkerCompleted += worker_RunWorkerCompleted;
			worker.RunWorkerAsync();
		}

		private void worker_RunWorkerCompleted( object sender, RunWorkerCompletedEventArgs e )
		{
			// Worked example: a worker that finishes after 1200 ms starts a timer for 1800 ms,
			// while one that finishes after 3500 ms closes the splash at once.
			var elapsedTime = (int)(DateTime.Now - _startTime).TotalMilliseconds;
			if (elapsedTime < 3000)
			{
				// A Windows Forms timer raises Tick through the UI thread's message loop, which is
				// where the close command's window operations run.
				var timer = new Timer();
				timer.Interval = 3000 - elapsedTime;
				timer.Tick += timer_Elapsed;
				timer.Start();
			}
			else
			{
				CloseCommand.Execute(null);
			}
		}

		private void timer_Elapsed( object sender, EventArgs eventArgs )
		{
			var timer = (Timer)sender;
			// Unsubscribing and stopping the timer makes this tick fire only once.
			timer.Tick -= timer_Elapsed;
			timer.Stop();
			CloseCommand.Execute( null );
		}

		private void worker_DoWork( object sender, DoWorkEventArgs e )
		{
			// Runs on the worker thread, away from the UI thread.
			_viewModel.Service.FillForm(false);
		}

		#endregion
	}
}
