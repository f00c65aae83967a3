using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows;
using YouTubeLiveCommentViewer.ViewModel;

namespace YouTubeLiveCommentViewer.View
{
    /// <summary>
    /// MainView.xaml の相互作用ロジック
    /// </summary>
    public partial class MainView : Window
    {
        public MainView()
        {
            InitializeComponent();
            Messenger.Default.Register<MainViewCloseMessage>(this, _ => Close());
            // This message is sent only right after an Add, so Items holds at least one comment
            // here.
            Messenger.Default.Register<ScrollToBottomMessage>(this, _ => commentList.ScrollIntoView(commentList.Items[commentList.Items.Count - 1]));
            Messenger.Default.Register<ShowErrorMessage>(this, m => MessageBox.Show(this, m.Message, m.Caption));
            Messenger.Default.Register<ShowOptionsMessage>(this, m =>
            {
                var viewModel = new OptionsViewModel(m.Options);
                new OptionsView { Owner = this, DataContext = viewModel }.ShowDialog();
                // Cleanup unregisters the view model, so a later font selector gets no answer from
                // this copy.
                viewModel.Cleanup();
            });
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            ((MainViewModel)DataContext).Closing();
            base.OnClosing(e);
        }
    }
}
