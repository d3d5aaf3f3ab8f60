// Stand-in for Interop.Shell32.dll, the COM interop of the Windows shell (Shell.Application), which no
// package serves. It declares only the members that frc's FileRegistryCleaner calls to list the Recycle
// Bin. On Windows the real COM reference ("Microsoft Shell Controls And Automation") takes its place;
// elsewhere there is no shell, and Shell.Application cannot be created, so nothing implements these.
namespace Shell32
{
    /// <summary>A shell folder, such as the Recycle Bin.</summary>
    public interface Folder
    {
        FolderItems Items();

        /// <summary>The text of a details column of an item (0: name, 3: size, in the Recycle Bin).</summary>
        string GetDetailsOf(object vItem, int iColumn);
    }

    /// <summary>The items of a shell folder.</summary>
    public interface FolderItems
    {
        int Count { get; }

        FolderItem Item(object index);
    }

    /// <summary>One item of a shell folder.</summary>
    public interface FolderItem
    {
        string Path { get; }
    }
}
