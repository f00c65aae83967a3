namespace YouTubeLiveCommentViewer.ViewModel
{
    /// <summary>
    /// Held in App's resources under the key "Locator"; the views take their view models from it.
    /// </summary>
    public class ViewModelLocator
    {
        private MainViewModel _main;

        public MainViewModel Main => _main ?? (_main = new MainViewModel());

        /// <summary>
        /// A new one each time, so it edits the Options of the options window open now.
        /// </summary>
        public FontSelectorViewModel Font => new FontSelectorViewModel();
    }
}
