/*
 * Code-behind of WaitDialog; the constructor only loads the dialog's XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class WaitDialog
    {
        public WaitDialog()
        {
            InitializeComponent();
        }
    }
}
