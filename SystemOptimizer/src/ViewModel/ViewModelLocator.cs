/*
 * Exposes one read-only property per window or panel view model, and each getter builds and
 * returns its object filled with hard-coded values. No instance is cached: the locator has no
 * fields, so every read of a property runs its getter again and returns a fresh object, except
 * MainWindowVM, which returns null. Two bindings to the same property therefore get separate
 * instances, and a change made through one is not seen through the other. Dates come from
 * DateTime.Now at the moment of each read, so they shift between reads.
 */
using SystemOptimizer.ViewModel.Settings;
using intfs;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Plain class with no constructor and no state. Its properties take no input and hold no
    /// shared data.
    /// </summary>
    public class ViewModelLocator
    {

        /// <summary>
        /// Unlike the other properties, this getter builds nothing. Any consumer reading it must
        /// handle a null main window view model.
        /// </summary>
        public MainWindowVM MainWindowVM
        {
            get
            {
                // Always null, so anything bound through this property sees no data context from
                // the locator.
                return null;
            }

        }

        /// <summary>
        /// Builds a health view model whose state is preset to Unknown.
        /// </summary>
        public PCHealthVM PCHealthVM
        {
            get
            {
                // The constructor receives null, and State is then assigned after construction by
                // the object initializer. Anything the constructor sets in State is overwritten
                // with Unknown.
                return new PCHealthVM(null) { State = PCHealthState.Unknown };
            }
            
        }

        /// <summary>
        /// Returns a module summary for ModuleType.None with nested health and issues objects built
        /// inline.
        /// </summary>
        public ModuleInfoVM ModuleInfoVM {
            get
            {
                // LastScan is taken at read time. ModuleHealth is a new PCHealthVM set to Poor
                // rather than the Unknown used by the PCHealthVM property, and Issues is a new
                // IssuesVM with a count of zero. None of these nested objects are shared with the
                // objects that the PCHealthVM or IssuesVM properties return.
                return new ModuleInfoVM(ModuleType.None) { LastScan = DateTime.Now, ModuleHealth = new PCHealthVM(null) { State = PCHealthState.Poor }, ModuleVersion = "2.3", Issues = new IssuesVM (null, ModuleType.None){ FoundIssuesCount= 0}
                };
                
            }
        }

        /// <summary>
        /// Gives an issues view model for no particular module, with its found count set to zero.
        /// </summary>
        public IssuesVM IssuesVM {
            get
            {
                // The first constructor argument is null and the module is ModuleType.None.
                // FoundIssuesCount is assigned after construction, so it replaces any count the
                // constructor computed.
                return new IssuesVM (null, ModuleType.None) { FoundIssuesCount = 0 };
                
            }
        }

        /// <summary>
        /// Report window view model tied to ModuleType.None, created anew on each read.
        /// </summary>
        public ReportWindowVM ReportWindowVM
        {
            get

            {
                // No initializer follows the constructor, so every value in this object comes from
                // the ReportWindowVM constructor itself.
                return new ReportWindowVM(ModuleType.None);
            }
        }

        /// <summary>
        /// Assembles a settings window view model from three sub-view models, set one after another
        /// on a single instance before it is returned.
        /// </summary>
        public Settings.SettingsWindowVM SettingsWindow
        {
            get
            {
                // The instance is created first, and its sub-view models are assigned to it
                // afterward. Anything the SettingsWindowVM constructor set for these three
                // properties is replaced.
                SettingsWindowVM settingsWindowVm = new SettingsWindowVM();
                    // The general settings carry a list of five language entries. Only
                    // LanguageTitle is set on each, and the list order here is the order a
                    // consumer enumerating Languages sees.
                    settingsWindowVm.GeneralSettings = new GeneralSettingsVM()
                    {
                        Languages = new List<LanguageVM>() { new LanguageVM() { LanguageTitle = "English" }, new LanguageVM() {LanguageTitle = "German" }, new LanguageVM() {LanguageTitle = "French" }, new LanguageVM() {LanguageTitle = "Italian" }, new LanguageVM() {LanguageTitle = "Spanish" } }
                    };
                // Disk cleaner settings use only their constructor defaults.
                settingsWindowVm.DiskCleanerSettings = new DiskCleanerSettingsVM();
                 // Twelve backup entries, all with IsChecked true. Each BackupDate calls
                 // DateTime.Now separately, so the twelve timestamps can differ by a few ticks
                 // rather than being exactly equal.
                 settingsWindowVm.RegistryBackupSettings = new RegistryBackupSettingsVM() { RegistryBackups = new ObservableCollection<RegistryBackupVM>() {new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true}, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true}, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true}, new RegistryBackupVM() { BackupDate =DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true }, new RegistryBackupVM() { BackupDate = DateTime.Now, IsChecked = true } } };
                // The returned object already has all three sub-view models attached. No later
                // step changes it.
                return settingsWindowVm;
                       
            }
        }

        /// <summary>
        /// Alert view model built with its constructor defaults only, new on every read.
        /// </summary>
        public ScanningResultAlertVM ScanningResultAlertVm
        {
            get
            {
                // No initializer runs, so the alert's contents depend entirely on the
                // ScanningResultAlertVM constructor.
                return new ScanningResultAlertVM();
            }
        }


  
        /// <summary>
        /// Builds a cleaning report window holding three reports and selects the first one. The
        /// reports differ in date and in which module collections they fill.
        /// </summary>
        public CleaningReportWindowVM CleaningReportWindowVM
        {
            get
            {
                // Every item in the three reports is an IssueInfoVM with "some category", 10000L,
                // ProblemLevel.Medium and IssuesFound of 5. A filled collection has nine items, so
                // it holds 9 × 5 = 45 found issues. The first report fills registry, privacy and
                // disk collections, giving 135 in total. The second sets only registry and privacy
                // items, and the third only registry and disk items, giving 90 each. A collection
                // that an initializer does not set keeps whatever CleaningReportVM gives it by
                // default.
                var vm = new CleaningReportWindowVM()
                {
                    Reports = new ObservableCollection<CleaningReportVM>
                    {
                        new CleaningReportVM
                        {
                            // Report dates are relative to read time. The first is five days back,
                            // the second is now and the third is one day ahead, so the collection
                            // is already in ascending date order.
                            ReportDate = DateTime.Now.AddDays(-5),
                            RegistryFixerItems =
                                new ObservableCollection<IssueInfoVM>
                                {
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                },
                            PrivacySweeperItems = new ObservableCollection<IssueInfoVM>
                            {
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                            },
                            DiskCleanerItems = new ObservableCollection<IssueInfoVM>
                            {
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                            },
                        },
                        new CleaningReportVM
                        {
                            ReportDate = DateTime.Now,
                            RegistryFixerItems =
                                new ObservableCollection<IssueInfoVM>
                                {
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                },
                            PrivacySweeperItems = new ObservableCollection<IssueInfoVM>
                            {
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.PrivacySweeper, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                            },
                        },
                        new CleaningReportVM
                        {
                            ReportDate = DateTime.Now.AddDays(1),
                            RegistryFixerItems =
                                new ObservableCollection<IssueInfoVM>
                                {
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                    new IssueInfoVM(ModuleType.RegistryFixer, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                },
                            DiskCleanerItems=new ObservableCollection<IssueInfoVM>
                            {
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                                new IssueInfoVM(ModuleType.DiskCleaner, "some category", 10000L, ProblemLevel.Medium){IssuesFound = 5},
                            },
                        }
                    }
                };
                // Reports was just given three entries, so index 0 exists. It is the report dated
                // five days back, and the only one with all three module collections filled.
                // Selecting it after the initializer means SelectedReport refers to an object
                // inside Reports rather than a separate copy.
                vm.SelectedReport = vm.Reports[0];
                // Returns the window view model with its selection already set, so a consumer
                // reading SelectedReport right away gets a report instead of nothing.
                return vm;
                 
            }
        }

        /// <summary>
        /// Registration window view model, freshly built from its constructor on each read.
        /// </summary>
        public RegistrationWindowVM RegistrationWindowVM
        {
            get
            {
                // No properties are assigned here, so the registration window's initial state
                // comes from RegistrationWindowVM alone.
                return new RegistrationWindowVM();
            }
        }


        /// <summary>
        /// Static, so it can be called without a locator instance. Since the locator holds no
        /// fields or cached objects, calling it changes nothing; view models already handed out
        /// stay with whoever read them.
        /// </summary>
        public static void Cleanup()
        {

        }



    }
}
