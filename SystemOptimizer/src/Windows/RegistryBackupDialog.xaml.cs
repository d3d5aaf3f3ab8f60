/*
 * Code-behind of RegistryBackupDialog; the constructor loads its XAML-defined content.
 */
namespace SystemOptimizer.Windows
{
    public partial class RegistryBackupDialog
    {
        public RegistryBackupDialog()
        {
            InitializeComponent();
        }
    }
}
