/*
 * Code-behind of SplashWindow; the constructor only loads the window's XAML content.
 */
namespace SystemOptimizer.Windows
{
    public partial class SplashWindow
    {
        public SplashWindow()
        {
            InitializeComponent();
        }
    }
}
