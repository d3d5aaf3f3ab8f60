using System;
using intfs;
using SystemOptimizer.Helpers;
using System.Windows.Media.Imaging;
using SystemOptimizer.Extensions;
using System.Windows;
using System.Windows.Media;
using SystemOptimizer.Contracts;

namespace SystemOptimizer.ViewModel
{
    /// <summary>
    /// Information about an issue.
    /// </summary>
    public class IssueInfoVM:GalaSoft.MvvmLight.ViewModelBase,
        IIssueInfo
    {      

        /// <summary>
        /// URI to the icon of the lowest problem level.
        /// </summary>
        private readonly string _lowestLevelImageUri = "pack://application:,,,/Resources/img/problems-level-lowest.png";

        /// <summary>
        /// URI to the icon of the low problem level.
        /// </summary>
        private readonly string _lowLevelImageUri = "pack://application:,,,/Resources/img/problems-level-low.png";

        /// <summary>
        /// URI to the icon of the medium problem level.
        /// </summary>
        private readonly string _mediumLevelImageUri = "pack://application:,,,/Resources/img/problems-level-medium.png";

        /// <summary>
        /// URI to the icon of the high problem level.
        /// </summary>
        private readonly string _highLevelImageUri = "pack://application:,,,/Resources/img/problems-level-high.png";

        /// <summary>
        /// URI to the icon of the very high problem level.
        /// </summary>
        private readonly string _highestLevelImageUri = "pack://application:,,,/Resources/img/problems-level-highest.png";         

        /// <summary>
        /// Brush of the lowest problem level.
        /// </summary>
        private readonly string _lowestLevelTitleBrush = "#FF7c910a";

        /// <summary>
        /// Brush of the low problem level.
        /// </summary>
        private readonly string _lowLevelTitleBrush = "#FFb1b31b";

        /// <summary>
        /// Brush of the medium problem level.
        /// </summary>
        private readonly string _mediumLevelTitleBrush = "#FFd9b00e";

        /// <summary>
        /// Brush of the high problem level.
        /// </summary>
        private readonly string _highLevelTitleBrush = "#FFe28414";

        /// <summary>
        /// Brush of the very high problem level.
        /// </summary>
        private readonly string _highestLevelTitleBrush = "#FFf24d0b";

        private string _moduleTitle;
        private string _categoryTitle;
        private int _issuesFound;
        private string _sizeTitle;
        private string _problemsLevelTitle;
        private ProblemLevel _problemLevel;
        private ImageSource _problemLevelImageSource;
        private Brush _problemLevelTitleBrush;
        private string _issuesFoundTitle;
        private long _size;
        private ModuleType _moduleType;

        /// <summary>
        /// Builds the row from a scan result; setting ProblemLevel last makes it refresh the icon,
        /// title and brush in one pass after the other values are in place.
        /// </summary>
        public IssueInfoVM(ModuleType mt, string category, long size,ProblemLevel pl)
        {
            ModuleType = mt;
            CategoryTitle = category;
            // Issue count is a marker, not a tally: -1 when the level is None and 1 for any
            // other level, so IssuesFoundTitle is empty for None and "1" otherwise.
            if (pl == ProblemLevel.None) IssuesFound = -1; else IssuesFound = 1;
            Size = size;
            ProblemLevel = pl;
        }        

        /// <summary>
        /// No change notification is raised for ModuleType itself; only ModuleTitle notifies the
        /// view.
        /// </summary>
        public ModuleType ModuleType
        {
            get
            {
                return _moduleType;
            }
            // ModuleTitle is derived from the value before the field is stored, so its change
            // notification fires while ModuleType still returns the previous value.
            set
            {
                ModuleTitle = ModuleInfoHelper.GetModuleName(value);
                _moduleType = value;
            }
        }        

        /// <summary>
        /// Title of module parameter.
        /// </summary>
        public string ModuleTitle
        {
            get
            {
                return _moduleTitle;
            }

            set
            {
                _moduleTitle = value;
                RaisePropertyChanged(() => this.ModuleTitle);
            }
        }

        /// <summary>
        /// Title of category parameter.
        /// </summary>
        public string CategoryTitle
        {
            get
            {
                return _categoryTitle;
            }

            set
            {
                _categoryTitle = value;
                RaisePropertyChanged(() => this.CategoryTitle);
            }
        }

        /// <summary>
        /// Count of issues found.
        /// </summary>
        public int IssuesFound
        {
            get
            {
                return _issuesFound;
            }

            // Zero and negative counts show an empty title rather than "0" or "-1"; this setter
            // raises no notification for IssuesFound itself.
            set
            {
                _issuesFound = value;
                IssuesFoundTitle = value > 0 ? value.ToString() : string.Empty;
            }
        }

        /// <summary>
        /// Size of finding files.
        /// </summary>
        public long Size
        {
            get
            {
                return _size;
            }

            // SizeTitle is rebuilt on every assignment through the ToSize extension, and the raw
            // Size raises no notification of its own.
            set
            {
                _size = value;
                SizeTitle = value.ToSize();
            }
        }     
        
        /// <summary>
        /// Level of problem importance.
        /// </summary>
        public ProblemLevel ProblemLevel
        {
            get
            {
                return _problemLevel;
            }

            // Setting the level always rebuilds the icon, label text and brush, even when the same
            // level is assigned again.
            set
            {
                _problemLevel = value;
                setProblemLevelData();
            }
        }   

        /// <summary>
        /// Title of issues found.
        /// </summary>
        public string IssuesFoundTitle
        {
            get
            {
                return _issuesFoundTitle;
            }

            set
            {
                _issuesFoundTitle = value;
                RaisePropertyChanged(() => this.IssuesFoundTitle);
            }
        }

        /// <summary>
        /// Title of size and type of size.
        /// </summary>
        public string SizeTitle
        {
            get
            {
                return _sizeTitle;
            }

            set
            {
                _sizeTitle = value;
                RaisePropertyChanged(() => this.SizeTitle);
            }
        } 
        
        /// <summary>
        /// Title of problem level.
        /// </summary>
        public string ProblemsLevelTitle
        {
            get
            {
                return _problemsLevelTitle;
            }

            set
            {
                _problemsLevelTitle = value;
                RaisePropertyChanged(() => this.ProblemsLevelTitle);
            }
        }

        /// <summary>
        /// Brush of problem level title.
        /// </summary>
       public Brush ProblemLevelTitleBrush
        {
            get
            {
                return _problemLevelTitleBrush;
            }

            set
            {
                _problemLevelTitleBrush = value;
                RaisePropertyChanged(() => this.ProblemLevelTitleBrush);
            }
        }

        /// <summary>
        /// Image source of problem level.
        /// </summary>
        public ImageSource ProblemLevelImageSource
        {
            get
            {
                return _problemLevelImageSource;
            }

            set
            {
                _problemLevelImageSource = value;
                RaisePropertyChanged(() => this.ProblemLevelImageSource);
            }
        }

        /// <summary>
        /// Set problem level parameters.
        /// </summary>
        private void setProblemLevelData()
        {
            string iconUri = string.Empty, levelTitle = string.Empty;
            Brush levelTitleBrush = null;
            // A new converter is made on each call; each brush it produces is a new instance, so
            // colours are not shared between rows.
            BrushConverter converter = new BrushConverter();
            switch (ProblemLevel)
            {
                case ProblemLevel.None:
                    {
                        levelTitle = string.Empty;
                        break;
                    }
                case ProblemLevel.Lowest:
                    {
                        iconUri = _lowestLevelImageUri;
                        // FindResource throws if the key is missing from the application
                        // resources, so each label key must exist in every loaded language
                        // dictionary.
                        levelTitle = (string)Application.Current.FindResource("CommonResources_ProblemLevelLowestLabel");
                        levelTitleBrush = (Brush)converter.ConvertFrom(_lowestLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Low:
                    {
                        iconUri = _lowLevelImageUri;
                        levelTitle = (string)Application.Current.FindResource("CommonResources_ProblemLevelLowLabel");
                        levelTitleBrush = (Brush)converter.ConvertFrom(_lowLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Medium:
                    {
                        iconUri = _mediumLevelImageUri;
                        levelTitle = (string)Application.Current.FindResource("CommonResources_ProblemLevelMediumLabel");
                        levelTitleBrush = (Brush)converter.ConvertFrom(_mediumLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.High:
                    {
                        iconUri = _highLevelImageUri;
                        levelTitle = (string)Application.Current.FindResource("CommonResources_ProblemLevelHighLabel");
                        levelTitleBrush = (Brush)converter.ConvertFrom(_highLevelTitleBrush);
                        break;
                    }
                case ProblemLevel.Highest:
                    {
                        iconUri = _highestLevelImageUri;
                        levelTitle = (string)Application.Current.FindResource("CommonResources_ProblemLevelHighestLabel");
                        levelTitleBrush = (Brush)converter.ConvertFrom(_highestLevelTitleBrush);
                        break;
                    }
            }

            // A new BitmapImage is built on each call; an empty URI gives a null image so nothing
            // is drawn for Nothing.
            ProblemLevelImageSource = string.IsNullOrEmpty(iconUri) ? null : new BitmapImage(new Uri(iconUri));
            ProblemsLevelTitle = levelTitle;
            ProblemLevelTitleBrush = levelTitleBrush;           
        }
    }
}
