/*
 * Shows a notice whose register command sets NeedShowRegisterDialog to true and closes the window.
 * This leaves the flag for code that reads it after the window has closed.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
	/// <summary>
	/// View model for unregistered window.
	/// </summary>
	public class UnregisteredWindowVM : ClosableVM
	{
		private RegistrationVM _registrationVM;

		public bool NeedShowRegisterDialog { get; private set; }

		public UnregisteredWindowVM()
		{
			// Collapsed, so the close button takes no layout space.
			CloseButtonVisibility = Visibility.Collapsed;
			CloseCommand = new RelayCommand( () => OwnerWindow.Close() );
			// Установка комманд.
			ShowRegisterDialog = new RelayCommand(showRegisterDialog);
			NeedShowRegisterDialog = false;
		}

		public RegistrationVM RegistrationVM
		{
			get { return _registrationVM; }
			set
			{
				_registrationVM = value;
				RaisePropertyChanged( () => RegistrationVM );
			}
		}

		private void showRegisterDialog()
		{
			// The flag is set before closing, so it is already true while the close runs.
			NeedShowRegisterDialog = true;
			CloseCommand.Execute(null);
		}

		/// <summary>
		///  Показ диалога регистрации.
		/// </summary>
		public ICommand ShowRegisterDialog { get; set; }
	}
}
