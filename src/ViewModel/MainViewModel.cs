using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using Microsoft.Win32;
using pelreria.Common;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using YouTubeLiveCommentProvider;

namespace YouTubeLiveCommentViewer.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private const string LogFilter = "Comment log (*.xml)|*.xml|All files (*.*)|*.*";
        private CommentProvider _provider;

        /// <summary>
        /// The settings are loaded once, when the view model is created.
        /// </summary>
        public Options Options { get; } = Options.Load();
        public ObservableCollection<CommentViewModel> Comments { get; } = new ObservableCollection<CommentViewModel>();

        public RelayCommand ConnectCommand { get; }
        public RelayCommand DisconnectCommand { get; }
        public RelayCommand SaveLogCommand { get; }
        public RelayCommand OpenLogCommand { get; }
        public RelayCommand ShowOptionsCommand { get; }
        public RelayCommand ExitCommand { get; }

        public MainViewModel()
        {
            // Connect stays disabled while a provider runs, so only one runs at a time.
            ConnectCommand = new RelayCommand(Connect, () => _provider == null && !string.IsNullOrEmpty(Options.Input));
            // Stop only cancels the provider. Connect then resumes after its await and clears
            // _provider.
            DisconnectCommand = new RelayCommand(() => _provider.Stop(), () => _provider != null);
            SaveLogCommand = new RelayCommand(SaveLog);
            OpenLogCommand = new RelayCommand(OpenLog);
            ShowOptionsCommand = new RelayCommand(() => MessengerInstance.Send(new ShowOptionsMessage(Options)));
            ExitCommand = new RelayCommand(() => MessengerInstance.Send(new MainViewCloseMessage()));
        }

        /// <summary>
        /// Runs on the UI thread until the source stops, so its comments arrive on the UI thread.
        /// </summary>
        private async void Connect()
        {
            _provider = new CommentProvider();
            // The handlers are attached before RunAsync starts, so the first comments are not
            // lost.
            _provider.CommentReceived += (s, data) => AddComment(new CommentViewModel(data, Options));
            _provider.ErrorOccurred += (s, message) => AddComment(new CommentViewModel(message, Options));
            AddComment(new CommentViewModel("接続しました", Options));
            await _provider.RunAsync(Options.Input, Options.CommentRetrieveInterval);
            // _provider is cleared first so that CanExecute allows Connect again.
            // RaiseCanExecuteChanged lets the button see this without waiting for input.
            _provider = null;
            AddComment(new CommentViewModel("切断しました", Options));
            ConnectCommand.RaiseCanExecuteChanged();
        }

        private void AddComment(CommentViewModel comment)
        {
            // Newest-first needs no scrolling. Oldest-first scrolls to the new last line.
            if (Options.IsAddingNewCommentTop)
            {
                Comments.Insert(0, comment);
                return;
            }
            Comments.Add(comment);
            MessengerInstance.Send(new ScrollToBottomMessage());
        }

        private void SaveLog()
        {
            var dialog = new SaveFileDialog { Filter = LogFilter };
            if (dialog.ShowDialog() != true) return;
            try
            {
                // Info lines have no post time and no comment data to keep.
                CommentLogger.Save(dialog.FileName, Comments.Where(c => c.PostTime != "").Select(c => c.LogData).ToList());
            }
            catch (Exception ex)
            {
                ShowError(ex, "ログの保存に失敗しました");
            }
        }

        private void OpenLog()
        {
            var dialog = new OpenFileDialog { Filter = LogFilter };
            if (dialog.ShowDialog() != true) return;
            try
            {
                // Load reads the whole file before anything is added, so a bad file adds no
                // comments. Loaded comments follow the same top or bottom rule as live ones.
                foreach (var data in CommentLogger.Load(dialog.FileName))
                {
                    AddComment(new CommentViewModel(data, Options));
                }
            }
            catch (Exception ex)
            {
                ShowError(ex, "ログの読み込みに失敗しました");
            }
        }

        /// <summary>
        /// The full exception goes to error.txt, and the user sees only the short message.
        /// </summary>
        private void ShowError(Exception ex, string message)
        {
            ExceptionLogger.Logging(LogLevel.Error, ex);
            MessengerInstance.Send(new ShowErrorMessage { Caption = "エラー", Message = message });
        }

        /// <summary>
        /// Called as the main window closes.
        /// </summary>
        public void Closing()
        {
            SaveOptions(Options);
        }

        /// <summary>
        /// Saves into the settings folder beside the program, which Options.Save expects to exist.
        /// </summary>
        internal static void SaveOptions(Options options)
        {
            try
            {
                // CreateDirectory does nothing when the folder already exists.
                Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Options.SettingsDirName));
                Options.Save(options);
            }
            catch (Exception ex)
            {
                // A failed save is only logged, so closing the window goes on.
                ExceptionLogger.Logging(LogLevel.Error, ex);
            }
        }
    }
}
