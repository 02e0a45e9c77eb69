// Stand-in for Android.App (Mono.Android): only the members that the app calls. The lifecycle calls
// come from Device, on the main thread.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityAttribute : Attribute
    {
        public string Label;
        public string Icon;
        public string Theme;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
        public LaunchMode LaunchMode;
        public SoftInput WindowSoftInputMode;
    }

    public class Application : Context
    {
        public static Context Context { get; internal set; }

        public Application() { }
        public Application(IntPtr handle, JniHandleOwnership transfer) { }

        public virtual void OnCreate() { }
    }

    public class Activity : Context
    {
        internal bool Started;
        internal bool Resumed;
        internal View ContentView;
        private ScreenOrientation _requestedOrientation;

        public Intent Intent { get; set; }
        public string Title { get; set; }

        public ScreenOrientation RequestedOrientation
        {
            get { return _requestedOrientation; }
            set
            {
                _requestedOrientation = value;
                // Setting this only stores and prints the value; the screen does not turn as it
                // may on Android, and only Device.Turn changes the size.
                Device.Show("orientation: " + value);
            }
        }

        /// <summary>
        /// These bodies are empty, so a subclass that skips the base call goes unnoticed here,
        /// while Android throws SuperNotCalledException.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
        protected virtual void OnStop() { }
        protected virtual void OnDestroy() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnBackPressed() { Finish(); }

        public void Finish() { Device.Post(() => Device.Finish(this)); }
        public void RunOnUiThread(Action action) { Device.RunOnMain(action); }
        public void SetContentView(int layoutResId) { ContentView = Device.Inflate(this, layoutResId); }
        public T FindViewById<T>(int id) where T : View { return (T)ContentView.Find(v => v.Id == id); }

        internal void Create() { OnCreate(null); }
        internal void Destroy() { OnDestroy(); }

        internal void Show()
        {
            if (!Started) { Started = true; OnStart(); }
            if (!Resumed) { Resumed = true; OnResume(); }
        }

        internal void Pause()
        {
            if (Resumed) { Resumed = false; OnPause(); }
        }

        internal void Stop()
        {
            Pause();
            if (Started) { Started = false; OnStop(); }
        }
    }

    public class AlertDialog : Java.Lang.Object
    {
        private string _title;
        private string _message;
        private readonly List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>> _buttons =
            new List<KeyValuePair<string, EventHandler<DialogClickEventArgs>>>();

        public void SetTitle(string title) { _title = title; }
        public void SetMessage(string message) { _message = message; }

        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler)
        {
            _buttons.Add(new KeyValuePair<string, EventHandler<DialogClickEventArgs>>(text, handler));
        }

        public void Show()
        {
            Device.Dialog = this;
            Device.Show("dialog: " + (_title == null ? "" : _title + ": ") + _message + " " +
                        string.Join(" ", _buttons.Select(b => "[" + b.Key + "]")));
        }

        /// <summary>The user presses the button with this text; the dialog closes.</summary>
        internal void Press(string text)
        {
            var button = _buttons.FirstOrDefault(b => b.Key == text);
            if (button.Key == null)
                return;
            Device.Dialog = null;
            button.Value(this, new DialogClickEventArgs());
        }

        public class Builder
        {
            private readonly AlertDialog _dialog = new AlertDialog();

            public Builder(Context context) { }

            public Builder SetMessage(string message) { _dialog.SetMessage(message); return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _dialog.SetButton(text, handler); return this; }
            public AlertDialog Create() { return _dialog; }
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
        }
    }

    public enum PendingIntentFlags { UpdateCurrent = 0x8000000 }

    public class PendingIntent : Java.Lang.Object
    {
        internal Intent Intent;

        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags)
        {
            // The request code and flags are ignored and each call makes a new object; Android
            // returns a matching one and, with UpdateCurrent, replaces its extras.
            return new PendingIntent { Intent = intent };
        }
    }

    public class Notification : Java.Lang.Object
    {
        internal string Title;
        internal string Text;
        internal PendingIntent ContentIntent;

        public class Builder
        {
            private readonly Notification _notification = new Notification();

            public Builder(Context context) { }

            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetContentText(string text) { _notification.Text = text; return this; }
            /// <summary>
            /// The icon is dropped here; Android posts no notification that lacks a small icon.
            /// </summary>
            public Builder SetSmallIcon(int icon) { return this; }
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Notification Build() { return _notification; }
        }
    }

    public class NotificationManager : Java.Lang.Object
    {
        /// <summary>
        /// The id is ignored: each call replaces the single notification that Device keeps.
        /// </summary>
        public void Notify(int id, Notification notification)
        {
            Device.Notification = notification;
            Device.Show("notification: " + notification.Title + ": " + notification.Text);
        }
    }
}
