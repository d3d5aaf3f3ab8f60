using System;
using System.Collections.Generic;
using System.IO;

namespace frc
{
    /// <summary>
    /// Provides a set of static methods for enumerating files and folders.
    /// </summary>
    public static class DirectoryExtensions
    {
        /// <summary>
        /// Returns an enumerable collection of directories in a specified path.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateDirectories(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            // Built on GetDirectories, so the whole array is read at once and a missing or
            // unreadable path throws here, not later while iterating.
            return Directory.GetDirectories(path);
        }

        /// <summary>
        /// Returns an enumerable collection of directories that match a search pattern in a specified path.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions</param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (searchPattern == null)
                throw new ArgumentNullException("searchPattern");

            // Only the top level is searched; the pattern rules are those of
            // Directory.GetDirectories.
            return Directory.GetDirectories(path, searchPattern, SearchOption.TopDirectoryOnly);
        }

        /// <summary>
        /// Returns an enumerable collection of directories that match a search pattern in a specified path, and optionally searches subdirectories.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions</param>
        /// <param name="searchOption">One of the SearchOption values that specifies whether the search operation should include only the current directory or all subdirectories</param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (searchPattern == null)
                throw new ArgumentNullException("searchPattern");
            // Rejects values cast into the enum from integers that are neither defined option.
            if (searchOption != SearchOption.TopDirectoryOnly && searchOption != SearchOption.AllDirectories)
                throw new ArgumentOutOfRangeException("searchOption");

            return Directory.GetDirectories(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Returns an enumerable collection of files that match a specified search pattern in a specified path.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <param name="searchPattern">The search string to match against files in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters, but doesn't support regular expressions</param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            if (path == null)
                throw new ArgumentNullException("path");
            if (searchPattern == null)
                throw new ArgumentNullException("searchPattern");


            // Top level only. Callers depend on UnauthorizedAccessException being thrown here, at
            // the call.
            return Directory.GetFiles(path, searchPattern);
        }

        /// <summary>
        /// Returns an enumerable collection of file names in a specified directory.
        /// </summary>
        /// <param name="path">The directory to search.</param>
        /// <returns></returns>
        public static IEnumerable<string> EnumerateFiles(string path)
        {
            // No null check of its own; a null path throws from GetFiles.
            return Directory.GetFiles(path);
        }
    }
}
