using System;

namespace intfs
{
    /// <summary>
    /// Serializable, so renumbering members breaks stored values; None is zero and marks no module.
    /// </summary>
    [Serializable]
    public enum ModuleType
    {
        None = 0,
        RegistryFixer = 1,
        DiskCleaner = 2,
        PrivacySweeper = 3,
        // All modules at once (reports); not a module of its own.
        Total = 4
    }
}
