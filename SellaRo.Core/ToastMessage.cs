/*
 * Messenger message carrying the text of the page's toastMessage call to platform code.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SellaRo.Core
{
    public class ToastMessage : MvxMessage
    {
        public string Message { get; set; }
        public ToastMessage(object sender, string message)
            : base(sender)
        {
            Message = message;
        }
    }
}
