// Stand-in for Android.Content, Android.Net and Android.OS (Mono.Android): only the members that the app calls.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Views.InputMethods;

namespace Android.Content
{
    public enum FileCreationMode { Private }

    [Flags]
    public enum ActivityFlags { ClearTask = 0x8000, NewTask = 0x10000000 }

    public class DialogClickEventArgs : EventArgs { }

    public class Context : Java.Lang.Object
    {
        public const string InputMethodService = "input_method";
        public const string ConnectivityService = "connectivity";
        public const string NotificationService = "notification";

        public Context BaseContext { get { return this; } }
        public Context ApplicationContext { get { return Application.Context; } }
        public Java.IO.File CacheDir { get { return Device.Folder("cache"); } }
        public Java.IO.File FilesDir { get { return Device.Folder("files"); } }
        public Java.IO.File GetDir(string name, FileCreationMode mode) { return Device.Folder("app_" + name); }

        /// <summary>
        /// Each call makes a new manager, and any other name gives null; Android returns shared
        /// instances and knows many more services.
        /// </summary>
        public object GetSystemService(string name)
        {
            switch (name)
            {
                case InputMethodService: return new InputMethodManager();
                case ConnectivityService: return new Android.Net.ConnectivityManager();
                case NotificationService: return new NotificationManager();
            }
            return null;
        }

        public void StartActivity(Intent intent) { Device.Post(() => Device.Launch(intent)); }

        /// <summary>
        /// An intent holding only the action comes back for every action, and the connectivity one
        /// has no extras; Android returns null when no sticky broadcast matches.
        /// </summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            return Device.Register(this, receiver, filter.Action);
        }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        private readonly Dictionary<string, string> _extras = new Dictionary<string, string>();

        public Intent(string action, Android.Net.Uri uri = null) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = type; }

        public string Action { get; private set; }
        public Android.Net.Uri Data { get; private set; }
        public Type Component { get; private set; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent PutExtra(string name, string value) { _extras[name] = value; return this; }

        public string GetStringExtra(string name)
        {
            string value;
            _extras.TryGetValue(name, out value);
            return value;
        }
    }

    public class IntentFilter : Java.Lang.Object
    {
        internal readonly string Action;
        public IntentFilter(string action) { Action = action; }
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum ConfigChanges { KeyboardHidden = 0x20, Orientation = 0x80, ScreenSize = 0x400 }

    public enum LaunchMode { Multiple, SingleTop, SingleTask, SingleInstance }

    public enum ScreenOrientation { SensorPortrait = 7, FullSensor = 10 }
}

namespace Android.Content.Res
{
    public class Configuration : Java.Lang.Object
    {
        public int ScreenHeightDp { get; set; }
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private string _text;
        public static Uri Parse(string uriString) { return new Uri { _text = uriString }; }
        public override string ToString() { return _text; }
    }

    public enum ConnectivityType { Mobile = 0, Wifi = 1 }

    public class NetworkInfo : Java.Lang.Object
    {
        public bool IsConnected { get; internal set; }
        public ConnectivityType Type { get; internal set; }
    }

    public class ConnectivityManager : Java.Lang.Object
    {
        public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

        /// <summary>The device's network, or null when it has none.</summary>
        public NetworkInfo ActiveNetworkInfo
        {
            // A network is always reported as connected here.
            get { return Device.Network == null ? null : new NetworkInfo { IsConnected = true, Type = Device.Network.Value }; }
        }
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object { }

    public enum BuildVersionCodes { JellyBean = 16, Kitkat = 19, Lollipop = 21 }

    public static class Build
    {
        public static string Serial = "0123456789ABCDEF";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt = BuildVersionCodes.Lollipop;
        }
    }

    public class Handler : Java.Lang.Object { }

    public class ResultReceiver : Java.Lang.Object
    {
        /// <summary>
        /// The handler is ignored and the result is always posted to the main thread; Android posts
        /// to the handler's thread, or calls OnReceiveResult at once when the handler is null.
        /// </summary>
        public ResultReceiver(Handler handler) { }

        protected virtual void OnReceiveResult(int resultCode, Bundle resultData) { }

        /// <summary>The result reaches OnReceiveResult later, on the main thread.</summary>
        public void Send(int resultCode, Bundle resultData)
        {
            Device.Post(() => OnReceiveResult(resultCode, resultData));
        }
    }
}
