/*
 * Message types carried by the MvvmCross messenger between core code and platform code. Each one
 * wraps a sender plus the payload given to its constructor. Some payload setters are private and
 * others are public.
 */
using Cirrious.MvvmCross.Plugins.Messenger;
namespace SellaRo.Core
{
    public class PushNotificationReceivedMessage : MvxMessage
    {
        public string Json { get; private set; }
        public bool IsRedirectToGameMessages { get; private set; }
        public PushNotificationReceivedMessage(object sender, string json, bool isRedirectToGameMessages)
            : base(sender)
        {
            Json = json;
            IsRedirectToGameMessages = isRedirectToGameMessages;
        }
    }

    public class LockToPortraitModeMessage : MvxMessage
    {
        public bool IsLocked { get; private set; }
        public LockToPortraitModeMessage(object sender, bool isLocked)
            : base(sender)
        {
            IsLocked = isLocked;
        }
    }

    public class UserIdReceivedMessage : MvxMessage
    {
        public string UserId { get; set; }
        public UserIdReceivedMessage(object sender, string userId)
            : base(sender)
        {
            UserId = userId;
        }
    }

    /// <summary>
    /// JsHelpers fills this from the page's parsed "count" parameter.
    /// </summary>
    public class SetBadgeNumberMessage : MvxMessage
    {
        public int BadgeNumber { get; set; }
        public SetBadgeNumberMessage(object sender, int badgeNumber)
            : base(sender)
        {
            BadgeNumber = badgeNumber;
        }
    }

    public class AlertMessage : MvxMessage
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public AlertMessage(object sender, string title, string message)
            : base(sender)
        {
            Title = title;
            Message = message;
        }
    }

    /// <summary>
    /// PageLoadedMessage and UserLoggedInMessage carry no payload. The message type alone is the
    /// signal.
    /// </summary>
    public class PageLoadedMessage : MvxMessage
    {
        public PageLoadedMessage(object sender)
            : base(sender)
        {
        }
    }

    public class UserLoggedInMessage : MvxMessage
    {
        public UserLoggedInMessage(object sender)
            : base(sender)
        {
        }
    }

    /// <summary>
    /// AppHelpers, AppState, ImageCache and JsHelpers all send scripts to the page this way.
    /// Callers build the text with string.Format, and nothing here escapes it.
    /// </summary>
    public class EvaluateJSMessage : MvxMessage
    {
        public string Javascript { get; private set; }
        public EvaluateJSMessage(object sender, string javascript)
            : base(sender)
        {
            Javascript = javascript;
        }
    }
}
