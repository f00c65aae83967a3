using System.Windows;

namespace YouTubeLiveCommentViewer.View
{
    /// <summary>
    /// FontSelectorView.xaml の相互作用ロジック
    /// </summary>
    public partial class FontSelectorView : Window
    {
        public FontSelectorView()
        {
            InitializeComponent();
        }

        // OK closes the window after Click; the button's command then writes the font. Cancel
        // (IsCancel) closes it and writes nothing.
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
