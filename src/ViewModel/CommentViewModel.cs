/*
 * Builds the WPF view model for one row of a YouTube Live comment list. CommentViewModel picks one
 * of two ICommentViewModelImpl variants at construction: CommentViewModelImpl for a received or
 * logged comment, or InfoCommentViewModelImpl for a plain status message. It forwards content,
 * colour and copy requests to that variant and reads layout and font settings straight from the
 * shared Options object. Every public constructor chains through the private one, which stores the
 * options and turns some option changes into property-change notifications. Thumbnails for live
 * comments are downloaded off the calling thread and kept in a static URL-keyed cache shared by
 * all instances, while logged comments decode theirs from stored Base64.
 */
using CommentViewerCommon;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using pelreria.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace YouTubeLiveCommentViewer.ViewModel
{
    /// <summary>
    /// Display data for a real comment; paid comments use the paid colour set and get a leading
    /// purchase-amount line.
    /// </summary>
    class CommentViewModelImpl : ICommentViewModelImpl
    {
        private readonly IYouTubeLiveCommentData _commentData;
        /// <summary>
        /// Plain text of the message items, computed once in the constructor; it is what gets
        /// copied and scanned for URLs, and it never includes the purchase amount.
        /// </summary>
        private readonly string _message;
        private readonly IList<string> _urls;

        public override IList<string> Urls => _urls;

        public override IEnumerable<IMessagePart> MessageItems
        {
            get
            {
                // For a paid comment each read builds a new list: first a text part holding the
                // amount plus a newline, then the original parts, so the amount shows on its own
                // line above the message.
                if (_commentData.IsPaid)
                {
                    var list = new List<IMessagePart>
                    {
                        new MessageText($"{_commentData.PurchaseAmount}{Environment.NewLine}")
                    };
                    list.AddRange(_commentData.MessageItems);
                    return list;
                }
                return _commentData.MessageItems;
            }
        }

        public override IEnumerable<IMessagePart> NameItems
        {
            get
            {
                return _commentData.NameItems;
            }
        }

        /// <summary>
        /// Converts to local time on a 24-hour clock, so a post made at 1:05:09 PM local time shows
        /// as 13:05:09.
        /// </summary>
        public override string PostTime => _commentData.PostTime.ToLocalTime().ToString("HH:mm:ss");

        public override string UserId => _commentData.UserId;

        public override string ThumbnailUrl => _commentData.ThumbnailUrl;

        /// <summary>
        /// Each brush getter creates a new brush from the option colour current at the moment of
        /// the read.
        /// </summary>
        public override SolidColorBrush NameForeground
        {
            get
            {
                if (_commentData.IsPaid)
                {
                    return new SolidColorBrush(_currentOptions.PaidCommentForeColor);
                }
                return new SolidColorBrush(_currentOptions.NameForeColor);
            }
        }

        public override SolidColorBrush Foreground
        {
            get
            {
                if (_commentData.IsPaid)
                {
                    return new SolidColorBrush(_currentOptions.PaidCommentForeColor);
                }
                return new SolidColorBrush(_currentOptions.CommentForeColor);
            }
        }

        public override SolidColorBrush Background
        {
            get
            {
                if (_commentData.IsPaid)
                {
                    return new SolidColorBrush(_currentOptions.PaidCommentBackColor);
                }
                return new SolidColorBrush(_currentOptions.CommentBackColor);
            }
        }

        public override bool ContainsUrl
        {
            get
            {
                // True when the URL scan of the message text at construction found at least one
                // entry.
                return _urls.Count > 0;
            }
        }

        public override void ExecuteCommentCopyCommand()
        {
            // Passing true asks the clipboard to keep the text after the application exits.
            Clipboard.SetDataObject(_message, true);
        }

        public CommentViewModelImpl(IYouTubeLiveCommentData commentData, Options options) : base(options)
        {
            _commentData = commentData;
            _message = _commentData.MessageItems.ToText();
            // The scan runs on the plain message text only, so nothing in the purchase-amount line
            // can become a URL.
            _urls = Tools.ExtractUrl(_message);
            GetThumbnail(_commentData.ThumbnailUrl);
        }
    }

    /// <summary>
    /// Display data for a status message shown in the list: no author, time, thumbnail or URL, and
    /// colours come from the info options.
    /// </summary>
    class InfoCommentViewModelImpl : ICommentViewModelImpl
    {
        string _message;

        public InfoCommentViewModelImpl(string message, Options options) : base(options)
        {
            _message = message;
        }

        /// <summary>
        /// Null rather than an empty list, so callers must check for null, as the open-URL command
        /// does.
        /// </summary>
        public override IList<string> Urls => null;

        public override IEnumerable<IMessagePart> MessageItems
        {
            get
            {
                return new List<IMessagePart>
                {
                    new MessageText(_message)
                };
            }
        }

        public override IEnumerable<IMessagePart> NameItems
        {
            get
            {
                // A single empty text part, so the name area renders blank instead of having no
                // items.
                return new List<IMessagePart>
                {
                    new MessageText("")
                };
            }
        }

        public override string PostTime => "";

        public override string UserId => "";

        public override string ThumbnailUrl => null;

        public override SolidColorBrush NameForeground
        {
            get
            {
                return new SolidColorBrush(_currentOptions.InfoCommentForeColor);
            }
        }

        public override SolidColorBrush Foreground
        {
            get
            {
                return new SolidColorBrush(_currentOptions.InfoCommentForeColor);
            }
        }

        public override SolidColorBrush Background
        {
            get
            {
                return new SolidColorBrush(_currentOptions.InfoCommentBackColor);
            }
        }

        /// <summary>
        /// Always false, so the open-URL command stays disabled for info rows.
        /// </summary>
        public override bool ContainsUrl => false;

        public override void ExecuteCommentCopyCommand()
        {
            Clipboard.SetDataObject(_message, true);
        }
    }

    /// <summary>
    /// Bindable row object; content and colours come from _impl, while layout and font values come
    /// from _currentOptions.
    /// </summary>
    public class CommentViewModel : ViewModelBase
    {
        RelayCommand _commentCopyCommand;
        RelayCommand _openUrlCommand;
        /// <summary>
        /// Static, so every row reuses downloaded thumbnails; a URL whose download failed maps to
        /// null.
        /// </summary>
        static ConcurrentDictionary<string, BitmapImage> _imageCache = new ConcurrentDictionary<string, BitmapImage>();

        public ICommand CommentCopyCommand
        {
            get
            {
                // Created on first read and reused afterwards, so bindings always get the same
                // command instance.
                if (_commentCopyCommand == null)
                {
                    _commentCopyCommand = new RelayCommand(() =>
                    {
                        try
                        {
                            _impl.ExecuteCommentCopyCommand();
                        }
                        catch (Exception ex)
                        {
                            // _message is only set by the comment-data constructors, so for info
                            // rows the log receives null here.
                            ExceptionLogger.Logging(LogLevel.Error, ex, _message, "");
                            MessengerInstance.Send(new ShowErrorMessage
                            {
                                Caption = "エラー",
                                Message = "コメントのコピーに失敗しました"
                            });
                        }
                    });
                }
                return _commentCopyCommand;
            }
        }
        public ICommand OpenUrlCommand
        {
            get
            {
                if (_openUrlCommand == null)
                {
                    _openUrlCommand = new RelayCommand(() =>
                    {
                        // Opens only the first extracted URL, and only when it is an absolute http
                        // or https address; Process.Start hands it to the system's default
                        // handler.
                        if (_impl.Urls != null && _impl.Urls.Count > 0 && IsWebUrl(_impl.Urls[0]))
                            System.Diagnostics.Process.Start(_impl.Urls[0]);
                    }, () =>
                    {
                        // Can-execute follows ContainsUrl, which is fixed at construction, so a
                        // row's enabled state does not change.
                        return _impl.ContainsUrl;
                    });
                }
                return _openUrlCommand;
            }
        }

        private static bool IsWebUrl(string url)
        {
            Uri uri;
            // A relative path, a file: URI or a mailto: address all fail this check.
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        public IEnumerable<IMessagePart> NameItems
        {
            get
            {
                return _impl.NameItems;
            }
        }

        public IEnumerable<IMessagePart> MessageItems
        {
            get
            {
                return _impl.MessageItems;
            }
        }

        public string PostTime
        {
            get
            {
                return _impl.PostTime;
            }
        }

        public string UserId
        {
            get
            {
                return _impl.UserId;
            }
        }

        public string ThumbnailUrl
        {
            get
            {
                return _impl.ThumbnailUrl;
            }
        }

        public double ThumbnailWidth
        {
            get { return _currentOptions.ThumbnailWidth; }
            // Writes into the shared options, so the new width reaches every row subscribed to the
            // same Options; the notification for this row comes back through the options handler,
            // not from here.
            set { _currentOptions.ThumbnailWidth = value; }
        }

        public bool ContainsUrl
        {
            get
            {
                return _impl.ContainsUrl;
            }
        }

        public TextWrapping UserNameWrapping
        {
            get
            {
                if (_currentOptions.IsUserNameWrapping)
                {
                    return TextWrapping.Wrap;
                }
                return TextWrapping.NoWrap;
            }
        }
        public TextWrapping UserIdWrapping
        {
            get
            {
                // Always NoWrap, whatever the options say.
                return TextWrapping.NoWrap;
            }
        }

        public bool IsVisible => true;

        public SolidColorBrush Background
        {
            get
            {
                return _impl.Background;
            }
        }

        public SolidColorBrush Foreground
        {
            get
            {
                return _impl.Foreground;
            }
        }

        public SolidColorBrush NameForeground
        {
            get
            {
                return _impl.NameForeground;
            }
        }

        public FontFamily CommentFontFamily
        {
            get { return _currentOptions.CommentFontFamily; }
            set
            {
                _currentOptions.CommentFontFamily = value;
                // Raised here because the options handler does not forward font changes.
                RaisePropertyChanged();
            }
        }

        public FontStyle CommentFontStyle
        {
            get { return _currentOptions.CommentFontStyle; }
            set
            {
                _currentOptions.CommentFontStyle = value;
                RaisePropertyChanged();
            }
        }

        public FontWeight CommentFontWeight
        {
            get { return _currentOptions.CommentFontWeight; }
            set
            {
                _currentOptions.CommentFontWeight = value;
                RaisePropertyChanged();
            }
        }

        public int CommentFontSize
        {
            get { return _currentOptions.CommentFontSize; }
            set
            {
                _currentOptions.CommentFontSize = value;
                RaisePropertyChanged();
            }
        }
        public bool IsOutlineText => _currentOptions.IsOutlineText;
        public bool IsEllipseThumbnail => _currentOptions.IsEllipseThumbnail;
        /// <summary>
        /// Only the bottom edge is set: a LineMargin of 4 gives Thickness(0,0,0,4) as spacing below
        /// each row.
        /// </summary>
        public Thickness RowBorderThickness => new Thickness(0, 0, 0, _currentOptions.LineMargin);
        public int CommentOutlineTextThickness => _currentOptions.CommentOutlineTextThickness;
        public SolidColorBrush CommentOutlineStrokeColor => new SolidColorBrush(_currentOptions.CommentOutlineStrokeColor);
        public SolidColorBrush CommentOutlineFillColor => new SolidColorBrush(_currentOptions.CommentOutlineFillColor);

        public VerticalAlignment VerticalAlignment => _currentOptions.VerticalAlignment;

        /// <summary>
        /// Held by reference, so later changes made elsewhere to the same Options object show up in
        /// every read.
        /// </summary>
        private readonly Options _currentOptions;
        /// <summary>
        /// Left null for info rows; LogData reads it.
        /// </summary>
        private readonly IYouTubeLiveCommentData _commentData;
        private readonly string _message;
        private readonly IList<string> _urls;
        private ICommentViewModelImpl _impl;

        /// <summary>
        /// Every public constructor chains here first, so _currentOptions is set and the change
        /// handler attached before _impl is created.
        /// </summary>
        private CommentViewModel(Options options)
        {
            _currentOptions = options;

            // Only these four option names are forwarded; other option changes, such as colours
            // and outline settings, raise nothing here and reach the view only when a value is
            // read again.
            _currentOptions.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(Options.IsUserNameWrapping):
                        RaisePropertyChanged(nameof(UserNameWrapping));
                        break;
                    case nameof(Options.LineMargin):
                        RaisePropertyChanged(nameof(RowBorderThickness));
                        break;
                    case nameof(Options.ThumbnailWidth):
                        RaisePropertyChanged(nameof(ThumbnailWidth));
                        break;
                    case nameof(Options.VerticalAlignment):
                        RaisePropertyChanged(nameof(VerticalAlignment));
                        break;
                    default:
                        break;
                }
            };
        }

        /// <summary>
        /// ログ読込み用
        /// </summary>
        /// <param name="commentData"></param>
        /// <param name="options"></param>
        public CommentViewModel(IYouTubeLiveCommentLogData commentData, Options options) : this(options)
        {
            // Log data is accepted where comment data is expected, so the same impl type serves
            // both live and logged comments.
            _impl = new CommentViewModelImpl(commentData, options);
            _commentData = commentData;
            _message = _commentData.MessageItems.ToText();
            _urls = Tools.ExtractUrl(_message);
            // Log entries carry the avatar as Base64, so the shown image is rebuilt from the
            // stored data; only the impl requests the stored URL, for its own unshown copy.
            _thumbnail = CommentLogger.ToBitmapImage(CommentLogger.FromBase64(commentData.ThumbnailBase64));
        }

        public CommentViewModel(string message, Options options) : this(options)
        {
            // Status-message row; _commentData, _message and _urls stay null and no thumbnail is
            // loaded.
            _impl = new InfoCommentViewModelImpl(message, options);
        }
        public CommentViewModel(IYouTubeLiveCommentData commentData, Options options) : this(options)
        {
            _impl = new CommentViewModelImpl(commentData, options);
            _commentData = commentData;
            _message = _commentData.MessageItems.ToText();
            _urls = Tools.ExtractUrl(_message);
            // Starts the asynchronous load without waiting, so the constructor returns before the
            // image exists and Thumbnail is set later.
            GetThumbnail(_commentData.ThumbnailUrl);
        }

        /// <summary>
        /// async void: callers cannot await it or observe its exceptions, so both failure paths
        /// inside catch and log.
        /// </summary>
        private async void GetThumbnail(string url)
        {
            //同じURLのサムネか
            if (_imageCache.ContainsKey(url))
            {
                // A cached null from an earlier failed download is applied as well, so a failed
                // URL is not requested again.
                Thumbnail = _imageCache[url];
                return;
            }

            byte[] bytes = null;

            try
            {
                // Downloads on a task so the caller's thread is not blocked; code after the await
                // resumes on the caller's synchronization context when there is one.
                bytes = await Task.Factory.StartNew(() =>
                {
                    WebClient wc = new WebClient();
                    wc.CachePolicy = new RequestCachePolicy(
                        RequestCacheLevel.CacheIfAvailable);
                    using (wc)
                    {
                        wc.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
                        return wc.DownloadData(url);
                    }
                });
            }
            catch(Exception ex)
            {
                ExceptionLogger.Logging(LogLevel.Error, ex, "", "");
            }

            //無かったらもうｷﾆｼﾅｲ
            if (bytes == null)
            {
                // GetOrAdd keeps any entry already stored for the URL, such as a success cached by
                // a parallel load.
                _imageCache.GetOrAdd(url, (BitmapImage)null);
                return;
            }

            //読み込みに成功したらキャッシュして
            BitmapImage bi = new BitmapImage();
            try
            {
                // BitmapImageを作成
                bi.BeginInit();
                // OnLoad decodes the whole image during EndInit, so the stream is not needed
                // afterwards.
                bi.CacheOption = BitmapCacheOption.OnLoad;
                MemoryStream ms = new MemoryStream(bytes)
                {
                    Position = 0
                };
                bi.StreamSource = ms;
                bi.EndInit();
                //表示
                bi.Freeze();
                // The frozen image is read-only and can be used from any thread, which lets the
                // static cache hand the same instance to many rows.
                Thumbnail = bi;

                // Same first-entry-wins rule: if another load already cached this URL, that entry
                // stays.
                _imageCache.GetOrAdd(url, bi);
            }
            catch (Exception ex)
            {
                // A decode failure leaves Thumbnail unchanged and caches nothing, so a later row
                // with the same URL downloads it again.
                ExceptionLogger.Logging(LogLevel.Error, ex, "", "");
            }
        }

        BitmapImage _thumbnail;
        /// <summary>
        /// Raises change notification so the image appears once the asynchronous load, or the
        /// Base64 decode for log rows, sets it.
        /// </summary>
        public BitmapImage Thumbnail { get { return _thumbnail; } set { _thumbnail = value; RaisePropertyChanged(); } }

        /// <summary>
        /// サムネイル画像をBase64にしたデータを設定
        /// </summary>
        public IYouTubeLiveCommentLogData LogData => new YouTubeLiveCommentLogData(_commentData.ThumbnailUrl, _commentData.NameItems, _commentData.MessageItems, _commentData.UserId, _commentData.Id, _commentData.PostTime) { ThumbnailBase64 = CommentLogger.ToBase64(CommentLogger.ToBitmap(Thumbnail)) };
    }
}
