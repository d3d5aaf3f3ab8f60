/*
 * Gives the no-issues-found window a close command that closes its owner window.
 */
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class NoIssuesFoundWindowVM:ClosableVM
    {
        public NoIssuesFoundWindowVM()
        {
            CloseCommand = new RelayCommand(()=>OwnerWindow.Close());
        }
    }
}
