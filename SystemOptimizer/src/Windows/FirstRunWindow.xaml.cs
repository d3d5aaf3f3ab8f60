/*
 * Code-behind of FirstRunWindow; the constructor only loads its XAML markup.
 */
namespace SystemOptimizer.Windows
{
    public partial class FirstRunWindow
    {
        public FirstRunWindow()
        {
            InitializeComponent();
        }
    }
}
