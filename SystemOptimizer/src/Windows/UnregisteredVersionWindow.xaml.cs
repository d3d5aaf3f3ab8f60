/*
 * Code-behind of UnregisteredVersionWindow; the constructor loads its XAML-defined content.
 */
namespace SystemOptimizer.Windows
{
    public partial class UnregisteredVersionWindow
    {
        public UnregisteredVersionWindow()
        {
            InitializeComponent();
        }
    }
}
