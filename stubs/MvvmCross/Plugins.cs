// Stand-in for the MvvmCross 3 plugins Messenger, File and DownloadCache: they do the real work,
// with only the members that the app calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Cirrious.MvvmCross.Plugins.Messenger
{
    public abstract class MvxMessage
    {
        protected MvxMessage(object sender) { Sender = sender; }
        public object Sender { get; private set; }
    }

    /// <summary>Disposing it ends the subscription.</summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly Action _unsubscribe;
        public MvxSubscriptionToken(Action unsubscribe) { _unsubscribe = unsubscribe; }
        public void Dispose() { _unsubscribe(); }
    }

    public interface IMvxMessenger
    {
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage;
    }

    /// <summary>
    /// Delivers each message to the subscribers of its type. Main-thread subscribers get it on the
    /// thread that made the hub: at once when it is published there, else posted to it.
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly SynchronizationContext _mainThread = SynchronizationContext.Current;
        private readonly List<KeyValuePair<Type, Action<MvxMessage>>> _subscriptions = new List<KeyValuePair<Type, Action<MvxMessage>>>();

        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            List<Action<MvxMessage>> deliveries;
            lock (_subscriptions)
                deliveries = _subscriptions.Where(s => s.Key == message.GetType()).Select(s => s.Value).ToList();
            foreach (var deliver in deliveries)
                deliver(message);
        }

        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction) where TMessage : MvxMessage
        {
            Action<MvxMessage> deliver = message =>
            {
                if (_mainThread == null || SynchronizationContext.Current == _mainThread)
                    deliveryAction((TMessage)message);
                else
                    _mainThread.Post(_ => deliveryAction((TMessage)message), null);
            };
            var subscription = new KeyValuePair<Type, Action<MvxMessage>>(typeof(TMessage), deliver);
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return new MvxSubscriptionToken(() => { lock (_subscriptions) _subscriptions.Remove(subscription); });
        }
    }
}

namespace Cirrious.MvvmCross.Plugins.File
{
    public interface IMvxFileStore
    {
        string PathCombine(string items0, string items1);
        void EnsureFolderExists(string folderPath);
        bool Exists(string path);
        void DeleteFile(string path);
    }

    /// <summary>The file store on the device's disk.</summary>
    public class MvxFileStore : IMvxFileStore
    {
        public string PathCombine(string items0, string items1) { return Path.Combine(items0, items1); }
        public void EnsureFolderExists(string folderPath) { Directory.CreateDirectory(folderPath); }
        public bool Exists(string path) { return System.IO.File.Exists(path); }
        public void DeleteFile(string path) { System.IO.File.Delete(path); }
    }
}

namespace Cirrious.MvvmCross.Plugins.DownloadCache
{
    public interface IMvxHttpFileDownloader
    {
        void RequestDownload(string url, string downloadPath, Action complete, Action<Exception> error);
    }

    /// <summary>Downloads on a worker thread into the path given, then calls complete, or error with what failed.</summary>
    public class MvxHttpFileDownloader : IMvxHttpFileDownloader
    {
        private static readonly HttpClient Client = new HttpClient();

        public void RequestDownload(string url, string downloadPath, Action complete, Action<Exception> error)
        {
            Task.Run(async () =>
            {
                try
                {
                    System.IO.File.WriteAllBytes(downloadPath, await Client.GetByteArrayAsync(url));
                }
                catch (Exception e)
                {
                    error(e);
                    return;
                }
                complete();
            });
        }
    }
}
