/*
 * Code-behind of RegistrationWindow; the constructor only loads the window's XAML content.
 */
namespace SystemOptimizer.Windows
{
    public partial class RegistrationWindow
    {
        public RegistrationWindow()
        {
            InitializeComponent();
        }
    }
}
