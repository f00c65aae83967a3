/*
 * Window that closes itself on OK or cancel messages from the default messenger and, on request,
 * opens a font selector dialog near the mouse pointer. The three registrations made in the
 * constructor are removed in OnClosing, so a closed window stops reacting to these messages.
 */
using GalaSoft.MvvmLight.Messaging;
using pelreria.Common;
using pelreria.WpfCommon;
using System;
using System.ComponentModel;
using System.Windows;
namespace YouTubeLiveCommentViewer.View
{
    /// <summary>
    /// OptionsView.xaml の相互作用ロジック
    /// </summary>
    public partial class OptionsView : Window
    {
		public OptionsView()
		{
			InitializeComponent();
			// OK and cancel are handled the same way here; the window only closes.
			Messenger.Default.Register<OptionsViewOkMessage>(this, _ => Close());
			Messenger.Default.Register<OptionsViewCancelMessage>(this, _ => Close());
			Messenger.Default.Register<ShowFontSelectorViewOkMessage>(
				this,
				_ =>
				{
					FontSelectorView fontWindow = null;
					try
					{
						fontWindow = new FontSelectorView();
						// The font dialog is bound to the Font view model of the locator held in
						// application resources.
						ViewModel.ViewModelLocator locator = App.Current.Resources["Locator"] as ViewModel.ViewModelLocator;
						fontWindow.DataContext = locator.Font;
						var pos = Tools.GetShowPos(Tools.GetMousePos(), fontWindow);

						// Owner is set before ShowDialog so the dialog belongs to this window.
						fontWindow.Owner = this;
						fontWindow.Left = pos.X;
						fontWindow.Top = pos.Y;

						fontWindow.ShowDialog();
					}
					catch (Exception ex)
					{
						// Any failure while building or showing the dialog is logged and not
						// rethrown.
						ExceptionLogger.Logging(LogLevel.Error, ex);
					}
					finally
					{
						fontWindow = null;
					}
				});

		}
		protected override void OnClosing(CancelEventArgs e)
		{
			// Unregistering here stops later messages from reaching this window once it closes.
			Messenger.Default.Unregister<OptionsViewOkMessage>(this);
			Messenger.Default.Unregister<OptionsViewCancelMessage>(this);
			Messenger.Default.Unregister<ShowFontSelectorViewOkMessage>(this);
			base.OnClosing(e);
		}
	}
}
