// Stand-in for the Gcm.Client component and the push service (GCM) behind it, an outside service:
// it checks the device and the app's manifest, gives registration tokens and delivers the messages
// that the device is told to push, to the receiver that the manifest names, on a worker thread.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Android;
using Android.Content;

namespace Gcm.Client
{
    public static class GcmClient
    {
        internal const string Receive = "com.google.android.c2dm.intent.RECEIVE";
        private const string Registration = "com.google.android.c2dm.intent.REGISTRATION";
        private const string SendPermission = "com.google.android.c2dm.permission.SEND";
        private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";

        public static void CheckDevice(Context context)
        {
            if (!Device.HasPushService)
                throw new InvalidOperationException("This device does not have package com.google.android.gsf");
        }

        public static void CheckManifest(Context context)
        {
            var manifest = Manifest();
            var package = (string)manifest.Attribute("package");
            var permissions = manifest.Elements("uses-permission").Select(p => (string)p.Attribute(AndroidNs + "name")).ToList();
            foreach (var permission in new[] { "com.google.android.c2dm.permission.RECEIVE", package + ".permission.C2D_MESSAGE" })
                if (!permissions.Contains(permission))
                    throw new InvalidOperationException("Application does not define permission " + permission);
            if (ReceiverType(manifest) == null)
                throw new InvalidOperationException("No receiver with permission " + SendPermission);
        }

        public static void Register(Context context, params string[] senderIds)
        {
            // Here the token is a random GUID made on the device, and no sender or an empty one
            // gives INVALID_SENDER. Real GCM gets the registration id from its servers.
            var intent = new Intent(Registration);
            if (senderIds.Length == 0 || senderIds.Any(string.IsNullOrEmpty))
                intent.PutExtra("error", "INVALID_SENDER");
            else
                intent.PutExtra("registration_id", Guid.NewGuid().ToString("N"));
            Deliver(context, intent);
        }

        /// <summary>Stand-in only: the push server sends this message to the device.</summary>
        public static void Push(string message)
        {
            if (Device.HasPushService)
                Deliver(Android.App.Application.Context, new Intent(Receive).PutExtra("message", message));
        }

        private static void Deliver(Context context, Intent intent)
        {
            var receiver = (BroadcastReceiver)Activator.CreateInstance(ReceiverType(Manifest()));
            // Each delivery gets a new receiver from the manifest, run on a pool thread. Android
            // calls OnReceive on the main thread.
            Task.Run(() => receiver.OnReceive(context, intent));
        }

        private static XElement Manifest()
        {
            return XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
        }

        private static Type ReceiverType(XElement manifest)
        {
            return manifest.Descendants("receiver")
                .Where(r => (string)r.Attribute(AndroidNs + "permission") == SendPermission)
                .SelectMany(r => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType((string)r.Attribute(AndroidNs + "name"))))
                .FirstOrDefault(t => t != null);
        }
    }

    public abstract class GcmServiceBase
    {
        protected abstract void OnRegistered(Context context, string registrationId);
        protected abstract void OnError(Context context, string errorId);
        protected abstract void OnMessage(Context context, Intent intent);

        internal void Handle(Context context, Intent intent)
        {
            if (intent.Action == GcmClient.Receive)
                OnMessage(context, intent);
            else if (intent.GetStringExtra("error") != null)
                OnError(context, intent.GetStringExtra("error"));
            else
                OnRegistered(context, intent.GetStringExtra("registration_id"));
        }
    }

    public abstract class GcmBroadcastReceiverBase<TService> : BroadcastReceiver where TService : GcmServiceBase, new()
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Here the service object is made and called at once. In Gcm.Client, GcmServiceBase is
            // an IntentService that the receiver starts.
            new TService().Handle(context, intent);
        }
    }
}
