/*
 * Enumerates kinds of objects from 1 up, so zero names no member.
 */
namespace intfs
{
    public enum EObjectType
    {
        otFile = 1,
        otFolder = 2,
        otRegistryKey = 3,
        otRegistryValue = 4,
        Clipboard = 5,
        RecycleBin = 6,
        RegHive = 7
    }
}
