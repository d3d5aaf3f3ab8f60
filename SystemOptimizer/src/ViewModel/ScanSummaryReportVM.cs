using GalaSoft.MvvmLight;
using SystemOptimizer.Extensions;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Summary of issue counts and reclaimable size per module, with their display strings.
    /// </summary>
    public class ScanSummaryReportVM : ViewModelBase
    {
        #region RegistryFixerIssuesCount

        /// <summary>
        /// The <see cref="RegistryFixerIssuesCount" /> property's name.
        /// </summary>
        public const string RegistryFixerIssuesCountPropertyName = "RegistryFixerIssuesCount";

        private long _registryFixerIssuesCount = 0;





        /// <summary>
        /// Sets and gets the RegistryFixerIssuesCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long RegistryFixerIssuesCount
        {
            get
            {
                return _registryFixerIssuesCount;
            }

            set
            {
                _registryFixerIssuesCount = value;
                RaisePropertyChanged(RegistryFixerIssuesCountPropertyName);
                // Each count setter also refreshes its title, so a count of zero or less shows
                // "-".
                RegistryFixerIssuesCountTitle = ToStr(value);
            }
        }

        #endregion

        #region DiskCleanerIssuesCount

        /// <summary>
        /// The <see cref="DiskCleanerIssuesCount" /> property's name.
        /// </summary>
        public const string DiskCleanerIssuesCountPropertyName = "DiskCleanerIssuesCount";

        private long _diskCleanerIssuesCount = 0;

        /// <summary>
        /// Sets and gets the DiskCleanerIssuesCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long DiskCleanerIssuesCount
        {
            get
            {
                return _diskCleanerIssuesCount;
            }

            set
            {
                _diskCleanerIssuesCount = value;
                RaisePropertyChanged(DiskCleanerIssuesCountPropertyName);
                DiskCleanerIssuesCountTitle = ToStr(value);
            }
        }

        #endregion

        #region PrivacySweeperIssuesCount

        /// <summary>
        /// The <see cref="PrivacySweeperIssuesCount" /> property's name.
        /// </summary>
        public const string PrivacySweeperIssuesCountPropertyName = "PrivacySweeperIssuesCount";

        private long _privacySweeperIssuesCount = 0;

        /// <summary>
        /// Sets and gets the PrivacySweeperIssuesCount property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public long PrivacySweeperIssuesCount
        {
            get
            {
                return _privacySweeperIssuesCount;
            }

            set
            {
                _privacySweeperIssuesCount = value;
                RaisePropertyChanged(PrivacySweeperIssuesCountPropertyName);
                PrivacySweeperIssuesCountTitle = ToStr(value);
            }
        }

        #endregion

        #region TotalIssuesCount

        /// <summary>
        /// TotalIssuesCount and the size properties raise no change event of their own. Only their
        /// title properties notify the view.
        /// </summary>
        private long _totalIssuesCount = 0;

        /// <summary>
        /// Sets and gets the TotalIssuesCount property.
        /// </summary>
        public long TotalIssuesCount
        {
            get
            {
                return _totalIssuesCount;
            }

            set
            {
                _totalIssuesCount = value;
                TotalIssuesCountTitle = ToStr(value);
            }
        }

        #endregion

        #region RegistryFixerSize

        private long _registryFixerSize = 0;

        /// <summary>
        /// Sets and gets the RegistryFixerSize property.
        /// </summary>
        public long RegistryFixerSize
        {
            get
            {
                return _registryFixerSize;
            }

            set
            {
                _registryFixerSize = value;
                RegistryFixerSizeTitle = _registryFixerSize.ToSize();
            }
        }

        #endregion

        #region DiskCleanerSize

        private long _diskCleanerSize = 0;

        /// <summary>
        /// Sets and gets the DiskCleanerSize property.
        /// </summary>
        public long DiskCleanerSize
        {
            get
            {
                return _diskCleanerSize;
            }

            set
            {
                _diskCleanerSize = value;
                DiskCleanerSizeTitle = _diskCleanerSize.ToSize();
            }
        }

        #endregion

        #region PrivacySweeperSize

        private long _privacySweeperSize = 0;

        /// <summary>
        /// Sets and gets the PrivacySweeperSize property.
        /// </summary>
        public long PrivacySweeperSize
        {
            get
            {
                return _privacySweeperSize;
            }

            set
            {
                _privacySweeperSize = value;
                PrivacySweeperSizeTitle = _privacySweeperSize.ToSize();
            }
        }

        #endregion

        #region TotalSize
        
        private long _totalSize = 0;

        /// <summary>
        /// Sets and gets the TotalSize property.
        /// </summary>
        public long TotalSize
        {
            get
            {
                return _totalSize;
            }

            set
            {
                
                _totalSize = value;
                TotalSizeTitle = _totalSize.ToSize();
            }
        }

        #endregion

        #region TotalIssuesCountTitle

        /// <summary>
        /// The <see cref="TotalIssuesCountTitle" /> property's name.
        /// </summary>
        public const string TotalIssuesCountTitlePropertyName = "TotalIssuesCountTitle";

        private string _totalIssuesCountTitle;

        /// <summary>
        /// Sets and gets the TotalIssuesCountTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string TotalIssuesCountTitle
        {
            get
            {
                return _totalIssuesCountTitle;
            }

            set
            {
                _totalIssuesCountTitle = value;
                RaisePropertyChanged(TotalIssuesCountTitlePropertyName);
            }
        }

        #endregion

        #region TotalSizeTitle

        /// <summary>
        /// The <see cref="TotalSizeTitle" /> property's name.
        /// </summary>
        public const string TotalSizeTitlePropertyName = "TotalSizeTitle";

        private string _totalSizeTitle;

        /// <summary>
        /// Sets and gets the TotalSizeTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string TotalSizeTitle
        {
            get
            {
                return _totalSizeTitle;
            }

            set
            {

                _totalSizeTitle = value;
                RaisePropertyChanged(TotalSizeTitlePropertyName);
            }
        }

        #endregion

        #region RegistryFixerIssuesCountTitle

        /// <summary>
        /// The <see cref="RegistryFixerIssuesCountTitle" /> property's name.
        /// </summary>
        public const string RegistryFixerIssuesCountTitlePropertyName = "RegistryFixerIssuesCountTitle";

        private string _registryFixerIssuesCountTitle;

        /// <summary>
        /// Sets and gets the RegistryFixerIssuesCountTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string RegistryFixerIssuesCountTitle
        {
            get
            {
                return _registryFixerIssuesCountTitle;
            }

            set
            {

                _registryFixerIssuesCountTitle = value;
                RaisePropertyChanged(RegistryFixerIssuesCountTitlePropertyName);
            }
        }

        #endregion

        #region RegistryFixerSizeTitle

        /// <summary>
        /// The <see cref="RegistryFixerSizeTitle" /> property's name.
        /// </summary>
        public const string RegistryFixerSizeTitlePropertyName = "RegistryFixerSizeTitle";

        private string _registryFixerSizeTitle;

        /// <summary>
        /// Sets and gets the RegistryFixerSizeTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string RegistryFixerSizeTitle
        {
            get
            {
                return _registryFixerSizeTitle;
            }

            set
            {
                _registryFixerSizeTitle = value;
                RaisePropertyChanged(RegistryFixerSizeTitlePropertyName);
            }
        }

        #endregion

        #region DiskCleanerIssuesCountTitle

        /// <summary>
        /// The <see cref="DiskCleanerIssuesCountTitle" /> property's name.
        /// </summary>
        public const string DiskCleanerIssuesCountTitlePropertyName = "DiskCleanerIssuesCountTitle";

        private string _diskCleanerIssuesCountTitle;

        /// <summary>
        /// Sets and gets the DiskCleanerIssuesCountTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string DiskCleanerIssuesCountTitle
        {
            get
            {
                return _diskCleanerIssuesCountTitle;
            }

            set
            {

                _diskCleanerIssuesCountTitle = value;
                RaisePropertyChanged(DiskCleanerIssuesCountTitlePropertyName);
            }
        }

        #endregion

        #region DiskCleanerSizeTitle

        /// <summary>
        /// The <see cref="DiskCleanerSizeTitle" /> property's name.
        /// </summary>
        public const string DiskCleanerSizeTitlePropertyName = "DiskCleanerSizeTitle";

        private string _diskCleanerSizeTitle;

        /// <summary>
        /// Sets and gets the DiskCleanerSizeTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string DiskCleanerSizeTitle
        {
            get
            {
                return _diskCleanerSizeTitle;
            }

            set
            {

                _diskCleanerSizeTitle = value;
                RaisePropertyChanged(DiskCleanerSizeTitlePropertyName);
            }
        }

        #endregion

        #region PrivacySweeperIssuesCountTitle

        /// <summary>
        /// The <see cref="PrivacySweeperIssuesCountTitle" /> property's name.
        /// </summary>
        public const string PrivacySweeperIssuesCountTitlePropertyName = "PrivacySweeperIssuesCountTitle";

        private string _privacySweeperIssuesCountTitle;

        /// <summary>
        /// Sets and gets the PrivacySweeperIssuesCountTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string PrivacySweeperIssuesCountTitle
        {
            get
            {
                return _privacySweeperIssuesCountTitle;
            }

            set
            {

                _privacySweeperIssuesCountTitle = value;
                RaisePropertyChanged(PrivacySweeperIssuesCountTitlePropertyName);
            }
        }

        #endregion

        #region PrivacySweeperSizeTitle

        /// <summary>
        /// The <see cref="PrivacySweeperSizeTitle" /> property's name.
        /// </summary>
        public const string PrivacySweeperSizeTitlePropertyName = "PrivacySweeperSizeTitle";

        private string _privacySweeperSizeTitle;

        /// <summary>
        /// Sets and gets the PrivacySweeperSizeTitle property.
        /// Changes to that property's value raise the PropertyChanged event. 
        /// </summary>
        public string PrivacySweeperSizeTitle
        {
            get
            {
                return _privacySweeperSizeTitle;
            }

            set
            {

                _privacySweeperSizeTitle = value;
                RaisePropertyChanged(PrivacySweeperSizeTitlePropertyName);
            }
        }

        #endregion
        /// <summary>
        /// A count greater than zero is shown as its number, and zero or a negative count as "-".
        /// For example, 0 gives "-" and 12 gives "12".
        /// </summary>
        protected static string ToStr(long items)
        {
            string res = "-";
            if (items > 0)
            {
                res = items.ToString();
            }
            return res;
        }
    }
}
