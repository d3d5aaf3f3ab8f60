/*
 * Code-behind of CleaningFinishedAlertWindow; the constructor loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class CleaningFinishedAlertWindow
    {
        public CleaningFinishedAlertWindow()
        {
            InitializeComponent();
        }
    }
}
