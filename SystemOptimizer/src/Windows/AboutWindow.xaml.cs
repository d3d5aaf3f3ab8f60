/*
 * Code-behind of the About window; the constructor loads its XAML content.
 */
namespace SystemOptimizer.Windows
{
    public partial class AboutWindow
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
