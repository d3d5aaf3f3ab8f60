/*
 * Holds the issue counts and byte sizes of a cleaning run for each of the three areas and in
 * total, and keeps a display string beside each number. Each numeric setter stores its value and
 * then assigns the matching title property, which raises the change notice the view listens to.
 * Counts become text through ToStr and sizes through the ToSize extension. No setter derives one
 * value from another, so whoever fills in the summary must set TotalIssuesCount and TotalSize
 * alongside the per-area values.
 */
using GalaSoft.MvvmLight;
using SystemOptimizer.Extensions;

namespace SystemOptimizer.ViewModel
{

    /// <summary>
    /// Per-area and total summary of a cleaning run, with each number also kept as a display title.
    /// </summary>
    public class CleaningSummaryReportVM:ViewModelBase
    {
        /// <summary>
        /// Counts are long to match the ToStr parameter; the view reads the title strings built
        /// from them.
        /// </summary>
        private long _totalIssuesCount;
        private long _registryFixerIssuesCount;
        private long _diskCleanerIssuesCount;
        private long _privacySweeperIssuesCount;

        /// <summary>
        /// The title fields start out null, so a new summary shows empty text rather than "-" until
        /// each numeric setter has run at least once.
        /// </summary>
        private string _diskCleanerIssuesCountTitle;
        private string _diskCleanerSizeTitle;
        private string _privacySweeperIssuesCountTitle;
        private string _privacySweeperSizeTitle;
        private string _registryFixerIssuesCountTitle;
        private string _registryFixerSizeTitle;
        private string _totalIssuesCountTitle;
        private string _totalSizeTitle;
        private long _registryFixerSize;
        private long _diskCleanerSize;
        private long _privacySweeperSize;
        private long _totalSize;
        private bool _hasUndeletedObjects;


        public long RegistryFixerIssuesCount
        {
            get { return _registryFixerIssuesCount; }
            set
            {
                _registryFixerIssuesCount = value;
                // The count notice is raised before the title is rebuilt, so a handler for
                // RegistryFixerIssuesCount that reads RegistryFixerIssuesCountTitle still sees the
                // previous string.
                RaisePropertyChanged(() => RegistryFixerIssuesCount);
                RegistryFixerIssuesCountTitle = ToStr(value);
            }
        }

        public long DiskCleanerIssuesCount
        {
            get { return _diskCleanerIssuesCount; }
            set
            {
                _diskCleanerIssuesCount = value;
                // Same order as the registry count: the count notice first, then the title update
                // and its own notice.
                RaisePropertyChanged(() => DiskCleanerIssuesCount);
                DiskCleanerIssuesCountTitle = ToStr(value);
            }
        }

        public long PrivacySweeperIssuesCount
        {
            get { return _privacySweeperIssuesCount; }
            set
            {
                _privacySweeperIssuesCount = value;
                RaisePropertyChanged(() => PrivacySweeperIssuesCount);
                PrivacySweeperIssuesCountTitle = ToStr(value);
            }
        }

        /// <summary>
        /// The total and size setters raise change notices only for their titles, so bindings must
        /// use the title properties.
        /// </summary>
        public long TotalIssuesCount
        {
            get { return _totalIssuesCount; }
            set
            {
                // Setting the total does not add up the three area counts, so it can disagree with
                // them if the caller passes a different number.
                _totalIssuesCount = value;
                TotalIssuesCountTitle = ToStr(value);
            }
        }

        public long RegistryFixerSize
        {
            get { return _registryFixerSize; }
            set
            {
                _registryFixerSize = value;
                // Sizes skip the zero check that counts get in ToStr, so a size of 0 is formatted
                // by ToSize rather than shown as "-".
                RegistryFixerSizeTitle = _registryFixerSize.ToSize();
            }
        }

        public long DiskCleanerSize
        {
            get { return _diskCleanerSize; }
            set
            {
                _diskCleanerSize = value;
                DiskCleanerSizeTitle = _diskCleanerSize.ToSize();
            }
        }

        public long PrivacySweeperSize
        {
            get { return _privacySweeperSize; }
            set
            {
                _privacySweeperSize = value;
                PrivacySweeperSizeTitle = _privacySweeperSize.ToSize();
            }
        }

        public long TotalSize
        {
            get { return _totalSize; }
            set
            {
                // The total size is taken as given, not summed from RegistryFixerSize,
                // DiskCleanerSize and PrivacySweeperSize.
                _totalSize = value;
                TotalSizeTitle = _totalSize.ToSize();
            }
        }

        public string TotalIssuesCountTitle
        {
            get { return _totalIssuesCountTitle; }
            set
            {
                _totalIssuesCountTitle = value;
                RaisePropertyChanged(()=>TotalIssuesCountTitle);
            }
        }

        public string TotalSizeTitle
        {
            get { return _totalSizeTitle; }
            set
            {
                _totalSizeTitle = value;
                RaisePropertyChanged(()=>TotalSizeTitle);
            }
        }

        public string RegistryFixerIssuesCountTitle
        {
            get { return _registryFixerIssuesCountTitle; }
            set
            {
                _registryFixerIssuesCountTitle = value;
                RaisePropertyChanged(()=>RegistryFixerIssuesCountTitle);
            }
        }

        public string RegistryFixerSizeTitle
        {
            get { return _registryFixerSizeTitle; }
            set
            {
                _registryFixerSizeTitle = value;
                RaisePropertyChanged(()=>RegistryFixerSizeTitle);
            }
        }

        public string DiskCleanerIssuesCountTitle
        {
            get { return _diskCleanerIssuesCountTitle; }
            set
            {
                _diskCleanerIssuesCountTitle = value;
                RaisePropertyChanged(()=>DiskCleanerIssuesCountTitle);
            }
        }

        public string DiskCleanerSizeTitle
        {
            get { return _diskCleanerSizeTitle; }
            set
            {
                _diskCleanerSizeTitle = value;
                RaisePropertyChanged(()=>DiskCleanerSizeTitle);
            }
        }

        public string PrivacySweeperIssuesCountTitle
        {
            get { return _privacySweeperIssuesCountTitle; }
            set
            {
                _privacySweeperIssuesCountTitle = value;
                RaisePropertyChanged(()=>PrivacySweeperIssuesCountTitle);
            }
        }

        public string PrivacySweeperSizeTitle
        {
            get { return _privacySweeperSizeTitle; }
            set
            {
                _privacySweeperSizeTitle = value;
                RaisePropertyChanged(()=>PrivacySweeperSizeTitle);
            }
        }

        /// <summary>
        /// This flag is independent of every count and size; no code in this class sets it.
        /// </summary>
        public bool HasUndeletedObjects
        {
            get { return _hasUndeletedObjects; }
            set
            {
                _hasUndeletedObjects = value;
                RaisePropertyChanged(() => HasUndeletedObjects);
            }
        }

        /// <summary>
        /// Zero and negative counts are shown as "-"; for example 0 gives "-" and 12 gives "12".
        /// </summary>
        protected static string ToStr(long items)
        {
            string result = "-";
            // The test is strictly greater than zero, so 0 and -3 both keep "-", while 12000
            // becomes "12000" because the default long format adds no group separators.
            if (items > 0)
            {
                result = items.ToString();
            }
            return result;
        }
    }
}
