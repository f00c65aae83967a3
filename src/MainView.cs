/*
 * Defines message types derived from MVVM Light's MessageBase, used to pass requests and data
 * between parts of the viewer. Most have no members, so the message type alone carries the
 * meaning. The rest carry an Options object, a callback, error text with a caption, or a flag.
 */
using System;

namespace YouTubeLiveCommentViewer
{
    class MainViewCloseMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {
    }
    class CloseUpdateDialogMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {

    }

    class ShowOptionsMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public Options Options { get; private set; }
        public ShowOptionsMessage(Options options)
        {
            this.Options = options;
        }
    }

    class GetOptionsMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        /// <summary>
        /// The sender supplies this delegate, and a handler of the message can return an Options
        /// value by invoking it.
        /// </summary>
        public Action<Options> Callback { get; private set; }
        public GetOptionsMessage(Action<Options> callback)
        {
            Callback = callback;
        }
    }

    class OptionsViewOkMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    { }

    class OptionsViewCancelMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    { }

    class ShowFontSelectorViewOkMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    { }
    class ShowErrorMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public string Message { get; set; }
        public string Caption { get; set; }
    }

    class SetAddingCommentDirection : GalaSoft.MvvmLight.Messaging.MessageBase
    {
        public bool IsTop { get; set; }
    }

    class ScrollToBottomMessage : GalaSoft.MvvmLight.Messaging.MessageBase
    { }
}
