/*
 * Code-behind of ReportWindow; the constructor only loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class ReportWindow
    {
        public ReportWindow()
        {
            InitializeComponent();
        }
    }
}
