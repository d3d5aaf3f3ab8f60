/*
 * Backs a discount window. Setting Discount rebuilds the window text from a resource string, and
 * the close command closes only this window.
 */
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;

namespace SystemOptimizer.ViewModel
{
    public class BigDiscountWindowVM : ClosableVM
    {
        private int _discount;
        private string _discountText;

        public BigDiscountWindowVM()
        {
            CloseCommand = new RelayCommand(() => OwnerWindow.Close());
            TakeDiscount = new RelayCommand(takeDiscount);
        }

        public ICommand TakeDiscount { get; set; }

        public int Discount
        {
            get { return _discount; }
            set
            {
                _discount = value;

                // Discount raises no change notification itself. Bindings see the new value
                // through DiscountText, whose setter raises it; the resource's {0} receives the
                // number.
                DiscountText = string.Format((string) Application.Current.FindResource("BigDiscountWindow_WindowText"),
                                             _discount);
            }
        }

        public string DiscountText
        {
            get { return _discountText; }
            set
            {
                _discountText = value;
                RaisePropertyChanged(() => DiscountText);
            }
        }

        private void takeDiscount()
        {
        }
    }
}
