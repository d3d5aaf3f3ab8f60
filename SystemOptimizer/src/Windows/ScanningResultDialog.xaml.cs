/*
 * Code-behind of ScanningResultDialog; the constructor loads its XAML-defined content.
 */
namespace SystemOptimizer.Windows
{
    public partial class ScanningResultDialog
    {
        public ScanningResultDialog()
        {
            InitializeComponent();
        }
    }
}
