/*
 * Drives an update window made of five message panels; each notify method shows exactly one panel
 * and collapses the other four. The constructor wires the commands, shows the checking panel and
 * then calls checkForUpdates, which switches to either the new-version panel or the up-to-date
 * panel. ApplyNewVersion moves to the downloading panel, and progress is exposed through
 * DownloadProgress and the percent title. Every setter raises PropertyChanged for its own property
 * except DownloadedPersents, which notifies only through the title.
 */
using System.Windows;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
	/// <summary>
	/// Окно проверки наличия обновлений.
	/// </summary>
	public class UpdateWindowVM : ClosableVM
	{
		private Visibility _checkForUpdateControlVisibility;
		private Visibility _actualVersionControlVisibility;
		private Visibility _newVersionAvailableControlVisibility;
		private Visibility _newVersionAppliedControlVisibility;
		/// <summary>
		/// Progress and percent are kept in separate fields, and DownloadProgress is not derived
		/// from DownloadedPersents.
		/// </summary>
		private int _downloadProgress;
		private int _downloadedPersents;
		private string _downlodedPersentsTitle;
		private Visibility _downloadingUpdateControlVisibility;

		public UpdateWindowVM()
		{
            CloseCommand = new RelayCommand( closeDialog );
			ApplyNewVersion = new RelayCommand(applyNewVersion);
            RestartProgram = new RelayCommand(restartProgram);
			// Неактуальные панели сообщений прячем.
			CheckForUpdateControlVisibility = Visibility.Visible;
			ActualVersionControlVisibility = Visibility.Collapsed;
			NewVersionAvailableControlVisibility = Visibility.Collapsed;
			NewVersionAppliedControlVisibility = Visibility.Collapsed;
			DownloadingUpdateControlVisibility = Visibility.Collapsed;
			checkForUpdates();
		}

		public Visibility CheckForUpdateControlVisibility
		{
			get { return _checkForUpdateControlVisibility; }
			set
			{
				_checkForUpdateControlVisibility = value;
				RaisePropertyChanged(() => CheckForUpdateControlVisibility);
			}
		}

		public Visibility ActualVersionControlVisibility
		{
			get { return _actualVersionControlVisibility; }
			set
			{
				_actualVersionControlVisibility = value;
				RaisePropertyChanged(() => ActualVersionControlVisibility);
			}
		}

		/// <summary>
		/// Надпись отображения нового обновления.
		/// </summary>
		public Visibility NewVersionAvailableControlVisibility
		{
			get { return _newVersionAvailableControlVisibility; }
			set
			{
				_newVersionAvailableControlVisibility = value;
				RaisePropertyChanged(() => NewVersionAvailableControlVisibility);
			}
		}

		public Visibility NewVersionAppliedControlVisibility
		{
			get { return _newVersionAppliedControlVisibility; }
			set
			{
				_newVersionAppliedControlVisibility = value;
				RaisePropertyChanged(() => NewVersionAppliedControlVisibility);
			}
		}

		/// <summary>
		/// Надпись отображения процесса обновления.
		/// </summary>
		public Visibility DownloadingUpdateControlVisibility
		{
			get { return _downloadingUpdateControlVisibility; }
			set
			{
				_downloadingUpdateControlVisibility = value;
				RaisePropertyChanged(() => DownloadingUpdateControlVisibility);
			}
		}

		/// <summary>
		/// Получение процента загрузки.
		/// </summary>
		public int DownloadProgress
		{
			get { return _downloadProgress; }
			set
			{
				_downloadProgress = value;
				RaisePropertyChanged(() => DownloadProgress);
			}
		}

		/// <summary>
		/// Загружено процентов.
		/// </summary>
		public int DownloadedPersents
		{
			get { return _downloadedPersents; }
			set
			{
				_downloadedPersents = value;
				// Formats the number with a space before the sign, so 42 becomes "42 %". Only the
				// title raises a change notice, so a binding to DownloadedPersents itself is not
				// refreshed.
				DownlodedPersentsTitle = string.Format("{0} %", _downloadedPersents);
			}
		}

		/// <summary>
		/// Получает заголовок процента доанных обновленя.
		/// </summary>
		public string DownlodedPersentsTitle
		{
			get { return _downlodedPersentsTitle; }
			set
			{
				_downlodedPersentsTitle = value;
				RaisePropertyChanged(() => DownlodedPersentsTitle);
			}
		}

		public System.Windows.Input.ICommand ApplyNewVersion { get; set; }

		public System.Windows.Input.ICommand RestartProgram { get; set; }

		/// <summary>
        /// Уведомляет, что программа не нуждается в обновлении.
		/// </summary>
		private void notifyActualVersion()
		{
			// Follows the same pattern as the other notify methods: afterwards exactly one of the
			// five panels is Visible.
			CheckForUpdateControlVisibility = Visibility.Collapsed;
			ActualVersionControlVisibility = Visibility.Visible;
			NewVersionAvailableControlVisibility = Visibility.Collapsed;
			NewVersionAppliedControlVisibility = Visibility.Collapsed;
            DownloadingUpdateControlVisibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Уведомляет, что доступна новая версия.
		/// </summary>
		private void notifyNewVersion()
		{
			CheckForUpdateControlVisibility = Visibility.Collapsed;
			ActualVersionControlVisibility = Visibility.Collapsed;
			NewVersionAvailableControlVisibility = Visibility.Visible;
			NewVersionAppliedControlVisibility = Visibility.Collapsed;
            DownloadingUpdateControlVisibility = Visibility.Collapsed;
		}

		private void notifyNeedRestart()
		{
			CheckForUpdateControlVisibility = Visibility.Collapsed;
			ActualVersionControlVisibility = Visibility.Collapsed;
			NewVersionAvailableControlVisibility = Visibility.Collapsed;
			NewVersionAppliedControlVisibility = Visibility.Visible;
            DownloadingUpdateControlVisibility = Visibility.Collapsed;
		}

		private void notifyDownloadProcess()
		{
			CheckForUpdateControlVisibility = Visibility.Collapsed;
			ActualVersionControlVisibility = Visibility.Collapsed;
			NewVersionAvailableControlVisibility = Visibility.Collapsed;
			NewVersionAppliedControlVisibility = Visibility.Collapsed;
            DownloadingUpdateControlVisibility = Visibility.Visible;
		}

		private void checkForUpdates()
		{
            bool update = true;
			// Picks the result panel from the local flag: true shows the new-version panel and
			// false the up-to-date panel.
			if( update )
			{
				notifyNewVersion();
			}
			else
			{
				notifyActualVersion();
			}
		}

		/// <summary>
		/// Показывает процесс загрузки обновления.
		/// </summary>
		private void applyNewVersion()
		{
            // Only the visible panel changes; the progress values are not reset, so they keep
            // whatever was last set.
            notifyDownloadProcess();
		}

		private void restartProgram()
		{
		}

		private void closeDialog()
		{
			// Only closes the owning window; no panel or progress state is changed.
			OwnerWindow.Close();
		}
	}
}
