using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace YouTubeLiveCommentViewer.ViewModel
{
    /// <summary>
    /// Edits the comment font of the Options that GetOptionsMessage answers with; OK writes it.
    /// </summary>
    public class FontSelectorViewModel : ViewModelBase
    {
        private Options _options;

        public IEnumerable<string> FontFamilies { get; } = Fonts.SystemFontFamilies.Select(f => f.Source).OrderBy(n => n).ToList();
        public FontStyle[] FontStyles { get; } = { System.Windows.FontStyles.Normal, System.Windows.FontStyles.Italic, System.Windows.FontStyles.Oblique };
        public FontWeight[] FontWeights { get; } =
        {
            System.Windows.FontWeights.Thin, System.Windows.FontWeights.Light, System.Windows.FontWeights.Normal,
            System.Windows.FontWeights.Medium, System.Windows.FontWeights.SemiBold, System.Windows.FontWeights.Bold,
            System.Windows.FontWeights.Black,
        };

        public string SelectedFontFamily { get; set; }
        public FontStyle SelectedFontStyle { get; set; }
        public FontWeight SelectedFontWeight { get; set; }
        public int FontSize { get; set; }

        public RelayCommand OkCommand { get; }

        public FontSelectorViewModel()
        {
            // Send is synchronous, so _options is set by the next line. If no OptionsViewModel is
            // registered, _options stays null and the next line throws.
            MessengerInstance.Send(new GetOptionsMessage(o => _options = o));
            // The list holds only family names, so OK builds a new FontFamily from the chosen
            // name.
            SelectedFontFamily = _options.CommentFontFamily.Source;
            SelectedFontStyle = _options.CommentFontStyle;
            SelectedFontWeight = _options.CommentFontWeight;
            FontSize = _options.CommentFontSize;
            // OK writes into the options window's copy. The live Options change only when that
            // window's OK applies the copy.
            OkCommand = new RelayCommand(() =>
            {
                _options.CommentFontFamily = new FontFamily(SelectedFontFamily);
                _options.CommentFontStyle = SelectedFontStyle;
                _options.CommentFontWeight = SelectedFontWeight;
                _options.CommentFontSize = FontSize;
            });
        }
    }
}
