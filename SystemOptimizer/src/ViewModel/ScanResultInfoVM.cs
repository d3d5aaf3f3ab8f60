/*
 * Turns raw scan results (an issue count, a size in bytes and a severity level) into the text,
 * brushes, font weights and icon that a WPF view binds to. Each of the IssueCount and Size setters
 * recomputes its own title, brush and weight and raises change notifications for each of them.
 * Setting ProblemLevel runs setProblemLevelData, which reads IssueCount to pick the severity icon,
 * title and brush. Because of that, IssueCount should be set before ProblemLevel: changing
 * IssueCount afterwards does not refresh the level display.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight;
using SystemOptimizer.Extensions;
using intfs;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Scan summary; a negative issue count or size means "not scanned" and is shown greyed out
    /// with a label in place of the number.
    /// </summary>
    public class ScanResultInfoVM : ViewModelBase
    {
        /// <summary>
        /// Pack URIs point at image resources in the application assembly: one for each severity
        /// plus a neutral one. setProblemLevelData turns the chosen one into a BitmapImage.
        /// </summary>
        readonly string _lowestLevelImageUri = "pack://application:,,,/Resources/img/problems-level-lowest2.png";
        readonly string _lowLevelImageUri = "pack://application:,,,/Resources/img/problems-level-low2.png";
        readonly string _mediumLevelImageUri = "pack://application:,,,/Resources/img/problems-level-medium2.png";
        readonly string _highLevelImageUri = "pack://application:,,,/Resources/img/problems-level-high2.png";
        readonly string _highestLevelImageUri = "pack://application:,,,/Resources/img/problems-level-highest2.png";
        readonly string _noLevelImageUri = "pack://application:,,,/Resources/img/problems-level-no2.png";

        /// <summary>
        /// Colour strings in #AARRGGBB form, parsed by BrushConverter in setProblemLevelData for
        /// the LevelBrush of the matching severity.
        /// </summary>
        readonly string _lowestLevelTitleBrush = "#FF7c910a";
        readonly string _lowLevelTitleBrush = "#FFb1b31b";
        readonly string _mediumLevelTitleBrush = "#FFd9b00e";
        readonly string _highLevelTitleBrush = "#FFe28414";
        readonly string _highestLevelTitleBrush = "#FFf24d0b";
        readonly string _noLevelTitleBrush = "#FF999999";

        /// <summary>
        /// Shared by IssueCount and Size: the normal colour marks a scanned value (zero or more),
        /// the unknown colour a negative one.
        /// </summary>
        readonly string _normalBrush = "#FFf56800";
        readonly string _unknownBrush = "#FF999999";

        /// <summary>
        /// Paired with the two brushes above: bold for scanned values, regular for the not-scanned
        /// label.
        /// </summary>
        readonly System.Windows.FontWeight _normalFontWeight = FontWeights.Bold;
        readonly System.Windows.FontWeight _unknownFontWeight = FontWeights.Regular;

        private int _issueCount;
        /// <summary>
        /// Setting this does not call setProblemLevelData, so LevelIcon and LevelTitle keep
        /// whatever the last ProblemLevel assignment computed.
        /// </summary>
        public int IssueCount
        {
            get { return _issueCount; }
            set
            {
                _issueCount = value;
                // Zero still counts as scanned and shows "0"; only negative values switch to the
                // not-scanned label.
                IssueCountTitle = _issueCount >= 0 ? _issueCount.ToString() : (String)Application.Current.FindResource("ScanningResultDialog_NotScannedLabel");
                // A new converter and a new brush are made on every assignment, even when the
                // value is unchanged.
                var converter = new System.Windows.Media.BrushConverter();
                IssueCountBrush = _issueCount >= 0 ? (Brush) converter.ConvertFrom(_normalBrush) : (Brush) converter.ConvertFrom(_unknownBrush);
                IssueCountFontWeight = _issueCount >= 0 ? _normalFontWeight : _unknownFontWeight;
                // The notification for IssueCount itself comes last, after the title, brush and
                // weight setters have already raised theirs.
                RaisePropertyChanged(() => IssueCount);
            }
        }

        private String _issueCountTitle;
        public String IssueCountTitle
        {
            get { return _issueCountTitle; }
            set
            {
                _issueCountTitle = value;
                RaisePropertyChanged(() => IssueCountTitle);
            }
        }

        private Brush _issueCountBrush;
        public Brush IssueCountBrush
        {
            get { return _issueCountBrush; }
            set
            {
                _issueCountBrush = value;
                RaisePropertyChanged(() => IssueCountBrush);
            }
        }

        private System.Windows.FontWeight _issueCountFontWeight;
        public System.Windows.FontWeight IssueCountFontWeight
        {
            get { return _issueCountFontWeight; }
            set
            {
                _issueCountFontWeight = value;
                RaisePropertyChanged(() => IssueCountFontWeight);
            }
        }

        private long _size;
        public long Size
        {
            get { return _size; }
            set
            {
                _size = value;
                // Example: a Size of -1 shows the not-scanned label in grey and regular weight,
                // while 0 is formatted as a size in the normal colour.
                SizeTitle = _size >= 0 ? _size.ToSize() : (String)Application.Current.FindResource("ScanningResultDialog_NotScannedLabel");
                var converter = new System.Windows.Media.BrushConverter();
                SizeBrush = _size >= 0 ? (Brush)converter.ConvertFrom(_normalBrush) : (Brush)converter.ConvertFrom(_unknownBrush);
                SizeTitleFontWeight = _size >= 0 ? _normalFontWeight : _unknownFontWeight;
                RaisePropertyChanged(() => Size);
            }
        }

        private String _sizeTitle;
        public String SizeTitle
        {
            get { return _sizeTitle; }
            set
            {
                _sizeTitle = value;
                RaisePropertyChanged(() => SizeTitle);
            }
        }

        private Brush _sizeBrush;
        public Brush SizeBrush
        {
            get { return _sizeBrush; }
            set 
            { 
                _sizeBrush = value;
                RaisePropertyChanged(() => SizeBrush);
            }
        }

        private System.Windows.FontWeight _sizeTitleFontWeight;
        public System.Windows.FontWeight SizeTitleFontWeight
        {
            get { return _sizeTitleFontWeight; }
            set
            {
                _sizeTitleFontWeight = value; 
                RaisePropertyChanged(() => SizeTitleFontWeight);
            }
        }

        private ImageSource _levelIcon;
        /// <summary>
        /// Set to null only when setProblemLevelData ends with an empty icon URI, which happens for
        /// a level that no switch case handles.
        /// </summary>
        public ImageSource LevelIcon 
        {
            get { return _levelIcon; }
            set
            {
                _levelIcon = value;
                RaisePropertyChanged(() => LevelIcon);
            }
        }

        private Brush _levelBrush;
        public Brush LevelBrush
        {
            get { return _levelBrush; }
            set
            {
                _levelBrush = value;
                RaisePropertyChanged(() => LevelBrush);
            }
        }

        private String _levelTitle;
        public String LevelTitle
        {
            get { return _levelTitle; }
            set
            {
                _levelTitle = value;
                RaisePropertyChanged(() => LevelTitle);
            }
        }

        /// <summary>
        /// The setter raises no change notification itself; setProblemLevelData updates the bound
        /// icon, title and brush instead.
        /// </summary>
        private ProblemLevel _problemLevel;
        public ProblemLevel ProblemLevel
        {
            get { return _problemLevel; }
            set
            {
                _problemLevel = value;
                // Runs on every assignment, including one that repeats the current level. The
                // result depends on IssueCount at this moment.
                setProblemLevelData();
            }
        }

        /// <summary>
        /// Sets the severity icon, title and colour from ProblemLevel, but only when IssueCount is
        /// above zero.
        /// </summary>
        private void setProblemLevelData()
        {
            String sIconUri = String.Empty;
            String sLevelTitle = String.Empty;
            Brush sLevelTitleBrush = null;
            // Used only by the switch below; the early-return branch never creates a brush.
            var converter = new System.Windows.Media.BrushConverter();
            // With no issues, or before a scan (a negative count), the neutral icon is shown and
            // the title cleared whatever the level. LevelBrush is left as it was.
            if (IssueCount <= 0)
            {
                sIconUri = _noLevelImageUri;
                // The URI is a non-empty constant here, so the neutral bitmap is always loaded in
                // this branch.
                LevelIcon = String.IsNullOrEmpty(sIconUri) ? null : new BitmapImage(new Uri(sIconUri));
                LevelTitle = String.Empty;
                return;
            }
            // A level missing from this switch leaves the icon empty, the title empty and the
            // brush null.
            switch (ProblemLevel)
            {
                // A positive issue count paired with level None shows the neutral icon with the
                // unknown-health title rather than a severity label.
                case ProblemLevel.None:
                    {
                        sIconUri = _noLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("MainWindow_HealthStateUnknown");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_noLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Lowest:
                    {
                        sIconUri = _lowestLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("CommonResources_ProblemLevelLowestLabel");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_lowestLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Low:
                    {
                        sIconUri = _lowLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("CommonResources_ProblemLevelLowLabel");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_lowLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Medium:
                    {
                        sIconUri = _mediumLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("CommonResources_ProblemLevelMediumLabel");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_mediumLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.High:
                    {
                        sIconUri = _highLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("CommonResources_ProblemLevelHighLabel");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_highLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Highest:
                    {
                        sIconUri = _highestLevelImageUri;
                        sLevelTitle = (String)Application.Current.FindResource("CommonResources_ProblemLevelHighestLabel");
                        sLevelTitleBrush = (Brush)converter.ConvertFrom(_highestLevelTitleBrush);
                        break;
                    }
            }
            // Each assignment raises its own notification, so bound views update the icon, title
            // and colour one after another. These three are applied only after the switch has
            // chosen all of them.
            LevelIcon = String.IsNullOrEmpty(sIconUri) ? null : new BitmapImage(new Uri(sIconUri));
            LevelTitle = sLevelTitle;
            LevelBrush = sLevelTitleBrush;
        }
    }
}
