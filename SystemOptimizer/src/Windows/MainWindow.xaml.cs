namespace SystemOptimizer
{
    /// <summary>
    /// MainWindowDialogService creates this window without importing SystemOptimizer.Windows, so it
    /// lives in the root namespace.
    /// </summary>
    public partial class MainWindow
    {
        public MainWindow()
        {
            InitializeComponent();
        }
    }
}
