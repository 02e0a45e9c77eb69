/*
 * Messenger message carrying the URL from the page's redirectToUrl call.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SellaRo.Core
{
    public class RedirectToUrlMessage : MvxMessage
    {
        public string Url { get; private set; }
        public RedirectToUrlMessage(object sender, string url)
            : base(sender)
        {
            Url = url;
        }
    }
}
