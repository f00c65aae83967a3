/*
 * Base for comment view models: subclasses supply the text, names, colors and URLs, while the base
 * derives MessageStr and loads the thumbnail. GetThumbnail first checks a cache keyed by URL. On a
 * miss it downloads the bytes on a background task, decodes them into a frozen BitmapImage, and
 * assigns Thumbnail, which raises PropertyChanged. A failed download caches null, so later calls
 * for that URL set Thumbnail to null without trying again. A failed decode is only logged and
 * caches nothing.
 */
using CommentViewerCommon;
using pelreria.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Cache;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
namespace YouTubeLiveCommentViewer.ViewModel
{
    internal abstract class ICommentViewModelImpl : INotifyPropertyChanged
	{
		/// <summary>
		/// Static, so one cache is shared by every comment view model.
		/// </summary>
		static ConcurrentDictionary<string, BitmapImage> _imageCache = new ConcurrentDictionary<string, BitmapImage>();
		protected readonly Options _currentOptions;
		public ICommentViewModelImpl(Options options)
		{
			_currentOptions = options;
		}
		public abstract IList<string> Urls { get; }
		public abstract IEnumerable<IMessagePart> MessageItems { get; }
		public string MessageStr => MessageItems.ToText();
		public abstract IEnumerable<IMessagePart> NameItems { get; }
		public abstract string PostTime { get; }
		public abstract string UserId { get; }
		public abstract string ThumbnailUrl { get; }
		private BitmapImage _thumbnail;
		public BitmapImage Thumbnail
		{
			get { return _thumbnail; }
			protected set
			{
				_thumbnail = value;
				RaisePropertyChanged();
			}
		}
		/// <summary>
		/// As async void, callers cannot await it, so errors are logged inside rather than passed
		/// back.
		/// </summary>
		protected async void GetThumbnail(string url)
		{
			if (_imageCache.ContainsKey(url))
			{
				Thumbnail = _imageCache[url];
				return;
			}
			byte[] bytes = null;
			try
			{
				// The blocking DownloadData runs on a task, and the code after the await resumes
				// on the caller's context.
				bytes = await Task.Factory.StartNew(() =>
				{
					var wc = new WebClient();
					wc.CachePolicy = new RequestCachePolicy(RequestCacheLevel.CacheIfAvailable);
					using (wc)
					{
						wc.Headers[HttpRequestHeader.AcceptEncoding] = "gzip, deflate";
						return wc.DownloadData(url);
					}
				});
			}
			catch (Exception ex)
			{
				ExceptionLogger.Logging(LogLevel.Error, ex);
			}
			if (bytes == null)
			{
				_imageCache.GetOrAdd(url, (BitmapImage)null);
				return;
			}
			var bi = new BitmapImage();
			try
			{
				bi.BeginInit();
				// OnLoad decodes the whole stream during EndInit, so the MemoryStream is not read
				// after that.
				bi.CacheOption = BitmapCacheOption.OnLoad;
				var ms = new MemoryStream(bytes) { Position = 0 };
				bi.StreamSource = ms;
				bi.EndInit();
				// Freezing makes the bitmap read-only so it can be shared across threads and
				// instances.
				bi.Freeze();
				Thumbnail = bi;
				// GetOrAdd keeps an entry that another call stored first; this instance still
				// shows its own bitmap.
				_imageCache.GetOrAdd(url, bi);
			}
			catch (Exception ex)
			{
				ExceptionLogger.Logging(LogLevel.Error, ex);
			}
		}

		public abstract SolidColorBrush NameForeground { get; }
		public abstract SolidColorBrush Foreground { get; }
		public abstract SolidColorBrush Background { get; }
		public abstract bool ContainsUrl { get; }

		/// <summary>
		/// The explicit event has a backing field so that NonSerialized can be applied to the
		/// handler list.
		/// </summary>
		[NonSerialized]
		private PropertyChangedEventHandler _propertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}
		/// <summary>
		/// CallerMemberName fills in the caller's name; for example, the Thumbnail setter raises
		/// "Thumbnail".
		/// </summary>
		protected void RaisePropertyChanged([CallerMemberName] string propertyName = "")
		{
			_propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		public abstract void ExecuteCommentCopyCommand();
	}
}
