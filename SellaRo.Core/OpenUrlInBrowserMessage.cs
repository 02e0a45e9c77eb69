/*
 * Messenger message carrying the URL from the page's openUrlInBrowser call.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SellaRo.Core
{
    public class OpenUrlInBrowserMessage : MvxMessage
    {
        public string Url { get; private set; }
        public OpenUrlInBrowserMessage(object sender, string url)
            : base(sender)
        {
            Url = url;
        }
    }
}
