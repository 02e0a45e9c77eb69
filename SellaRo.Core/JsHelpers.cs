/*
 * Dispatches a call from the page. The event name is parsed into a JsFunctions value. Each case
 * then publishes a messenger message for platform code, updates AppState, or, for image lookups,
 * returns the result of ImageCache.GetImage. For the other handled cases, a non-empty "callback"
 * parameter produces a script that calls it with no arguments; otherwise the result is null. The
 * method is async but awaits nothing, so it completes synchronously.
 */
using System;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

using System.Linq;
using System.Threading.Tasks;

namespace SellaRo.Core
{
    public static class JsHelpers
    {
        public static async Task<string> NativeCall(JavascriptEvent jsEvent)
        {
            JsFunctions function;
            // A null event or unknown name returns null. This TryParse overload is case-sensitive,
            // so "toastMessage" matches and "ToastMessage" does not.
            if (jsEvent == null || !Enum.TryParse(jsEvent.Name, out function))
                return null;
            string callback = null;

            if(jsEvent.Parameters != null)
            {
                // The cast requires the callback value to be a string.
                if(jsEvent.Parameters.Keys.Contains("callback"))
                    callback = (string)jsEvent.Parameters["callback"];
            }

            switch (function)
            {
                case JsFunctions.registerNotificationToken:
                    Mvx.Resolve<IMvxMessenger>().Publish<RegisterNotificationMessage>(new RegisterNotificationMessage(new object()));
                    break;

                case JsFunctions.toastMessage:
                    // This case and the other parameter-reading cases need Parameters to contain
                    // the named key with a value of the cast type. Otherwise the lookup or cast
                    // throws.
                    Mvx.Resolve<IMvxMessenger>().Publish<ToastMessage>(new ToastMessage(new object(), (string)jsEvent.Parameters["message"]));
                    break;

                case JsFunctions.setQueueStatus:
                    // Unboxing to bool works only when the value is a boxed bool, which is what
                    // Json.NET produces for JSON true and false.
                    Settings.AppState.QueueIsBusy = (bool)jsEvent.Parameters["isBusy"];
                    break;

                case JsFunctions.openUrlInBrowser:
                    Mvx.Resolve<IMvxMessenger>().Publish<OpenUrlInBrowserMessage>(new OpenUrlInBrowserMessage(new object(), (string)jsEvent.Parameters["url"]));
                    break;

                case JsFunctions.redirectToUrl:
                    Mvx.Resolve<IMvxMessenger>().Publish<RedirectToUrlMessage>(new RedirectToUrlMessage(new object(), (string)jsEvent.Parameters["url"]));
                    break;

                case JsFunctions.onGameMessagesCountChanged:
                    // The value goes through text before int.Parse, so a boxed long from Json.NET
                    // also works. For example, 5L becomes "5" and then 5.
                    var count = int.Parse(jsEvent.Parameters["count"].ToString());
                    Mvx.Resolve<IMvxMessenger>().Publish<SetBadgeNumberMessage>(new SetBadgeNumberMessage(new object(), count));
                    break;

                case JsFunctions.onUserLoggedIn:
                    Mvx.Resolve<IMvxMessenger>().Publish<UserLoggedInMessage>(new UserLoggedInMessage(new object()));
                    break;

                case JsFunctions.onLoadFinished:
                    Mvx.Resolve<IMvxMessenger>().Publish<PageLoadedMessage>(new PageLoadedMessage(new object()));
                    break;

                case JsFunctions.alert:
                    Mvx.Resolve<IMvxMessenger>().Publish<AlertMessage>(new AlertMessage(new object(), (string)jsEvent.Parameters["title"], (string)jsEvent.Parameters["message"]));
                    break;

                case JsFunctions.lockScreenToPortraitMode:
                    Mvx.Resolve<IMvxMessenger>().Publish<LockToPortraitModeMessage>(new LockToPortraitModeMessage(new object(), (bool)jsEvent.Parameters["isLocked"]));
                    break;

                case JsFunctions.getGameImageLocalUrl:
                    string url = null;
				    if (jsEvent.Parameters != null && jsEvent.Parameters.Keys.Contains ("url"))
					    url = (string)jsEvent.Parameters ["url"];
                    
                    // Returns straight away, skipping the generic callback script below. A missing
                    // URL stays null, so GetImage reports that the URL is empty.
                    return ImageCache.GetImage(url, callback);
            }
            
            if(!string.IsNullOrEmpty(callback))
            {
                // For example, a callback named "done" produces "done()".
                return string.Format("{0}()", callback);
            }

            return null;
        }
    }
}
