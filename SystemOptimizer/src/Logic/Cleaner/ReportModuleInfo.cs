/*
 * Accumulates item counts and sizes for a cleaning report, per category and per module. Each
 * AddCategoryInfo call adds to the named category's figures and to the module's running totals
 * together.
 */
using System.Collections.Generic;

namespace SystemOptimizer.Logic.Cleaner
{
    public class ReportModuleInfo
    {
        public Dictionary<string, ReportCategoryInfo> ListCategories;

        public string ModuleName { get; set; }
        public long TotalItems { get; set; }
        public long TotalSize { get; set; }


        public ReportModuleInfo(string moduleName)
        {
            ModuleName = moduleName;
        }

        /// <summary>
        /// Example: AddCategoryInfo("Temp", 100) followed by AddCategoryInfo("Temp", 50, 3) leaves
        /// Temp at 4 items and size 150, with TotalItems 4 and TotalSize 150. The totals therefore
        /// always equal the sums over all categories.
        /// </summary>
        public void AddCategoryInfo(string categoryName, long size, long itemsCount = 1)
        {
            // Created on the first add, so ListCategories stays null for a module that never had a
            // category added.
            if (ListCategories == null)
            {
                ListCategories = new Dictionary<string, ReportCategoryInfo>();
            }

            ReportCategoryInfo reportCategoryInfo = null;

            // Names are matched with the default case-sensitive comparison, so names that differ
            // only in case become separate entries.
            if (ListCategories.TryGetValue(categoryName, out reportCategoryInfo))
            {
                reportCategoryInfo.ItemsCount += itemsCount;
                reportCategoryInfo.Size += size;
            }
            else
            {
                reportCategoryInfo = new ReportCategoryInfo(categoryName,  size,itemsCount);
                ListCategories.Add(categoryName,reportCategoryInfo);
            }
            
            TotalItems += itemsCount;
            TotalSize += size;
        }
    }

    public class ReportCategoryInfo
    {
        public ReportCategoryInfo(string categoryName, long size, long items = 1)
        {
            Name = categoryName;
            ItemsCount = items;
            Size = size;
        }

        public string Name { get; set; }
        public long ItemsCount { get; set; }

        public long Size { get; set; }
    }
}
