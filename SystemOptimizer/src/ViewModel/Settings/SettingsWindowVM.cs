/*
 * Shows one of five settings panels at a time and saves a panel's data when it is hidden or when
 * the window closes. Each show command logs an analytics event, collapses the other four panels,
 * makes its own visible and calls UpdateData on that panel's view model. The Visibility setters
 * call SaveData only when a panel goes from Visible to Collapsed. OnWindowLoaded passes the owner
 * window to two child view models, resets state through init and opens the general panel.
 * closeSettings saves the visible panel, resets state and logs an event.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SystemOptimizer.Logic.Analytics;
using SystemOptimizer.Logic.Analytics.DataTypes;

namespace SystemOptimizer.ViewModel.Settings
{
	/// <summary>
	/// Модель представления окна настроек.
	/// </summary>
	public class SettingsWindowVM : ClosableVM
	{
		/// <summary>
		/// All five start Collapsed, and the setters compare against these values to detect a panel
		/// being hidden.
		/// </summary>
		private Visibility _generalSettingsVisibility = Visibility.Collapsed;
		private Visibility _registryBackupVisibility = Visibility.Collapsed;
		private Visibility _diskCleanerVisibility = Visibility.Collapsed;
		private Visibility _registryCleanerVisibility = Visibility.Collapsed;
		private Visibility _privacySweeperVisibility = Visibility.Collapsed;

		public SettingsWindowVM()
		{
			CloseCommand = new RelayCommand(closeSettings);

			GeneralSettings = new GeneralSettingsVM();
			DiskCleanerSettings = new DiskCleanerSettingsVM();
			RegistryFixerSettings = new RegistryFixerSettingsVM();
			PrivacySweeperSettings = new PrivacySweeperSettingsVM();
			RegistryBackupSettings = new RegistryBackupSettingsVM();

			ShowGeneralSettings = new RelayCommand( showGeneralSettings );
			ShowRegistryBackupSettings = new RelayCommand( showRegistryBackupSettings );
			ShowDiskCleanerSettings = new RelayCommand( showDiskCleanerSettings );
			ShowRegistryCleanerSettings = new RelayCommand( showRegistryCleanerSettings );
			ShowPrivacySweeperSettings = new RelayCommand( showPrivacySweeperSettings );
		}

		private void closeSettings()
		{
			OwnerWindow.Close();
			// Must run before init, since init collapses every flag and afterwards no panel would
			// be found visible.
			SaveVisibleOptions();
			init();
			Analytics.AddEvent(EventTypes.SettingDialogClosed);
		}

		#region VMs

		public GeneralSettingsVM GeneralSettings { get; set; }

		public RegistryBackupSettingsVM RegistryBackupSettings { get; set; }

		public DiskCleanerSettingsVM DiskCleanerSettings { get; set; }

		public RegistryFixerSettingsVM RegistryFixerSettings { get; set; }

		public PrivacySweeperSettingsVM PrivacySweeperSettings { get; set; }
	
		#endregion

		#region Visibility

		public Visibility GeneralSettingsVisibility
		{
			get { return _generalSettingsVisibility; }
			set
			{
				// Only a Visible-to-Collapsed change saves. Collapsing a panel that is already
				// collapsed, or setting it Visible again, does not call SaveData.
				if( _generalSettingsVisibility == Visibility.Visible && value == Visibility.Collapsed )
				{
					onSettingsTabHide( GeneralSettings );
				}
				_generalSettingsVisibility = value;
				RaisePropertyChanged( () => GeneralSettingsVisibility );
			}
		}

		public Visibility RegistryBackupVisibility
		{
			get { return _registryBackupVisibility; }
			set
			{
				if( _registryBackupVisibility == Visibility.Visible && value == Visibility.Collapsed )
				{
					onSettingsTabHide(RegistryBackupSettings);
				}
				_registryBackupVisibility = value;
				RaisePropertyChanged( () => RegistryBackupVisibility );
			}
		}

		public Visibility DiskCleanerVisibility
		{
			get { return _diskCleanerVisibility; }
			set
			{
				if( _diskCleanerVisibility == Visibility.Visible && value == Visibility.Collapsed )
				{
					onSettingsTabHide(DiskCleanerSettings);
				}
				_diskCleanerVisibility = value;
				RaisePropertyChanged( () => DiskCleanerVisibility );
			}
		}

		public Visibility RegistryCleanerVisibility
		{
			get { return _registryCleanerVisibility; }
			set
			{
				if( _registryCleanerVisibility == Visibility.Visible && value == Visibility.Collapsed )
				{
					onSettingsTabHide(RegistryFixerSettings);
				}
				_registryCleanerVisibility = value;
				RaisePropertyChanged( () => RegistryCleanerVisibility );
			}
		}

		public Visibility PrivacySweeperVisibility
		{
			get { return _privacySweeperVisibility; }
			set
			{
				if( _privacySweeperVisibility == Visibility.Visible && value == Visibility.Collapsed )
				{
					onSettingsTabHide(PrivacySweeperSettings);
				}
				_privacySweeperVisibility = value;
				RaisePropertyChanged( () => PrivacySweeperVisibility );
			}
		}

		#endregion

		#region Commmands

		public ICommand ShowGeneralSettings { get; private set; }

		public ICommand ShowRegistryBackupSettings { get; private set; }

		public ICommand ShowDiskCleanerSettings { get; private set; }

		public ICommand ShowRegistryCleanerSettings { get; private set; }

		public ICommand ShowPrivacySweeperSettings { get; private set; }

		#endregion

		#region Command logic

		private void showGeneralSettings()
		{
			Analytics.AddEvent(EventTypes.ClickToGeneralOptions);
			GeneralSettingsVisibility = Visibility.Visible;
			RegistryBackupVisibility = Visibility.Collapsed;
			DiskCleanerVisibility = Visibility.Collapsed;
			RegistryCleanerVisibility = Visibility.Collapsed;
			PrivacySweeperVisibility = Visibility.Collapsed;
            // By this point the previously visible panel has already saved through its setter;
            // UpdateData then refreshes the newly shown panel.
            GeneralSettings.UpdateData();
		}

		private void showPrivacySweeperSettings()
		{
			Analytics.AddEvent(EventTypes.ClickToPrivacySweeperOptions);
			GeneralSettingsVisibility = Visibility.Collapsed;
			RegistryBackupVisibility = Visibility.Collapsed;
			DiskCleanerVisibility = Visibility.Collapsed;
			RegistryCleanerVisibility = Visibility.Collapsed;
			PrivacySweeperVisibility = Visibility.Visible;
            PrivacySweeperSettings.UpdateData();
		}

		private void showRegistryCleanerSettings()
		{
			Analytics.AddEvent(EventTypes.ClickToRegistryFixerOptions);
			GeneralSettingsVisibility = Visibility.Collapsed;
			RegistryBackupVisibility = Visibility.Collapsed;
			DiskCleanerVisibility = Visibility.Collapsed;
			RegistryCleanerVisibility = Visibility.Visible;
			PrivacySweeperVisibility = Visibility.Collapsed;
            RegistryFixerSettings.UpdateData();
		}

		private void showDiskCleanerSettings()
		{
			Analytics.AddEvent(EventTypes.ClickToDiskCleanerOptions);
			// Traced with the general panel showing: this line moves it from Visible to Collapsed
			// and saves GeneralSettings, while the next two lines find their panels already
			// Collapsed and save nothing.
			GeneralSettingsVisibility = Visibility.Collapsed;
			RegistryBackupVisibility = Visibility.Collapsed;
			DiskCleanerVisibility = Visibility.Visible;
			RegistryCleanerVisibility = Visibility.Collapsed;
			PrivacySweeperVisibility = Visibility.Collapsed;
            DiskCleanerSettings.UpdateData();
		}

		private void showRegistryBackupSettings()
		{
			Analytics.AddEvent(EventTypes.ClickToBackupRegistryOptions);
			GeneralSettingsVisibility = Visibility.Collapsed;
			RegistryBackupVisibility = Visibility.Visible;
			DiskCleanerVisibility = Visibility.Collapsed;
			RegistryCleanerVisibility = Visibility.Collapsed;
			PrivacySweeperVisibility = Visibility.Collapsed;
            RegistryBackupSettings.UpdateData();
		}

		#endregion

		protected override void OnWindowLoaded( RoutedEventArgs args )
		{
			base.OnWindowLoaded( args );
			// Only these two child view models receive the owner window.
			GeneralSettings.OwnerWindow = OwnerWindow;
			RegistryBackupSettings.OwnerWindow = OwnerWindow;
			// init runs before showGeneralSettings, so every panel starts Collapsed and opening
			// the general panel triggers no save.
			init();
			showGeneralSettings();
			Analytics.AddEvent(EventTypes.SettingDialogShown);
		}

		private void init()
		{
			// Writes the fields rather than the properties, so no SaveData runs and no
			// PropertyChanged is raised. On load, the showGeneralSettings call that follows raises
			// the notifications for all five properties.
			_generalSettingsVisibility = Visibility.Collapsed;
			_registryBackupVisibility = Visibility.Collapsed;
			_diskCleanerVisibility = Visibility.Collapsed;
			_registryCleanerVisibility = Visibility.Collapsed;
			_privacySweeperVisibility = Visibility.Collapsed;
			// Registry backup data is reloaded on every load and on every close.
			RegistryBackupSettings.LoadData();
		}

		private void SaveVisibleOptions()
		{
			// Checks the panels in a fixed order and takes the first visible one. The show
			// commands leave exactly one panel visible, so only that panel's SaveData runs. This
			// expects a panel to be visible, which the showGeneralSettings call on load ensures.
			IPersistentVM vm = null;
			if( GeneralSettingsVisibility == Visibility.Visible )
			{
				vm = GeneralSettings;
			}
			else if( RegistryBackupVisibility == Visibility.Visible )
			{
				vm = RegistryBackupSettings;
			}
			else if( DiskCleanerVisibility == Visibility.Visible )
			{
				vm = DiskCleanerSettings;
			}
			else if( RegistryCleanerVisibility == Visibility.Visible )
			{
				vm = RegistryFixerSettings;
			}
			else if( PrivacySweeperVisibility == Visibility.Visible )
			{
				vm = PrivacySweeperSettings;
			}
            vm.SaveData();
		}

		private void onSettingsTabHide(IPersistentVM vm)
		{
			// Goes through IPersistentVM so that every panel's view model is saved the same way.
			vm.SaveData();
		}
	}
}
