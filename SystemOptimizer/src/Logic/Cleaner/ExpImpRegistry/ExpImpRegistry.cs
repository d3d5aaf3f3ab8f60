/*
 * Backs up registry keys and values marked for deletion into an XML file, and restores or deletes
 * such backup files. BackupRegistryKeys opens one writer in the backup folder under a time-based
 * name. It then walks each module's issue categories and writes each checked registry key or value
 * through xmlRegistry. The writer and root element are fields shared with the private helpers, so
 * those helpers only work during that call. RestoreBackup loads files back through xmlRegistry,
 * GetFilesList lists the backup files and DeleteBackupFiles removes them.
 */
using System;
using System.Collections.Generic;
using Norsarix;
using intfs;
using System.IO;
using frc;

namespace SystemOptimizer.Logic.Cleaner.ExpImpRegistry
{
    public class ExpImpRegistry
    {
        xmlElement _mRootElement;
        xmlWriter _xmlWriter;
        HashSet<string> m_setExportedKeys;

        public bool BackupRegistryKeys(IModule[] arrModules)
        {
            bool bResult = true;

            //open xml file and create root elment of registry backup
            _xmlWriter = new xmlWriter();
            string strFileName = Options.GetRegistryBackupFolder() + @"\" + GetFileName();

            _xmlWriter.open(strFileName);

            _mRootElement = new xmlElement("registry");

            // The finally block closes the file even when a module throws, but the closing root
            // tag is written only if every module was processed.
            try
            {
                foreach (var module in arrModules)
                {
                    BackupModuleRegistryIssues(module);
                }

                _mRootElement.writeClosingTag(_xmlWriter, -1, false, true);
            }
            finally
            {
                _xmlWriter.close();
            }
            return bResult;
        }

        public void RestoreBackup(List<string> lstFiles)
        {
            foreach (var file in lstFiles)
            {
                RestoreBackup(file);
            }
        }

        public bool DeleteBackupFiles(List<string> files)
        {
            bool bResult = true;
            foreach (var file in files)
            {
                // An exception from File.Delete stops the loop and leaves the later files in
                // place; a path that does not exist raises no exception.
                File.Delete(file);
            }

            return bResult;
        }

        public List<string> GetFilesList()
        {
            // The enumeration is copied into a new list, so callers get a fixed snapshot of the
            // folder.
            return new List<string>(DirectoryExtensions.EnumerateFiles(Options.GetRegistryBackupFolder()));
        }

        public void RestoreBackup(string fileName)
        {
            xmlReader reader = new xmlReader();
            xmlRegistry registry = new xmlRegistry();

            registry.loadAsXml(reader, fileName);
        }

        private void BackupModuleRegistryIssues(IModule module)
        {
            List<CategoryListIssues> categoryListIssueses = module.GetModuleInfo2().ListIssues;
            // A module with no issue list is skipped and adds nothing to the file.
            if (categoryListIssueses != null)
                foreach (var catIssue in categoryListIssueses)
                {
                    BackupModuleRegistryIssues(catIssue);
                }
        }

        private void BackupModuleRegistryIssues(CategoryListIssues cat)
        {
            var lstForDeleted = cat.ListObjectsForDelete;

            // The set is replaced for each category. A key repeated within one category is written
            // once, but a key that appears in two categories is written twice.
            m_setExportedKeys = new HashSet<string>();

            foreach (var ofdelete in lstForDeleted)
            {
                if (ofdelete.EType == EObjectType.otRegistryKey || ofdelete.EType == EObjectType.otRegistryValue)
                {
                    // Only checked items are exported; unchecked items and other object types are
                    // left out.
                    if (ofdelete.CheckForDelete)
                    {
                        // Keys and values alike are stored as their parent path and their own name.
                        string strKey = ofdelete.Path + @"\" + ofdelete.Name;

                        if (m_setExportedKeys.Add(strKey))
                        {
                            _mRootElement.write(_xmlWriter, 1, false, true);
                            xmlRegistry regKeys = new xmlRegistry();
                            regKeys.saveAsXml(_xmlWriter, false, strKey, "");
                        }
                    }
                }
            }
        }

        private static string GetFileName()
        {
            // DateTime.Now is formatted by the current culture. Colons and slashes are replaced so
            // the text is valid as a file name, e.g. a time part 10:30:05 becomes 10_30_05.
            var strFileName = DateTime.Now + ".xml";

            strFileName = strFileName.Replace(@":", "_");
            strFileName = strFileName.Replace(@"/", "_");
            return strFileName;
        }
    }
}
