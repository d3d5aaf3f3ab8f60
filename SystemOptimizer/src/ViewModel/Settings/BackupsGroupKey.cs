using GalaSoft.MvvmLight;

namespace SystemOptimizer.ViewModel.Settings
{
    /// <summary>
    /// One month of backups in the settings list; a null IsChecked means the month is partly ticked.
    /// </summary>
    public class BackupsGroupKey : ViewModelBase
    {
        private bool? _isChecked;
        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        public string Name { get; set; }
    }
}
