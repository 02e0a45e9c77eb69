// Stand-in for the Android device that runs the app: one main thread that runs the activities'
// lifecycle, the work posted to it and what the user does, and prints each thing that the app
// makes visible as one line on standard output.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Android.Webkit;
using Java.Interop;

namespace Android
{
    public static class Device
    {
        private const int KeyboardHeight = 300;
        private static readonly BlockingCollection<Action> Queue = new BlockingCollection<Action>();
        private static readonly List<Activity> Activities = new List<Activity>();
        private static readonly List<Tuple<Context, BroadcastReceiver, string>> Receivers = new List<Tuple<Context, BroadcastReceiver, string>>();
        private static Thread _mainThread;
        private static int _pending;
        private static int _width = 360;
        private static int _height = 640;

        /// <summary>The app's data folder: its files, settings and cache.</summary>
        public static string DataPath = Path.Combine(Path.GetTempPath(), "sellaro-device");
        public static bool HasPushService = true;
        public static ConnectivityType? Network = ConnectivityType.Wifi;
        public static bool KeyboardShown { get; private set; }
        internal static AlertDialog Dialog;
        internal static Notification Notification;

        public static void Show(string line)
        {
            lock (Queue)
                Console.WriteLine(line);
        }

        public static void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            Queue.Add(action);
        }

        /// <summary>
        /// Waits until the main thread has had nothing to do for 50 ms, as a user waits for the screen.
        /// </summary>
        public static void WaitUntilIdle()
        {
            do
            {
                SpinWait.SpinUntil(() => Volatile.Read(ref _pending) == 0);
                Thread.Sleep(50);
            }
            while (Volatile.Read(ref _pending) != 0);
        }

        internal static void RunOnMain(Action action)
        {
            if (Thread.CurrentThread == _mainThread)
                action();
            else
                Post(action);
        }

        internal static Java.IO.File Folder(string name)
        {
            var path = Path.Combine(DataPath, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        /// <summary>
        /// Starts the app's process on this thread, which becomes the main thread: the application
        /// class, then the activity given. Runs until no activity is left, or until the input has
        /// ended and nothing was posted for 1.5 seconds.
        /// </summary>
        public static void Run(Type application, Type activity, Func<bool> inputEnded)
        {
            _mainThread = Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new Looper());
            var app = (Application)Activator.CreateInstance(application, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = app;
            app.OnCreate();
            Launch(new Intent(app, activity));
            Action next;
            while (Activities.Count > 0 && Queue.TryTake(out next, inputEnded() ? 1500 : Timeout.Infinite))
            {
                next();
                Interlocked.Decrement(ref _pending);
            }
        }

        internal static void Launch(Intent intent)
        {
            if (intent.Component == null)
            {
                Show("browser: " + intent.Data);
                return;
            }
            var top = Activities.LastOrDefault();
            if (top != null)
                top.Pause();
            if ((intent.Flags & ActivityFlags.ClearTask) != 0)
                while (Activities.Count > 0)
                    Finish(Activities[0]);
            var singleTask = intent.Component.GetCustomAttribute<ActivityAttribute>().LaunchMode == Android.Content.PM.LaunchMode.SingleTask;
            var activity = singleTask ? Activities.FirstOrDefault(a => a.GetType() == intent.Component) : null;
            if (activity != null)
            {
                while (Activities.Last() != activity)
                    Finish(Activities.Last());
                activity.Intent = intent;
            }
            else
            {
                activity = (Activity)Activator.CreateInstance(intent.Component);
                activity.Intent = intent;
                Activities.Add(activity);
                activity.Create();
            }
            activity.Show();
            if (top != null && top != activity && Activities.Contains(top))
                top.Stop();
        }

        internal static void Finish(Activity activity)
        {
            if (!Activities.Contains(activity))
                return;
            var wasResumed = activity.Resumed;
            activity.Stop();
            Activities.Remove(activity);
            activity.Destroy();
            Show("finish: " + activity.GetType().Name);
            if (wasResumed && Activities.Count > 0)
                Activities.Last().Show();
        }

        /// <summary>Makes the views of the layout that the app's Resource class names.</summary>
        internal static View Inflate(Activity activity, int layoutResId)
        {
            var resource = activity.GetType().Assembly.GetTypes().First(t => t.Name == "Resource");
            var name = resource.GetNestedType("Layout").GetFields().First(f => (int)f.GetValue(null) == layoutResId).Name;
            var xml = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "layout", name + ".axml"));
            var root = Create(activity, xml, resource.GetNestedType("Id"));
            root.Resize(_width, WindowHeight(activity));
            return root;
        }

        private static View Create(Context context, XElement element, Type ids)
        {
            var type = typeof(View).Assembly.GetType("Android.Widget." + element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, context);
            var id = (string)element.Attribute(XName.Get("id", "http://schemas.android.com/apk/res/android"));
            if (id != null)
                view.Id = (int)ids.GetField(id.Substring(id.IndexOf('/') + 1)).GetValue(null);
            foreach (var child in element.Elements())
                ((ViewGroup)view).AddView(Create(context, child, ids));
            return view;
        }

        private static int WindowHeight(Activity activity)
        {
            var resizes = (activity.GetType().GetCustomAttribute<ActivityAttribute>().WindowSoftInputMode & SoftInput.AdjustResize) != 0;
            return KeyboardShown && resizes ? _height - KeyboardHeight : _height;
        }

        private static void Layout()
        {
            var top = Activities.Last();
            if (top.ContentView != null)
                top.ContentView.Resize(_width, WindowHeight(top));
        }

        internal static Intent Register(Context context, BroadcastReceiver receiver, string action)
        {
            Receivers.Add(Tuple.Create(context, receiver, action));
            var sticky = new Intent(action);
            // The connectivity broadcast is sticky: a new receiver gets the last one at once.
            if (action == ConnectivityManager.ConnectivityAction)
                receiver.OnReceive(context, sticky);
            return sticky;
        }

        private static WebView WebView()
        {
            var content = Activities.Last().ContentView;
            return content == null ? null : (WebView)content.Find(v => v is WebView);
        }

        // What the user, the page and the device do; each runs on the main thread.

        /// <summary>The page navigates to the url.</summary>
        public static void Navigate(string url) { WebView().Navigate(url); }

        /// <summary>
        /// The page's script calls a method of an object registered with AddJavascriptInterface; the
        /// call runs on the bridge's own thread, as on Android.
        /// </summary>
        public static void CallFromPage(string objectName, string method, string[] args)
        {
            var target = WebView().Interfaces[objectName];
            var export = target.GetType().GetMethods().First(m => m.GetCustomAttribute<ExportAttribute>()?.Name == method);
            var values = export.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType)).ToArray();
            ThreadPool.QueueUserWorkItem(_ => export.Invoke(target, values));
        }

        public static void Back() { Activities.Last().OnBackPressed(); }

        /// <summary>The user goes to the home screen.</summary>
        public static void Leave() { Activities.Last().Stop(); }

        /// <summary>The user comes back to the app.</summary>
        public static void Return() { Activities.Last().Show(); }

        /// <summary>The device turns; the activity handles the change of orientation itself.</summary>
        public static void Turn()
        {
            var width = _width;
            _width = _height;
            _height = width;
            Activities.Last().OnConfigurationChanged(new Configuration { ScreenHeightDp = _height });
            Layout();
        }

        public static void Press(string button)
        {
            if (Dialog != null)
                Dialog.Press(button);
        }

        public static void SetKeyboard(bool shown)
        {
            KeyboardShown = shown;
            Layout();
        }

        public static void SetNetwork(ConnectivityType? network)
        {
            Network = network;
            foreach (var receiver in Receivers.Where(r => r.Item3 == ConnectivityManager.ConnectivityAction).ToList())
                receiver.Item2.OnReceive(receiver.Item1, new Intent(receiver.Item3));
        }

        /// <summary>The user taps the newest notification.</summary>
        public static void Tap()
        {
            if (Notification != null)
                Launch(Notification.ContentIntent.Intent);
        }

        private class Looper : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { Device.Post(() => d(state)); }
        }
    }
}
