/*
 * Code-behind of ScanWindow; the constructor loads the XAML content it displays.
 */
namespace SystemOptimizer.Windows
{
    public partial class ScanWindow
    {
        public ScanWindow()
        {
            InitializeComponent();
        }
    }
}
