/*
 * A registry fixer settings view model that passes ModuleType.RegistryFixer to the shared
 * ModuleSettingsVM base and adds nothing of its own.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using intfs;

namespace SystemOptimizer.ViewModel.Settings
{
    public class RegistryFixerSettingsVM : ModuleSettingsVM
    {
        public RegistryFixerSettingsVM()
            : base(ModuleType.RegistryFixer)
        {            
        }
    }
}
