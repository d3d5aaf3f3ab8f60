/*
 * Code-behind of CleaningReportsWindow; the constructor loads the XAML-defined content.
 */
namespace SystemOptimizer.Windows
{
    public partial class CleaningReportsWindow
    {
        public CleaningReportsWindow()
        {
            InitializeComponent();
        }
    }
}
