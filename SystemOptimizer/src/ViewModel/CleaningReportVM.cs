/*
 * Holds one cleaning report for the view: three observable lists of issue view models, its date
 * and running totals. It saves and loads the report as a CleaningReportBackup file through the
 * SerializableVM base. Saving converts each item to an IssueInfo and names the file from
 * ReportDate. Loading reads FilePath, which the path constructor sets only for a parsable .crb
 * file name, and rebuilds the lists. Any add, remove or reset on a list recomputes TotalCount and
 * TotalSizeTitle, as does a successful load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Forms;
using SystemOptimizer.Contracts;
using SystemOptimizer.Extensions;

namespace SystemOptimizer.ViewModel
{
    public class CleaningReportVM : SerializableVM<CleaningReportBackup>
    {
        private DateTime _reportDate;
        private string _reportDateTitle;
        private string _reportShortDateTitle;
        private int _totalCount;
        private string _totalSizeTitle;
        private bool? _isChecked;

        public CleaningReportVM()
        {
            RegistryFixerItems = new ObservableCollection<IssueInfoVM>();
            DiskCleanerItems = new ObservableCollection<IssueInfoVM>();
            PrivacySweeperItems = new ObservableCollection<IssueInfoVM>();
            RegistryFixerItems.CollectionChanged += onItemsCollectionChanged;
            DiskCleanerItems.CollectionChanged += onItemsCollectionChanged;
            PrivacySweeperItems.CollectionChanged += onItemsCollectionChanged;


        }

        /// <summary>
        /// FilePath stays unset unless PathToDate can read a date from the path and the extension
        /// is exactly .crb in lower case; the window's loader skips reports whose FilePath stays
        /// null. The date comes from the file name, and the file contents are not read until
        /// Deserialize.
        /// </summary>
        public CleaningReportVM(string path) : this()
        {
            if (PathToDate(path) != null && System.IO.Path.GetExtension(path) == ".crb")
            {
                ReportDate = PathToDate(path).Value;
                FilePath = path;
            }
        }


        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                RaisePropertyChanged(() => IsChecked);
            }
        }

        /// <summary>
        /// Setting the date also refreshes both display strings, formatted with the current
        /// culture, so callers only need to set ReportDate.
        /// </summary>
        public DateTime ReportDate
        {
            get { return _reportDate; }
            set
            {
                _reportDate = value;
                ReportDateTitle = _reportDate.ToString();
                ReportShortDateTitle = _reportDate.ToShortDateString();
                RaisePropertyChanged(() => ReportDate);
            }
        }

        public string ReportDateTitle
        {
            get { return _reportDateTitle; }
            set
            {
                _reportDateTitle = value;
                RaisePropertyChanged(() => ReportDateTitle);
            }
        }

        public string ReportShortDateTitle
        {
            get { return _reportShortDateTitle; }
            set
            {
                _reportShortDateTitle = value;
                RaisePropertyChanged(() => ReportShortDateTitle);
            }
        }

        public int TotalCount
        {
            get { return _totalCount; }
            private set
            {
                _totalCount = value;
                RaisePropertyChanged(() => TotalCount);
            }
        }

        public string TotalSizeTitle
        {
            get { return _totalSizeTitle; }
            private set
            {
                _totalSizeTitle = value;
                RaisePropertyChanged(() => TotalSizeTitle);
            }
        }

        public ObservableCollection<IssueInfoVM> RegistryFixerItems { get; set; }
        public ObservableCollection<IssueInfoVM> DiskCleanerItems { get; set; }
        public ObservableCollection<IssueInfoVM> PrivacySweeperItems { get; set; }


        public void Serialize()
        {
            // The file name comes from ReportDate; for the window to find the file again,
            // PathToDate must parse what DateToPath produces and the extension must come out as
            // .crb.
            FilePath = DateToPath(ReportDate, "crb");
            Serialize(FilePath,
                      new CleaningReportBackup
                          {
                              Date = ReportDate,
                              DiskCleanerItems = DiskCleanerItems.Select(ToIssueInfo).ToList(),
                              PrivacySweeperItems = PrivacySweeperItems.Select(ToIssueInfo).ToList(),
                              RegistryFixerItems = RegistryFixerItems.Select(ToIssueInfo).ToList()
                          });
        }

        public void Deserialize()
        {
            CleaningReportBackup deserializeResult = Deserialize(FilePath);
            if (deserializeResult != null)
            {
                ReportDate = deserializeResult.Date;
                // The new collections get the constructor's CollectionChanged handler, so later
                // edits still update the totals; UpdateTotalValues is called by hand below for
                // the loaded items.
                DiskCleanerItems =
                    new ObservableCollection<IssueInfoVM>(deserializeResult.DiskCleanerItems.Select(ToIssueInfoVM));
                PrivacySweeperItems =
                    new ObservableCollection<IssueInfoVM>(deserializeResult.PrivacySweeperItems.Select(ToIssueInfoVM));
                RegistryFixerItems =
                    new ObservableCollection<IssueInfoVM>(deserializeResult.RegistryFixerItems.Select(ToIssueInfoVM));
                // The replaced collections carried the constructor's subscriptions, so each new
                // one is subscribed here. These properties raise no change notification, so a view
                // only sees the new lists if it binds after this call; the window's loader
                // deserializes each report before adding it.
                DiskCleanerItems.CollectionChanged += onItemsCollectionChanged;
                PrivacySweeperItems.CollectionChanged += onItemsCollectionChanged;
                RegistryFixerItems.CollectionChanged += onItemsCollectionChanged;

                UpdateTotalValues();
            }
        }


        /// <summary>
        /// Copies the five IIssueInfo fields into a new view model, setting IssuesFound after
        /// construction; ToIssueInfo does the reverse into the serializable record, and Serialize
        /// and Deserialize use the pair to move items between file and view.
        /// </summary>
        public static IssueInfoVM ToIssueInfoVM(IIssueInfo issueInfo)
        {
            return new IssueInfoVM(issueInfo.ModuleType, issueInfo.CategoryTitle, issueInfo.Size,
                                   issueInfo.ProblemLevel)
                       {
                           IssuesFound = issueInfo.IssuesFound
                       };
        }



        public static IssueInfo ToIssueInfo(IIssueInfo issueInfo)
        {
            return new IssueInfo
                       {
                           ModuleType = issueInfo.ModuleType,
                           CategoryTitle = issueInfo.CategoryTitle,
                           Size = issueInfo.Size,
                           ProblemLevel = issueInfo.ProblemLevel,
                           IssuesFound = issueInfo.IssuesFound,
                       };
        }

        /// <summary>
        /// The same folder is built separately in CleaningReportWindowVM.LoadData, so a change here
        /// must be made there too.
        /// </summary>
        protected override string FolderPath
        {
            get { return System.IO.Path.GetDirectoryName(Application.ExecutablePath) + "\\CleaningReport"; }
        }

        private void onItemsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateTotalValues();
        }

        /// <summary>
        /// Sums over all three lists, e.g. items with IssuesFound 3 and 5 and sizes 1000 and 2048
        /// give TotalCount 8 and ToSize applied to 3048. It runs only on collection changes, so
        /// editing IssuesFound or Size on an item already in a list leaves the totals unchanged.
        /// </summary>
        private void UpdateTotalValues()
        {
            TotalCount = RegistryFixerItems.Sum(x => x.IssuesFound) + DiskCleanerItems.Sum(x => x.IssuesFound) +
                         PrivacySweeperItems.Sum(x => x.IssuesFound);

            TotalSizeTitle = (RegistryFixerItems.Sum(x => x.Size) + DiskCleanerItems.Sum(x => x.Size) +
                              PrivacySweeperItems.Sum(x => x.Size)).ToSize();
        }
    }
}
