/*
 * Code-behind of MessageBoxWindow; the constructor only loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class MessageBoxWindow
    {
        public MessageBoxWindow()
        {
            InitializeComponent();
        }
    }
}
