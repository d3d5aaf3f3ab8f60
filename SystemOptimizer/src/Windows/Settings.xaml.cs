/*
 * Code-behind of the Settings window; the constructor loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class Settings
    {
        public Settings()
        {
            InitializeComponent();
        }
    }
}
