/*
 * Holds the viewer's user settings and stores them as XML next to the executable through
 * DataContractSerializer. It raises PropertyChanged so that bound UI follows value changes. Most
 * colours live in serialized fields as "#AARRGGBB" strings and fonts as converter strings, so the
 * public properties convert on every get and set. A new instance runs Init then Reset to get
 * defaults, while a loaded instance runs Init then CheckValidation from the OnDeserialized
 * callback, because the serializer skips the constructor. Load always hands back an instance,
 * while Save lets write errors reach the caller, and Set copies another instance in through the
 * public setters.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;

namespace YouTubeLiveCommentViewer
{
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Xml;
    using pelreria.BrowserCookie;
    using pelreria.Common;


    /// <summary>
    /// Only members marked DataMember are written by Save and read back by Load. The DEFAULT_ and
    /// Default_ fields, the public colour and font properties and the event handler are not
    /// persisted; they are rebuilt by Init or recomputed from the backing fields.
    /// </summary>
    [DataContract]
    public class Options : INotifyPropertyChanged
    {
        /// <summary>
        /// Instance defaults that Init fills in. Until Init has run they hold default(Color), so
        /// Reset and CheckValidation must not run before Init.
        /// </summary>
        private Color DEFAULT_FOREGROUND;
        private Color DEFAULT_BACKGROUND;
        private Color DEFAULT_PAIDFOREGROUND;
        private Color DEFAULT_PAIDBACKGROUND;
        private Color DEFAULT_NameForeColor;
        private Color DEFAULT_INFOFOREGROUND;
        private Color DEFAULT_INFOBACKGROUND;
        /// <summary>
        /// Static, so every instance shares these; Init reassigns them to the same values each time
        /// an instance is constructed or loaded.
        /// </summary>
        private static Color DEFAULT_CommentOutlineStrokeColor;
        private static Color DEFAULT_CommentOutlineFillColor;
        /// <summary>
        /// The initializer sets 1 and Init sets 1 again; CheckValidation uses it to replace a
        /// loaded thickness of zero or less.
        /// </summary>
        private static int DEFAULT_CommentOutlineTextThickness = 1;
        private Color Default_HorizontalGridLineColor;
        private Color Default_VerticalGridLineColor;
        private Color Default_SelectedRowColor;
        private Color Default_SelectedRowTextColor;
        private VerticalAlignment Default_VerticalAlignment;
        private const int Default_LineMargin = 0;
        private FontFamily DEFAULT_FONTFAMILY;
        private FontStyle DEFAULT_FONTSTYLE;
        private FontWeight DEFAULT_FONTWEIGHT;
        /// <summary>
        /// Compile-time defaults that Reset assigns to new instances, and that CheckValidation
        /// restores when a loaded number is zero or negative.
        /// </summary>
        private const int DEFAULT_FONTSIZE = 14;
        private const double DEFAULT_MAINVIEWHEIGHT = 532;
        private const double DEFAULT_MAINVIEWWIDTH = 522;
        private const double DEFAULT_MainViewTop = 0;
        private const double DEFAULT_MainViewLeft = 0;
        private const bool Default_IsShowHorizontalGridLine = true;
        private const bool Default_IsShowVerticalGridLine = true;
        private const bool Default_IsAddingNewCommentTop = false;
        /// <summary>
        /// Also the value the Browser getter falls back to when the stored name cannot be parsed.
        /// </summary>
        private const pelreria.BrowserCookie.Browser.BrowserType Default_Browser = pelreria.BrowserCookie.Browser.BrowserType.None;
        /// <summary>
        /// In milliseconds, matching the unit on CommentRetrieveInterval.
        /// </summary>
        private const int Default_CommentRetrieveInterval = 1000;
        private const bool Default_IsAutoCheckIfUpdateExists = true;
        private const bool Default_IsSendBugReport = true;
        private const bool Default_IsShowLiveInfo = true;
        private const bool Default_IsShowItemList = true;
        private const bool Default_IsShowThumbnail = true;
        private const double Default_ThumbnailWidth = 25;
        private const bool Default_IsShowName = true;
        private const double Default_UserNameWidth = 140;
        private const bool Default_IsNameWrapping = true;
        private const bool Default_IsShowUserId = false;
        private const double Default_UserIdWidth = 110;
        private const bool Default_IsUserIdWrapping = true;
        private const double Default_MessageWidth = 300;
        private const double Default_PostTimeWidth = 100;
        private const double Default_PostElapsedWidth = 85;
        /// <summary>
        /// Colour strings persisted in the "#AARRGGBB" form that Color.ToString produces. A null or
        /// malformed value makes the matching getter throw, which is why CheckValidation refills
        /// empty ones after loading.
        /// </summary>
        [DataMember]
        string _nameForeColor;
        [DataMember]
        private int _commentRetrieveInterval;
        /// <summary>
        /// The family name chosen by FontFamilyToString; the getter builds a new FontFamily from it
        /// on every read.
        /// </summary>
        [DataMember]
        string _commentFontFamilyStr;
        /// <summary>
        /// Style and weight are kept as the strings that FontStyleConverter and FontWeightConverter
        /// produce, for example "Normal" or "Bold".
        /// </summary>
        [DataMember]
        string _commentFontStyle;
        [DataMember]
        string _commentFontWeight;
        [DataMember]
        int _commentFontSize;
        [DataMember]
        string _commentBackColor;
        [DataMember]
        string _commentForeColor;
        [DataMember]
        string _paidCommentBackColor;
        [DataMember]
        string _paidCommentForeColor;
        [DataMember]
        bool _isOutlineText;
        [DataMember]
        bool _isEllipseThumbnail;
        [DataMember]
        int _lineMargin;
        [DataMember]
        int _commentOutlineTextThickness;
        /// <summary>
        /// Unlike the other colours, the two outline colours are persisted as Color values
        /// directly, with no string conversion and no empty-value check in CheckValidation.
        /// </summary>
        [DataMember]
        Color _commentOutlineStrokeColor;
        [DataMember]
        Color _commentOutlineFillColor;
        [DataMember]
        double _thumbnailWidth;
        [DataMember]
        double _userNameWidth;
        [DataMember]
        double _userIdWidth;
        [DataMember]
        double _messageWidth;
        [DataMember]
        double _postTimeWidth;
        [DataMember]
        double _postElapsedWidth;
        /// <summary>
        /// The browser is stored by enum member name, so an unknown or missing name reads back as
        /// None through the Browser getter.
        /// </summary>
        [DataMember]
        string _browser;
        /// <summary>
        /// CheckValidation treats a loaded index of zero or less as unset and restores this 1.
        /// </summary>
        private const int Default_BrowserProfileIndex = 1;
        /// <summary>
        /// The window position fields are reached through properties whose setters raise no
        /// PropertyChanged.
        /// </summary>
        [DataMember]
        private double _mainViewLeft;
        [DataMember]
        private double _mainViewTop;
        [DataMember]
        private bool _isShowThumbnail;
        [DataMember]
        private bool _isShowUserName;
        [DataMember]
        private bool _isShowUserId;
        [DataMember]
        private bool _isShowPostTime;
        [DataMember]
        private bool _isShowPostElapsed;
        [DataMember]
        private bool _isUserNameWrapping;
        [DataMember]
        private bool _isShowLiveInfo;
        [DataMember]
        private bool _isShowHorizontalGridLine;
        [DataMember]
        private bool _isShowVerticalGridLine;
        [DataMember]
        private bool _isAddingNewCommentTop;
        [DataMember]
        string _horizontalGridLineColor;
        [DataMember]
        string _verticalGridLineColor;
        [DataMember]
        string _selectedRowColor;
        [DataMember]
        string _selectedRowTextColor;
        [DataMember]
        string _infoCommentForeColor;
        [DataMember]
        string _infoCommentBackColor;
        [DataMember]
        private VerticalAlignment _verticalAlignment;
        [DataMember]
        bool _isAutoCheckIfUpdateExists;
        /// <summary>
        /// A bare relative file name. Unlike OptionsPath it is not anchored to the executable's
        /// directory, so file APIs resolve it against the current working directory.
        /// </summary>
        public string SQLiteDBPath
        {
            get
            {
                return "users.db";
            }
        }

        public static string PluginDirName
        {
            get { return "plugins"; }
        }
        public static string PluginDirRelativePath
        {
            // Yields ".\plugins".
            get { return string.Format(@".\{0}", PluginDirName); }
        }

        public static string SettingsDirName
        {
            get { return "settings"; }
        }
        public static string SettingsDirRelativePath
        {
            // Yields "settings\" with its trailing backslash, so OptionsPath can append the file
            // name directly.
            get { return string.Format(@"{0}\", SettingsDirName); }
        }
        public static string OptionsFileName
        {
            get { return "options.xml"; }
        }
        private static string OptionsPath
        {
            // Joins the directory of the executing assembly with "settings\options.xml", so
            // loading and saving do not depend on the working directory. The settings folder
            // itself is not created here.
            get { return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), string.Format("{0}{1}", SettingsDirRelativePath, OptionsFileName)); }
        }

        /// <summary>
        /// Persisted auto-properties; assigning them raises no PropertyChanged.
        /// </summary>
        [DataMember] public bool Topmost { get; set; }
        [DataMember] public string Input { get; set; }

        //主に、コメントビューアの外面のところの設定に関する項目
        public Color NameForeColor
        {
            // Parses the stored string on every read and throws on null or malformed text; for
            // loaded instances CheckValidation refills empty values first.
            get { return ColorFromArgb(_nameForeColor); }
            set
            {
                // The string-backed colour setters raise PropertyChanged even when the value is
                // unchanged, unlike the numeric and boolean setters that return early on equality.
                _nameForeColor = ColorToArgb(value);
                OnPropertyChanged("NameForeColor");
            }
        }
        /// <summary>
        /// コメント取得間隔（単位はミリ秒）
        /// </summary>
        public int CommentRetrieveInterval
        {
            get { return _commentRetrieveInterval; }
            set
            {
                // An equality guard: assigning the current interval again raises no notification.
                if (_commentRetrieveInterval == value) return;
                _commentRetrieveInterval = value;
                OnPropertyChanged("CommentRetrieveInterval");
            }
        }

        public FontFamily CommentFontFamily
        {
            // Each read returns a new FontFamily object built from the stored name.
            get { return FontFamilyFromString(_commentFontFamilyStr); }
            set
            {
                // Stores the first entry of the family's FamilyNames, which the getter later
                // passes back to the FontFamily constructor.
                _commentFontFamilyStr = FontFamilyToString(value);
                OnPropertyChanged("CommentFontFamily");
            }
        }
        public FontStyle CommentFontStyle
        {
            // Converts the stored text with FontStyleConverter on every read; CheckValidation
            // refills it when it is empty after loading.
            get { return FontStyleFromString(_commentFontStyle); }
            set
            {
                _commentFontStyle = FontStyleToString(value);
                OnPropertyChanged("CommentFontStyle");
            }
        }
        public FontWeight CommentFontWeight
        {
            get { return FontWeightFromString(_commentFontWeight); }
            set
            {
                _commentFontWeight = FontWeightToString(value);
                OnPropertyChanged("CommentFontWeight");
            }
        }
        public int CommentFontSize
        {
            get { return _commentFontSize; }
            set
            {
                if (_commentFontSize == value) return;
                _commentFontSize = value;
                OnPropertyChanged("CommentFontSize");
            }
        }
        public Color CommentBackColor
        {
            get { return ColorFromArgb(_commentBackColor); }
            set
            {
                _commentBackColor = ColorToArgb(value);
                OnPropertyChanged("CommentBackColor");
            }
        }
        public Color CommentForeColor
        {
            get { return ColorFromArgb(_commentForeColor); }
            set
            {
                _commentForeColor = ColorToArgb(value);
                OnPropertyChanged("CommentForeColor");
            }
        }
        public Color PaidCommentBackColor
        {
            get { return ColorFromArgb(_paidCommentBackColor); }
            set
            {
                _paidCommentBackColor = ColorToArgb(value);
                OnPropertyChanged("PaidCommentBackColor");
            }
        }
        public Color PaidCommentForeColor
        {
            get { return ColorFromArgb(_paidCommentForeColor); }
            set
            {
                _paidCommentForeColor = ColorToArgb(value);
                OnPropertyChanged("PaidCommentForeColor");
            }
        }
        public bool IsOutlineText
        {
            // This setter and the other setters without an equality guard notify on every
            // assignment, including repeats of the same value.
            get { return _isOutlineText; }
            set
            {
                _isOutlineText = value;
                OnPropertyChanged("IsOutlineText");
            }
        }
        public bool IsEllipseThumbnail
        {
            get { return _isEllipseThumbnail; }
            set
            {
                _isEllipseThumbnail = value;
                OnPropertyChanged("IsEllipseThumbnail");
            }
        }
        public int LineMargin
        {
            get { return _lineMargin; }
            set
            {
                _lineMargin = value;
                OnPropertyChanged("LineMargin");
            }
        }
        public int CommentOutlineTextThickness
        {
            get { return _commentOutlineTextThickness; }
            set
            {
                _commentOutlineTextThickness = value;
                OnPropertyChanged("CommentOutlineTextThickness");
            }
        }
        public Color CommentOutlineStrokeColor
        {
            // The outline colours are returned as stored, with no parsing, so these getters cannot
            // throw.
            get { return _commentOutlineStrokeColor; }
            set
            {
                _commentOutlineStrokeColor = value;
                OnPropertyChanged("CommentOutlineStrokeColor");
            }
        }
        public Color CommentOutlineFillColor
        {
            get { return _commentOutlineFillColor; }
            set
            {
                _commentOutlineFillColor = value;
                OnPropertyChanged("CommentOutlineFillColor");
            }
        }
        /// <summary>
        /// Column display indices are persisted as they are. The initializers take effect only for
        /// instances built by the constructor, because DataContractSerializer does not run field
        /// initializers when reading. CheckValidation does not check these indices.
        /// </summary>
        [DataMember]
        public int UserNameDisplayIndex { get; set; } = 1;
        [DataMember]
        public int UserIdDisplayIndex { get; set; } = 2;
        [DataMember]
        public int MessageDisplayIndex { get; set; } = 3;
        [DataMember]
        public int PostTimeDisplayIndex { get; set; } = 4;
        /// <summary>
        /// Has no initializer, so it starts at 0, ahead of the other columns at 1 through 4.
        /// </summary>
        [DataMember]
        public int ThumbnailDisplayIndex { get; set; }
        public double ThumbnailWidth
        {
            get { return _thumbnailWidth; }
            set
            {
                // Exact double comparison: any difference, however small, stores the value and
                // raises the notification.
                if (_thumbnailWidth == value) return;
                _thumbnailWidth = value;
                OnPropertyChanged("ThumbnailWidth");
            }
        }
        public double UserNameWidth
        {
            get { return _userNameWidth; }
            set
            {
                if (_userNameWidth == value) return;
                _userNameWidth = value;
                OnPropertyChanged("UserNameWidth");
            }
        }
        public double UserIdWidth
        {
            get { return _userIdWidth; }
            set
            {
                if (_userIdWidth == value) return;
                _userIdWidth = value;
                OnPropertyChanged("UserIdWidth");
            }
        }
        public double MessageWidth
        {
            get { return _messageWidth; }
            set
            {
                if (_messageWidth == value) return;
                _messageWidth = value;
                OnPropertyChanged("MessageWidth");
            }
        }
        public double PostTimeWidth
        {
            get { return _postTimeWidth; }
            set
            {
                if (_postTimeWidth == value) return;
                _postTimeWidth = value;
                OnPropertyChanged("PostTimeWidth");
            }
        }
        public double PostElapsedWidth
        {
            get { return _postElapsedWidth; }
            set
            {
                if (_postElapsedWidth == value) return;
                _postElapsedWidth = value;
                OnPropertyChanged("PostElapsedWidth");
            }
        }
        public pelreria.BrowserCookie.Browser.BrowserType Browser
        {
            get
            {
                pelreria.BrowserCookie.Browser.BrowserType dst;
                // TryParse fails on null, empty or unrecognised text, and the getter then answers
                // None instead of throwing.
                if (!Enum.TryParse(_browser, out dst)) dst = pelreria.BrowserCookie.Browser.BrowserType.None;
                return dst;
            }
            // Stores the enum member name; this setter raises no PropertyChanged.
            set { _browser = value.ToString(); }
        }
        /// <summary>
        /// Persisted without notification; Reset sets it to 1, and CheckValidation restores 1 for
        /// loaded values of zero or less.
        /// </summary>
        [DataMember]
        public int BrowserProfileIndex { get; set; }
        /// <summary>
        /// The window size; CheckValidation restores 532 high and 522 wide when a loaded value is
        /// zero or less.
        /// </summary>
        [DataMember]
        public double MainViewHeight { get; set; }
        [DataMember]
        public double MainViewWidth { get; set; }
        public double MainViewLeft
        {
            // Plain get and set with no notification, so bound controls are not told when the
            // position changes here.
            get { return _mainViewLeft; }
            set { _mainViewLeft = value; }
        }
        public double MainViewTop
        {
            get { return _mainViewTop; }
            set { _mainViewTop = value; }
        }
        public bool IsShowThumbnail
        {
            get { return _isShowThumbnail; }
            set
            {
                // Same guard pattern as the other visibility flags: a notification only when the
                // value actually flips.
                if (_isShowThumbnail == value) return;
                _isShowThumbnail = value;
                OnPropertyChanged("IsShowThumbnail");
            }
        }
        public bool IsShowUserName
        {
            get { return _isShowUserName; }
            set
            {
                if (_isShowUserName == value) return;
                _isShowUserName = value;
                OnPropertyChanged("IsShowUserName");
            }
        }
        public bool IsShowUserId
        {
            get { return _isShowUserId; }
            set
            {
                if (_isShowUserId == value) return;
                _isShowUserId = value;
                OnPropertyChanged("IsShowUserId");
            }
        }
        public bool IsShowPostTime
        {
            get { return _isShowPostTime; }
            set
            {
                if (_isShowPostTime == value) return;
                _isShowPostTime = value;
                OnPropertyChanged("IsShowPostTime");
            }
        }
        public bool IsShowPostElapsed
        {
            get { return _isShowPostElapsed; }
            set
            {
                if (_isShowPostElapsed == value) return;
                _isShowPostElapsed = value;
                OnPropertyChanged("IsShowPostElapsed");
            }
        }
        public bool IsUserNameWrapping
        {
            get { return _isUserNameWrapping; }
            set
            {
                if (_isUserNameWrapping == value) return;
                _isUserNameWrapping = value;
                OnPropertyChanged("IsUserNameWrapping");
            }
        }

        public bool IsShowLiveInfo
        {
            get { return _isShowLiveInfo; }
            set
            {
                if (_isShowLiveInfo == value) return;
                _isShowLiveInfo = value;
                OnPropertyChanged("IsShowLiveInfo");
            }
        }
        public bool IsShowHorizontalGridLine
        {
            get { return _isShowHorizontalGridLine; }
            set
            {
                if (_isShowHorizontalGridLine == value) return;
                _isShowHorizontalGridLine = value;
                OnPropertyChanged("IsShowHorizontalGridLine");
            }
        }

        public bool IsShowVerticalGridLine
        {
            get { return _isShowVerticalGridLine; }
            set
            {
                if (_isShowVerticalGridLine == value) return;
                _isShowVerticalGridLine = value;
                OnPropertyChanged("IsShowVerticalGridLine");
            }
        }

        public bool IsAddingNewCommentTop
        {
            get { return _isAddingNewCommentTop; }
            set
            {
                if (_isAddingNewCommentTop == value) return;
                _isAddingNewCommentTop = value;
                OnPropertyChanged("IsAddingNewCommentTop");
            }
        }
        /// <summary>
        /// Persisted but never assigned by Reset, so a new instance starts with null here.
        /// </summary>
        [DataMember]
        public string UserAgent { get; set; }
        public Color HorizontalGridLineColor
        {
            get { return ColorFromArgb(_horizontalGridLineColor); }
            set
            {
                _horizontalGridLineColor = ColorToArgb(value);
                OnPropertyChanged("HorizontalGridLineColor");
            }
        }
        public Color VerticalGridLineColor
        {
            get { return ColorFromArgb(_verticalGridLineColor); }
            set
            {
                _verticalGridLineColor = ColorToArgb(value);
                OnPropertyChanged("VerticalGridLineColor");
            }
        }
        public Color SelectedRowColor
        {
            get { return ColorFromArgb(_selectedRowColor); }
            set
            {
                _selectedRowColor = ColorToArgb(value);
                OnPropertyChanged("SelectedRowColor");
            }
        }
        public Color SelectedRowTextColor
        {
            get { return ColorFromArgb(_selectedRowTextColor); }
            set
            {
                _selectedRowTextColor = ColorToArgb(value);
                OnPropertyChanged("SelectedRowTextColor");
            }
        }
        public Color InfoCommentForeColor
        {
            get { return ColorFromArgb(_infoCommentForeColor); }
            set
            {
                _infoCommentForeColor = ColorToArgb(value);
                OnPropertyChanged("InfoCommentForeColor");
            }
        }
        public Color InfoCommentBackColor
        {
            get { return ColorFromArgb(_infoCommentBackColor); }
            set
            {
                _infoCommentBackColor = ColorToArgb(value);
                OnPropertyChanged("InfoCommentBackColor");
            }
        }
        public VerticalAlignment VerticalAlignment
        {
            // The enum is stored directly, and the setter notifies on every assignment.
            get { return _verticalAlignment; }
            set
            {
                _verticalAlignment = value;
                OnPropertyChanged("VerticalAlignment");
            }
        }
        public bool IsAutoCheckIfUpdateExists
        {
            get { return _isAutoCheckIfUpdateExists; }
            set
            {
                _isAutoCheckIfUpdateExists = value;
                OnPropertyChanged("IsAutoCheckIfUpdateExists");
            }
        }
        /// <summary>
        /// An auto-property without notification; Reset sets it to true.
        /// </summary>
        [DataMember]
        public bool IsSendBugReport { get; set; }

        /// <summary>
        /// Init must come first because it fills the default fields that Reset copies. Without it
        /// Reset would assign default(Color) and a null FontFamily, and FontFamilyToString would
        /// fail on the null family.
        /// </summary>
        public Options()
        {
            Init();
            Reset();
        }

        /// <summary>
        /// Runs after DataContractSerializer has filled the DataMember fields. The serializer does
        /// not call the constructor, so Init is needed here to populate the defaults before
        /// CheckValidation reads them.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext c)
        {
            Init();
            CheckValidation();
        }

        /// <summary>
        /// Called from both the constructor and the deserialization callback. It sets only default
        /// fields, never the settings themselves.
        /// </summary>
        private void Init()
        {
            DEFAULT_NameForeColor = Colors.White;
            DEFAULT_CommentOutlineTextThickness = 1;
            DEFAULT_CommentOutlineStrokeColor = Colors.Black;
            DEFAULT_CommentOutlineFillColor = Colors.White;
            DEFAULT_INFOFOREGROUND = Colors.Black;
            DEFAULT_INFOBACKGROUND = Colors.Yellow;
            DEFAULT_FOREGROUND = ColorFromArgb("#FF000000");
            DEFAULT_BACKGROUND = ColorFromArgb("#FFF8F8FF");
            DEFAULT_PAIDFOREGROUND = Colors.White;
            DEFAULT_PAIDBACKGROUND = Colors.Red;
            Default_HorizontalGridLineColor = ColorFromArgb("#FFDCDCDC");
            Default_VerticalGridLineColor = ColorFromArgb("#FFDCDCDC");
            // Taken from the current system highlight colours each time Init runs, so the default
            // follows the system theme in effect at that moment.
            Default_SelectedRowColor = SystemColors.HighlightColor;
            Default_SelectedRowTextColor = SystemColors.HighlightTextColor;
            Default_VerticalAlignment = VerticalAlignment.Top;

            // The default comment font is named by its family name string.
            DEFAULT_FONTFAMILY = new FontFamily("Meiryo");
            DEFAULT_FONTSTYLE = FontStyles.Normal;
            DEFAULT_FONTWEIGHT = FontWeights.Normal;
        }

        /// <summary>
        /// Restores each listed setting through its public setter, so listeners are notified for
        /// values that change or whose setter always notifies. Members not listed here, such as
        /// Topmost, Input, UserAgent, the display indices, IsShowPostTime and IsShowPostElapsed,
        /// keep their current values.
        /// </summary>
        public void Reset()
        {
            Browser = Default_Browser;
            BrowserProfileIndex = Default_BrowserProfileIndex;
            NameForeColor = DEFAULT_NameForeColor;
            CommentOutlineTextThickness = DEFAULT_CommentOutlineTextThickness;
            CommentOutlineStrokeColor = DEFAULT_CommentOutlineStrokeColor;
            CommentOutlineFillColor = DEFAULT_CommentOutlineFillColor;
            InfoCommentForeColor = DEFAULT_INFOFOREGROUND;
            InfoCommentBackColor = DEFAULT_INFOBACKGROUND;
            CommentFontFamily = DEFAULT_FONTFAMILY;
            CommentFontStyle = DEFAULT_FONTSTYLE;
            CommentFontWeight = DEFAULT_FONTWEIGHT;
            CommentFontSize = DEFAULT_FONTSIZE;
            CommentBackColor = DEFAULT_BACKGROUND;
            CommentForeColor = DEFAULT_FOREGROUND;
            PaidCommentBackColor = DEFAULT_PAIDBACKGROUND;
            PaidCommentForeColor = DEFAULT_PAIDFOREGROUND;
            VerticalAlignment = Default_VerticalAlignment;
            LineMargin = Default_LineMargin;
            HorizontalGridLineColor = Default_HorizontalGridLineColor;
            VerticalGridLineColor = Default_VerticalGridLineColor;
            SelectedRowColor = Default_SelectedRowColor;
            SelectedRowTextColor = Default_SelectedRowTextColor;
            IsShowHorizontalGridLine = Default_IsShowHorizontalGridLine;
            IsShowVerticalGridLine = Default_IsShowVerticalGridLine;
            IsAddingNewCommentTop = Default_IsAddingNewCommentTop;
            MessageWidth = Default_MessageWidth;
            PostTimeWidth = Default_PostTimeWidth;
            PostElapsedWidth = Default_PostElapsedWidth;

            // Window geometry: these setters raise no PropertyChanged.
            MainViewHeight = DEFAULT_MAINVIEWHEIGHT;
            MainViewWidth = DEFAULT_MAINVIEWWIDTH;
            MainViewTop = DEFAULT_MainViewTop;
            MainViewLeft = DEFAULT_MainViewLeft;

            CommentRetrieveInterval = Default_CommentRetrieveInterval;
            IsShowLiveInfo = Default_IsShowLiveInfo;
            IsShowThumbnail = Default_IsShowThumbnail;
            ThumbnailWidth = Default_ThumbnailWidth;
            IsShowUserName = Default_IsShowName;
            UserNameWidth = Default_UserNameWidth;
            IsUserNameWrapping = Default_IsNameWrapping;
            IsShowUserId = Default_IsShowUserId;
            UserIdWidth = Default_UserIdWidth;
            IsAutoCheckIfUpdateExists = Default_IsAutoCheckIfUpdateExists;
            IsSendBugReport = Default_IsSendBugReport;
        }

        /// <summary>
        /// Replaces values that would break the display, such as empty colour strings that would
        /// make a getter throw, and zero or negative sizes and intervals.
        /// </summary>
        private void CheckValidation()
        {
            // Checks the backing strings directly rather than the properties, since the colour and
            // font getters would throw on an empty value.
            if (string.IsNullOrEmpty(this._commentFontFamilyStr))
            {
                this.CommentFontFamily = this.DEFAULT_FONTFAMILY;
            }
            if (string.IsNullOrEmpty(this._commentFontStyle))
            {
                this.CommentFontStyle = this.DEFAULT_FONTSTYLE;
            }
            if (string.IsNullOrEmpty(this._commentFontWeight))
            {
                this.CommentFontWeight = this.DEFAULT_FONTWEIGHT;
            }
            if (string.IsNullOrEmpty(this._nameForeColor))
            {
                this.NameForeColor = this.DEFAULT_NameForeColor;
            }
            // Reading through the property is harmless here because the value is an int, not a
            // parsed string.
            if (this.CommentOutlineTextThickness <= 0)
            {
                this.CommentOutlineTextThickness = DEFAULT_CommentOutlineTextThickness;
            }
            if (string.IsNullOrEmpty(this._infoCommentForeColor))
            {
                this.InfoCommentForeColor = this.DEFAULT_INFOFOREGROUND;
            }
            if (string.IsNullOrEmpty(this._infoCommentBackColor))
            {
                this.InfoCommentBackColor = this.DEFAULT_INFOBACKGROUND;
            }
            if (string.IsNullOrEmpty(this._commentBackColor))
            {
                this.CommentBackColor = this.DEFAULT_BACKGROUND;
            }
            if (string.IsNullOrEmpty(this._commentForeColor))
            {
                this.CommentForeColor = this.DEFAULT_FOREGROUND;
            }
            if (string.IsNullOrEmpty(this._paidCommentBackColor))
            {
                this.PaidCommentBackColor = this.DEFAULT_PAIDBACKGROUND;
            }
            if (string.IsNullOrEmpty(this._paidCommentForeColor))
            {
                this.PaidCommentForeColor = this.DEFAULT_PAIDFOREGROUND;
            }
            if (string.IsNullOrEmpty(this._horizontalGridLineColor))
            {
                this.HorizontalGridLineColor = this.Default_HorizontalGridLineColor;
            }
            if (string.IsNullOrEmpty(this._verticalGridLineColor))
            {
                this.VerticalGridLineColor = this.Default_VerticalGridLineColor;
            }
            if (string.IsNullOrEmpty(this._selectedRowColor))
            {
                this.SelectedRowColor = this.Default_SelectedRowColor;
            }
            if (string.IsNullOrEmpty(this._selectedRowTextColor))
            {
                this.SelectedRowTextColor = this.Default_SelectedRowTextColor;
            }
            // A margin of zero is allowed; only a negative value is reset to 0.
            if (this.LineMargin < 0)
            {
                this.LineMargin = Default_LineMargin;
            }
            if (this.CommentFontSize <= 0)
            {
                this.CommentFontSize = DEFAULT_FONTSIZE;
            }
            if (this.MainViewHeight <= 0)
            {
                this.MainViewHeight = DEFAULT_MAINVIEWHEIGHT;
            }
            if (this.MainViewWidth <= 0)
            {
                this.MainViewWidth = DEFAULT_MAINVIEWWIDTH;
            }
            // A top or left of zero or less becomes 0. For example, a saved MainViewLeft of -8 is
            // reset to 0, and 0 itself maps to 0 again.
            if (this.MainViewTop <= 0)
            {
                this.MainViewTop = DEFAULT_MainViewTop;
            }
            if (this.MainViewLeft <= 0)
            {
                this.MainViewLeft = DEFAULT_MainViewLeft;
            }
            if (this.ThumbnailWidth <= 0)
            {
                this.ThumbnailWidth = Default_ThumbnailWidth;
            }
            if (this.UserNameWidth <= 0)
            {
                this.UserNameWidth = Default_UserNameWidth;
            }
            if (this.UserIdWidth <= 0)
            {
                this.UserIdWidth = Default_UserIdWidth;
            }
            if (this.MessageWidth <= 0)
            {
                this.MessageWidth = Default_MessageWidth;
            }
            if (this.PostTimeWidth <= 0)
            {
                this.PostTimeWidth = Default_PostTimeWidth;
            }
            if (this.PostElapsedWidth <= 0)
            {
                this.PostElapsedWidth = Default_PostElapsedWidth;
            }
            // An interval of 0 ms or less would be replaced by the 1000 ms default.
            if (this.CommentRetrieveInterval <= 0)
            {
                this.CommentRetrieveInterval = Default_CommentRetrieveInterval;
            }
            if (this.BrowserProfileIndex <= 0)
            {
                this.BrowserProfileIndex = Default_BrowserProfileIndex;
            }
        }

        /// <summary>
        /// A shallow copy. Strings and Color values copy over as they are, but the clone's event
        /// field refers to the same delegate, so the clone raises PropertyChanged to the original's
        /// subscribers too.
        /// </summary>
        public Options Clone()
        {
            return base.MemberwiseClone() as Options;
        }

        /// <summary>
        /// Copies every public property that has a setter, found by reflection, through its setter
        /// so that change notifications fire on this instance. The colour properties are read
        /// through the getters on newOptions, which throw if its stored strings are malformed.
        /// </summary>
        public void Set(Options newOptions)
        {
            foreach (var f in typeof(Options).GetProperties())
            {
                // Getter-only properties such as SQLiteDBPath, and the static path properties,
                // have no SetMethod and are skipped.
                if (f.SetMethod == null) continue;
                f.SetValue(this, f.GetValue(newOptions));
            }
        }

        public static Options Load()
        {
            return Load(OptionsPath);
        }

        /// <summary>
        /// Always yields a usable instance. A missing file quietly gives defaults, while any other
        /// failure, such as a missing settings directory or malformed XML, is logged and also gives
        /// defaults.
        /// </summary>
        private static Options Load(string filename)
        {
            Options options = null;
            try
            {
                var serializer = new DataContractSerializer(typeof(Options));
                // FileMode.Open throws FileNotFoundException when the file does not exist, which
                // is caught below without logging.
                using (var fs = new FileStream(filename, FileMode.Open))
                {
                    // The "as" cast gives null if the root object is not an Options, and the
                    // finally block then substitutes defaults.
                    options = serializer.ReadObject(fs) as Options;
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception ex)
            {
                // Errors other than a missing file are logged and swallowed, so the caller never
                // sees them.
                ExceptionLogger.Logging(LogLevel.Error, ex);
            }
            finally
            {
                // Runs after whichever catch applied, so a null result from any path becomes a new
                // default instance built by the constructor.
                if (options == null) options = new Options();
            }
            return options;
        }

        public static void Save(Options options)
        {
            Save(options, OptionsPath);
        }

        /// <summary>
        /// Nothing here catches errors, so a missing settings directory or an unwritable file
        /// propagates to the caller. Indent only affects the layout of the XML.
        /// </summary>
        private static void Save(Options options, string filename)
        {
            var ser = new DataContractSerializer(typeof(Options));
            // XmlWriter.Create creates the file or overwrites an existing one.
            using (var writer = XmlWriter.Create(filename, new XmlWriterSettings() { Indent = true }))
            {
                ser.WriteObject(writer, options);
            }
        }

        //文字列からフォントファミリーを返す。
        private FontFamily FontFamilyFromString(string str)
        {
            return new FontFamily(str);
        }

        //フォントファミリーを文字列にして返す。
        private string FontFamilyToString(FontFamily family)
        {
            // First() throws InvalidOperationException if the family has no names.
            return family.FamilyNames.Values.First();
        }

        private FontStyle FontStyleFromString(string str)
        {
            // The converter parses style names such as "Normal", "Italic" or "Oblique", and the
            // cast unboxes the result.
            return (FontStyle)(new FontStyleConverter().ConvertFromString(str));
        }

        private string FontStyleToString(FontStyle style)
        {
            return new FontStyleConverter().ConvertToString(style);
        }

        private FontWeight FontWeightFromString(string str)
        {
            // Weight names such as "Normal" or "Bold" round-trip through FontWeightToString and
            // this converter.
            return (FontWeight)(new FontWeightConverter().ConvertFromString(str));
        }

        private string FontWeightToString(FontWeight weight)
        {
            return new FontWeightConverter().ConvertToString(weight);
        }


        /// <summary>
        /// Example: "#FFF8F8FF" gives a=0xFF=255, r=0xF8=248, g=0xF8=248, b=0xFF=255. The pattern
        /// is not anchored, so text around a match is ignored, while a string without "#" and eight
        /// hex digits, such as "#FFF", throws ArgumentException.
        /// </summary>
        private Color ColorFromArgb(string argb)
        {
            // A null string throws ArgumentNullException rather than falling back to a default.
            if (argb == null) throw new ArgumentNullException("argb");
            var m = Regex.Match(argb,
                "#(?<a>[0-9a-fA-F]{2})(?<r>[0-9a-fA-F]{2})(?<g>[0-9a-fA-F]{2})(?<b>[0-9a-fA-F]{2})",
                RegexOptions.Compiled);
            if (!m.Success) throw new ArgumentException("形式が不正");
            // Each group is exactly two hex digits, so its value is at most 255 and always fits in
            // a byte.
            var a = byte.Parse(m.Groups["a"].Value, NumberStyles.HexNumber);
            var r = byte.Parse(m.Groups["r"].Value, NumberStyles.HexNumber);
            var g = byte.Parse(m.Groups["g"].Value, NumberStyles.HexNumber);
            var b = byte.Parse(m.Groups["b"].Value, NumberStyles.HexNumber);
            return Color.FromArgb(a, r, g, b);
        }

        private string ColorToArgb(Color color)
        {
            // Color.ToString yields "#AARRGGBB" for these colours, the form that ColorFromArgb
            // parses back.
            return color.ToString();
        }

        #region INotifyPropertyChanged メンバ

        /// <summary>
        /// Not a DataMember, so handlers are never persisted; after loading the field is null until
        /// someone subscribes.
        /// </summary>
        [NonSerialized]
        private PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Explicit accessors route subscriptions to the private field, so OnPropertyChanged can
        /// invoke it directly and Clone copies it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { this._propertyChanged += value; }
            remove { this._propertyChanged -= value; }
        }

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            // The null-conditional invoke skips raising when nobody has subscribed, as during the
            // constructor's Reset.
            this._propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
