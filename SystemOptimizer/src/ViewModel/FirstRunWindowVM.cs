/*
 * Gives the first-run window a close command that closes its owner window.
 */
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class FirstRunWindowVM : ClosableVM
    {
        public FirstRunWindowVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());
        }

    }
}
