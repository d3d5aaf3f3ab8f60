using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SystemOptimizer.ViewModel.Settings
{
    /// <summary>
    /// Representing information about a language.
    /// </summary>
    public class LanguageVM : GalaSoft.MvvmLight.ViewModelBase
    {
    
        private string _languageTitle;
        private ImageSource _languageIcon;
        
        /// <summary>
        /// Title of language.
        /// </summary>
        public string LanguageTitle
        {
            get
            {
                return _languageTitle;
            }

            set
            {
                _languageTitle = value;
                RaisePropertyChanged(() => this.LanguageTitle);
            }
        }

        /// <summary>
        /// Icon of language.
        /// </summary>
        public ImageSource LanguageIcon
        {
            // Null until set; no icon is loaded here.
            get
            {
                return _languageIcon;
            }

            set
            {
                _languageIcon = value;
                RaisePropertyChanged(() => this.LanguageIcon);
            }
        }

        /// <summary>
        /// Acronyms of the language Microsoft.NET.
        /// </summary>
        public string TwoLetterISOLanguageName { get; set; }
    }
}
