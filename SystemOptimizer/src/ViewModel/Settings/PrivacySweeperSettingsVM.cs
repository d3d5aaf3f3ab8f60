/*
 * A privacy sweeper settings view model that passes ModuleType.PrivacySweeper to the shared
 * ModuleSettingsVM base.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using intfs;

namespace SystemOptimizer.ViewModel.Settings
{
    public class PrivacySweeperSettingsVM : ModuleSettingsVM
    {
        public PrivacySweeperSettingsVM()
            : base(ModuleType.PrivacySweeper)
        { }
    }
}
