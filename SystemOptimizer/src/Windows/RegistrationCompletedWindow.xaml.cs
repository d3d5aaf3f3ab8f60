/*
 * Code-behind of RegistrationCompletedWindow; the constructor loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class RegistrationCompletedWindow
    {
        public RegistrationCompletedWindow()
        {
            InitializeComponent();
        }
    }
}
