/*
 * Code-behind of NoIssuesFoundWindow; the constructor loads the XAML-defined content.
 */
namespace SystemOptimizer.Windows
{
    public partial class NoIssuesFoundWindow
    {
        public NoIssuesFoundWindow()
        {
            InitializeComponent();
        }
    }
}
