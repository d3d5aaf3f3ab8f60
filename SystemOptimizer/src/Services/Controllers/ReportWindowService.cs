/*
 * Builds the report view model from three cleaning modules and writes the user's selections back
 * to them. FillWindow creates fresh module objects and loads each one. Categories with a positive
 * issue count become category and issue view models, and a module is added only if it ends up with
 * issues. SaveWindow walks the same view models, copies each issue's check state onto its linked
 * object and saves the module. The module objects are instance state shared by both calls, so
 * FillWindow must run before SaveWindow on the same instance.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;

using ModuleType = intfs.ModuleType;
using EObjectType = intfs.EObjectType;

using ModuleInfo = intfs.ModuleInfo2;

using SystemOptimizer.ViewModel;
using SystemOptimizer.Helpers;

namespace SystemOptimizer.Services.Controllers {
    public class ReportWindowService {
        private ModuleInfo _moduleInfoRegistryFixer;
        private ModuleInfo _moduleInfoDiskCleaner;
        private ModuleInfo _moduleInfoPrivacySweeper;

        /// <summary>
        /// Fixed order in which modules are loaded and added to the report: registry, disk,
        /// privacy.
        /// </summary>
        private static ModuleType[] _arrModuleTypes = { ModuleType.RegistryFixer, ModuleType.DiskCleaner, ModuleType.PrivacySweeper };

        ReportWindowVM _viewModel;

        /// <summary>
        /// Set only while FillWindow runs and cleared at its end; it is not reset if FillWindow
        /// throws.
        /// </summary>
        private bool _isInitProcess = false;
        public bool IsInitProcess {
            get {
                return _isInitProcess;
            }
        }

        private static ReportWindowService _instance = null;

        public static ReportWindowService GetInstance() {
            if ( _instance == null)
            {
                _instance = new ReportWindowService();
            }
            return _instance;
        }


        /// <summary>
        /// Re-creates the module objects on every call, so each fill works on newly loaded data.
        /// Modules with no issues are left out, and SelectModule runs only after all modules are
        /// added.
        /// </summary>
        public void FillWindow(ReportWindowVM viewModel) {
            _isInitProcess = true;
            InitModules();

            ModuleInfoVM moduleInfoVM;
            foreach (ModuleType mt in _arrModuleTypes)
            {
                moduleInfoVM = FillModule(mt);
                if (moduleInfoVM != null )
                {
                    viewModel.Modules.Add(moduleInfoVM);
                }
            }

            viewModel.SelectModule();
           _isInitProcess = false;
        }

        /// <summary>
        /// Works on the module objects from the last FillWindow, because GetModuleInfo reads those
        /// fields; before any fill they are null and Save throws.
        /// </summary>
        public void SaveWindow(ReportWindowVM viewModel)  {
            _viewModel = viewModel;
            foreach (ModuleInfoVM miv in _viewModel.Modules) {
                SaveModule(miv);
            }
        }

        /// <summary>
        /// Pushes each issue's IsChecked onto the ObjectForDelete it was built from, then saves the
        /// module. Registry hive objects skipped during fill keep their loaded CheckForDelete
        /// value.
        /// </summary>
        protected void SaveModule(ModuleInfoVM moduleInfoVM) {
            ModuleInfo mi = this.GetModuleInfo(moduleInfoVM.ModuleType);
            foreach ( CategoryInfoVM cat in moduleInfoVM.Categories) {
                foreach ( IssueObjectVM iss in cat.Issues) {
                    iss.ObjectForDelete.CheckForDelete = iss.IsChecked;
                }
            }
            mi.Save();
        }

        protected ReportWindowService() {
        }

        /// <summary>
        /// Each non-hive object becomes one issue and raises both the module and the category
        /// counters, so FoundIssuesCount equals the sum of the category IssuesCount values. Returns
        /// null when no issue was made, including when every category is empty or holds only hives.
        /// </summary>
        protected ModuleInfoVM FillModule(ModuleType mt) {
            ModuleInfo moduleInfo = GetModuleInfo(mt);
            moduleInfo.Load();

            ModuleInfoVM moduleInfoVM = new ModuleInfoVM(mt);
            moduleInfoVM.FoundIssuesCount = 0;
            long commonCategoryParam;
            CategoryInfoVM catVM;
            foreach (intfs.CategoryListIssues cat in moduleInfo.ListIssues) {
                commonCategoryParam = cat.GetCategoryParamValue(intfs.ModuleParam.IssuesCount);
                // Categories whose issue count is zero or less are skipped entirely.
                if (commonCategoryParam > 0) {
                    catVM = new CategoryInfoVM();
                    catVM.Title = cat.Name;

                    // Initial check state is taken from the first object in the category
                    catVM.IsChecked = cat.ListObjectsForDelete[0].CheckForDelete;
                    IssueObjectVM iov;
                    foreach (intfs.ObjectForDelete obj in cat.ListObjectsForDelete) {
                        // Registry hive objects are neither listed nor counted.
                        if (obj.EType != intfs.EObjectType.RegHive){
                        iov = new IssueObjectVM();
                        iov.ObjectName = obj.Name;
                        iov.Path = obj.Path;
                        iov.IsChecked = obj.CheckForDelete;
                        iov.Size = obj.Size;
                        iov.Type = GetObjectTypeAsString(obj.EType);

                        iov.ObjectForDelete = obj; // Для дальнейшей обработки выбора объекта в отчете

                        moduleInfoVM.FoundIssuesCount++;
                        catVM.IssuesCount++;
                        catVM.Issues.Add(iov);
                        }
                    }
                    // A category is added even when all its objects were hives, so it can have no
                    // issues.
                    moduleInfoVM.Categories.Add(catVM);
                }
            }
            if (moduleInfoVM.FoundIssuesCount > 0)
            {
                foreach (CategoryInfoVM cat in moduleInfoVM.Categories)
                {
                    // Tri-state: all checked gives true, none gives false, and a mix gives null.
                    // Example: one checked and one unchecked issue gives null. A category with no
                    // issues gets true, since All over an empty list is true.
                    if (cat.Issues.All(x => x.IsChecked == true))
                    {
                        cat.IsChecked = true;
                    }
                    else if (cat.Issues.All(x => x.IsChecked == false))
                    {
                        cat.IsChecked = false;
                    }
                    else
                    {
                        cat.IsChecked = null;
                    }
                }
                moduleInfoVM.Title = ModuleInfoHelper.GetModuleName(mt);
                moduleInfoVM.ImageUrl = GetPictureUrl(mt);
                // Same rule over categories. A null category matches neither test, so any mixed
                // category makes the module null.
                if (moduleInfoVM.Categories.All(x => x.IsChecked == true))
                {
                    moduleInfoVM.IsChecked = true;
                }
                else if (moduleInfoVM.Categories.All(x => x.IsChecked == false))
                {
                    moduleInfoVM.IsChecked = false;
                }
                else
                {
                    moduleInfoVM.IsChecked = null;
                }
            }
            else
            {
                moduleInfoVM = null;
            }
            return moduleInfoVM;
        }

        /// <summary>
        /// Any other module type gives null.
        /// </summary>
        protected static string GetPictureUrl(ModuleType mt) {
            string result = null;
            if (mt == ModuleType.DiskCleaner) {
                result = "pack://application:,,,/Resources/img/disk-cleaner-icon-small.png";
            }
            else if (mt == ModuleType.PrivacySweeper) {
                result = "pack://application:,,,/Resources/img/privacy-sweeper-icon-small.png";
            }
            else if (mt == ModuleType.RegistryFixer)
            {
                result = "pack://application:,,,/Resources/img/registry-cleaner-icon-small.png";
            }
            return result;
        }

        /// <summary>
        /// Labels come from application resources by key, and FindResource throws if a key is
        /// missing. Types not listed here, such as RegHive, give null.
        /// </summary>
        protected static string GetObjectTypeAsString(EObjectType ot) {
            string result = null;
            if (ot == EObjectType.otFile) {
                result = (string)App.Current.FindResource("ReportWindow_ObjectTypeFile");
            } else if (ot == EObjectType.otRegistryKey) {
                result = (string)App.Current.FindResource("ReportWindow_ObjectTypeRegKey");
            } else if (ot == EObjectType.otRegistryValue) {
                result = (string)App.Current.FindResource("ReportWindow_ObjectTypeRegValue");
            } else if (ot == EObjectType.Clipboard) {
                result = (string)App.Current.FindResource("ReportWindow_ObjectTypeClipboard");
            } else if (ot == EObjectType.RecycleBin) {
                result = (string)App.Current.FindResource("ReportWindow_ObjectTypeRecycled");
            }
            
            return result;
        }

        /// <summary>
        /// Gives null for any other type, or before InitModules has run.
        /// </summary>
        private ModuleInfo GetModuleInfo(ModuleType mt) {
            ModuleInfo moduleInfo = null;
            if (mt == ModuleType.RegistryFixer) {
                moduleInfo = _moduleInfoRegistryFixer;
            } else if (mt == ModuleType.DiskCleaner) {
                moduleInfo = _moduleInfoDiskCleaner;
            } else if (mt == ModuleType.PrivacySweeper) {
                moduleInfo = _moduleInfoPrivacySweeper;
            }
            return moduleInfo;
        }

        /// <summary>
        /// Called at the start of each FillWindow, so objects from an earlier fill are dropped and
        /// a later SaveWindow saves these.
        /// </summary>
        private void InitModules() {
            _moduleInfoRegistryFixer = new ModuleInfo( ModuleType.RegistryFixer, false );
            _moduleInfoDiskCleaner = new ModuleInfo( ModuleType.DiskCleaner, false );
            _moduleInfoPrivacySweeper = new ModuleInfo( ModuleType.PrivacySweeper, false );
        }

    }
}
