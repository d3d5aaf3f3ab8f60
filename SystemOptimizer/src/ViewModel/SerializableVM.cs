/*
 * Stores a backup object of type T as a binary file in FolderPath, named after a timestamp.
 * DateToPath builds a free name for a date, and PathToDate reads the date back from such a name.
 * Serialize and Deserialize write and read the object, and reading passes through a binder that
 * limits which types a file may name.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GalaSoft.MvvmLight;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    ///     Keep Backups.
    /// </summary>
    public abstract class SerializableVM<T> : ViewModelBase
        where T : class
    {
        protected abstract string FolderPath { get; }

        public String FilePath { get; set; }

        protected String DateToPath(DateTime date, String ext)
        {
            if (!Directory.Exists(FolderPath))
                Directory.CreateDirectory(FolderPath);
            
            // Fields are not zero-padded: day 5, month 3, year y, 14:07:09 and ext "bak" give
            // "5.3.y 14.7.9.bak".
            string path = (string.Format(@"{0}\{1}.{2}.{3} {4}.{5}.{6}.{7}", FolderPath, date.Day, date.Month, date.Year,
                                     date.Hour, date.Minute, date.Second, ext));

            int count =0 ;
            while (File.Exists(path))
            {
                
                count++ ;
                // On a clash, a counter goes before the extension: "..._1.bak", then "..._2.bak",
                // until the name is free.
                path = (string.Format(@"{0}\{1}.{2}.{3} {4}.{5}.{6}_{7}.{8}", FolderPath, date.Day, date.Month, date.Year,
                                     date.Hour, date.Minute, date.Second, count, ext));
            }
            return path;
        }

        protected DateTime? PathToDate(string path)
        {
            string fileName = Path.GetFileName(path);

            // "5.3.y 14.7.9.bak" splits into seven parts and the counted form into eight. Both
            // pass the length check; counter and extension are ignored.
            string[] parts = fileName.Split(new char[] {'.', ' ','_'});

            int d, m, y, h, min, s;
            if (parts.Length > 6)
            {
                if (int.TryParse(parts[0], out d) && int.TryParse(parts[1], out m) && int.TryParse(parts[2], out y) &&
                    int.TryParse(parts[3], out h) && int.TryParse(parts[4], out min) && int.TryParse(parts[5], out s))
                {
                    // Integers that parse but are out of range, such as month 13, make this
                    // constructor throw instead of returning null.
                    return new DateTime(y, m, d, h, min, s);
                }
            }

            return null;
        }

        protected void Serialize(string fileName, T backup)
        {
            // FileMode.Create overwrites an existing file of the same name.
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
            {
                var bf = new BinaryFormatter();
                bf.Serialize(fs, backup);
            }
        }

        protected T Deserialize(string fileName)
        {
            try
            {
                using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    var bf = new BinaryFormatter {Binder = new BackupBinder()};
                    return (T) bf.Deserialize(fs);
                }
            }
            catch
            {
                // Any failure, such as a missing file, a type the binder refuses or a result that
                // is not a T, yields null.
                return null;
            }
        }

        public void Remove()
        {
            File.Delete(FilePath);
        }

        /// <summary>
        ///     Restricts backup files to plain data types of the framework core and the application.
        /// </summary>
        private sealed class BackupBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Types are resolved only from the names in the stream; one that cannot be found
                // is refused.
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || typeof(Delegate).IsAssignableFrom(type) ||
                    type.FullName == "System.DelegateSerializationHolder" ||
                    (type.Namespace != null && type.Namespace.StartsWith("System.Security")))
                    throw new SerializationException("Type is not allowed in a backup: " + typeName);

                var assembly = type.Assembly;
                // Types from the core library, System and System.Core pass, as do those in any
                // assembly outside the global assembly cache, such as the application's own; other
                // GAC assemblies are refused.
                if (assembly != typeof(object).Assembly && assembly != typeof(Uri).Assembly &&
                    assembly != typeof(System.Linq.Enumerable).Assembly && assembly.GlobalAssemblyCache)
                    throw new SerializationException("Type is not allowed in a backup: " + typeName);

                return type;
            }
        }
    }
}
