/*
 * Code-behind of LicenseNotificationWindow; the constructor loads the window's XAML content.
 */
namespace SystemOptimizer.Windows
{
    public partial class LicenseNotificationWindow
    {
        public LicenseNotificationWindow()
        {
            InitializeComponent();
        }
    }
}
