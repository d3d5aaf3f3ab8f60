/*
 * Moves a module's named on/off options between the module and a ModuleSettingsVM. FillModuleVM
 * builds the module for the view model's ModuleType, reads its options and replaces the Properties
 * list with one checked item per option. SaveModuleSettings turns Properties back into a
 * title-to-flag dictionary. It then hands that dictionary to a freshly built module of the same
 * type.
 */
using System.Collections.Generic;
using frc;
using intfs;
using rf;
using SystemOptimizer.ViewModel.Settings;

namespace SystemOptimizer.Services.Controllers.Settings
{
    public class ModuleSettingsService
    {
        public static void FillModuleVM(ModuleSettingsVM viewModel)
        {
            // Disk cleaner and privacy sweeper share one FileRegistryCleaner class, told apart by
            // its Mode; this selection must match the one in SaveModuleSettings.
            BaseModule module = null;

            if (viewModel.ModuleType == ModuleType.RegistryFixer)
            {
                module = new RegistryFixer();
            }
            else if (viewModel.ModuleType == ModuleType.DiskCleaner)
            {
                module = new FileRegistryCleaner(FileRegistryCleaner.Mode.eDiskCleaner);
            }
            else if (viewModel.ModuleType == ModuleType.PrivacySweeper)
            {
                module = new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper);
            }

            var options = module.GetModuleOptions();
            viewModel.Properties.Clear();

            foreach (var option in options)
            {
                var moduleSettingsInfo = new ModuleSettingsItemInfo();
                viewModel.Properties.Add(moduleSettingsInfo);
                moduleSettingsInfo.IsChecked = option.Value;
                // The option key becomes the title, which SaveModuleSettings later uses as the
                // dictionary key when writing the options back.
                moduleSettingsInfo.PropertyTitle = option.Key;
            }
        }

        public static void SaveModuleSettings(ModuleSettingsVM viewModel)
        {
            var moduleSettings = new Dictionary<string, bool>();

            foreach (var propertyInfo in viewModel.Properties)
            {
                // Dictionary.Add throws ArgumentException if two items share a title.
                moduleSettings.Add(propertyInfo.PropertyTitle, propertyInfo.IsChecked);
            }

            {
                BaseModule module = null;

                if (viewModel.ModuleType == ModuleType.RegistryFixer)
                {
                    module = new RegistryFixer();
                }
                else if (viewModel.ModuleType == ModuleType.DiskCleaner)
                {
                    module = new FileRegistryCleaner(FileRegistryCleaner.Mode.eDiskCleaner);
                }
                else if (viewModel.ModuleType == ModuleType.PrivacySweeper)
                {
                    module = new FileRegistryCleaner(FileRegistryCleaner.Mode.ePrivacySweeper);
                }

                module.SetModuleOptions(moduleSettings);
            }
        }
    }
}
