/*
 * An MvvmCross messenger message that carries no data beyond the sender given to its base.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace SellaRo.Core
{
    public class RegisterNotificationMessage : MvxMessage
    {
        public RegisterNotificationMessage(object sender) : base(sender) { }
    }
}
