/*
 * Maps a module type to its display header, read as a string from the application's resources.
 */
using System.Windows;

namespace SystemOptimizer.Helpers
{
    /// <summary>
    /// This class defines method to resolve Module Name.
    /// </summary>
    public class ModuleInfoHelper
    {
        public static string GetModuleName(intfs.ModuleType moduleType)
        {
            var name = string.Empty;
            // Any value not listed, like None, leaves the result as an empty string.
            switch (moduleType)
            {
                case intfs.ModuleType.RegistryFixer:
                    // FindResource throws if the key is missing, and the cast throws if the
                    // resource is not a string. Application.Current must exist.
                    name = (string)Application.Current.FindResource("CommonResources_RegistryFixerModuleHeader");
                    break;
                case intfs.ModuleType.DiskCleaner:
                    name = (string)Application.Current.FindResource("CommonResources_DiskCleanerModuleHeader");
                    break;
                case intfs.ModuleType.PrivacySweeper:
                    name = (string)Application.Current.FindResource("CommonResources_PrivacySweeperModuleHeader");
                    break;
                case intfs.ModuleType.None:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
