using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using System.Windows.Media;

namespace YouTubeLiveCommentViewer.ViewModel
{
    /// <summary>
    /// Edits a copy of the live Options; OK applies it, Cancel drops it. Cleanup when the window
    /// closes, so it stops answering GetOptionsMessage.
    /// </summary>
    public class OptionsViewModel : ViewModelBase
    {
        private readonly Options _liveOptions;
        private readonly Options _options;

        public OptionsViewModel(Options liveOptions)
        {
            _liveOptions = liveOptions;
            // The window edits only this clone. Clone must copy every field edited here, or those
            // edits would reach the live Options at once.
            _options = liveOptions.Clone();
            // The window answers with the clone, so the font selector edits the same copy this
            // window shows.
            MessengerInstance.Register<GetOptionsMessage>(this, m => m.Callback(_options));
            ShowFontSelectorCommand = new RelayCommand(() => MessengerInstance.Send(new ShowFontSelectorViewOkMessage()));
            OkCommand = new RelayCommand(() =>
            {
                // Set copies the edits into the object the main view model holds. The settings are
                // saved right away, not only at exit.
                _liveOptions.Set(_options);
                MainViewModel.SaveOptions(_liveOptions);
                MessengerInstance.Send(new OptionsViewOkMessage());
            });
            CancelCommand = new RelayCommand(() => MessengerInstance.Send(new OptionsViewCancelMessage()));
        }

        public RelayCommand ShowFontSelectorCommand { get; }
        public RelayCommand OkCommand { get; }
        public RelayCommand CancelCommand { get; }

        /// <summary>
        /// These setters write straight into the clone, so nothing reaches the live Options before
        /// OK.
        /// </summary>
        public Color BackColor
        {
            get { return _options.CommentBackColor; }
            set { _options.CommentBackColor = value; }
        }

        public Color ForeColor
        {
            get { return _options.CommentForeColor; }
            set { _options.CommentForeColor = value; }
        }

        public Color InfoBackColor
        {
            get { return _options.InfoCommentBackColor; }
            set { _options.InfoCommentBackColor = value; }
        }

        public Color InfoForeColor
        {
            get { return _options.InfoCommentForeColor; }
            set { _options.InfoCommentForeColor = value; }
        }
    }
}
