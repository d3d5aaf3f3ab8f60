using System.Text;

namespace rf
{
    [System.Diagnostics.DebuggerNonUserCode]
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Strings
    {
        private static System.Resources.ResourceManager resourceMan;
        private static System.Globalization.CultureInfo resourceCulture;

        internal Strings()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("rf.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string WORD_DEFAULT_VALUE => ResourceManager.GetString("WORD_DEFAULT_VALUE", resourceCulture);
        internal static string REGISTRY_FIXER_MODULE_NAME => ResourceManager.GetString("REGISTRY_FIXER_MODULE_NAME", resourceCulture);
        internal static string REG_FIXER_ACTIVEX_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_ACTIVEX_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_APPPATH_FILEEXTS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_APPPATH_FILEEXTS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_AUTO_RUN_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_AUTO_RUN_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_DEFICON_FILEEXTS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_DEFICON_FILEEXTS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_DRIVERS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_DRIVERS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_FONTS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_FONTS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_HELPFILES_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_HELPFILES_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_INSTALLER_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_INSTALLER_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_MUICACHE_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_MUICACHE_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_OBSOLETTE_SOFT_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_OBSOLETTE_SOFT_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_OPENWITH_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_OPENWITH_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_SERVICES_AND_DRIVERS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_SERVICES_AND_DRIVERS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_SHAREDDLL_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_SHAREDDLL_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_SOUNDS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_SOUNDS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_TYPELIB_FILEEXTS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_TYPELIB_FILEEXTS_SUBMODULENAME", resourceCulture);
        internal static string REG_FIXER_UNUSED_FILEEXTS_SUBMODULENAME => ResourceManager.GetString("REG_FIXER_UNUSED_FILEEXTS_SUBMODULENAME", resourceCulture);
    }
}
