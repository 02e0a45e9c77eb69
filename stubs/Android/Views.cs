// Stand-in for Android.Views, Android.Widget and Android.Webkit (Mono.Android): only the members that
// the app calls. Views are as tall as the window; a WebView shows each script and page it is given.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Content;
using Android.OS;

namespace Android.Views
{
    [Flags]
    public enum SoftInput { AdjustResize = 0x10, AdjustPan = 0x20 }

    public class WindowManagerBadTokenException : Exception { }

    public class View : Java.Lang.Object
    {
        public View(Context context) { }

        public int Id { get; set; }
        /// <summary>
        /// Stored but never read: every view here takes its parent's full size.
        /// </summary>
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public string ContentDescription { get; set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public int ScrollY { get; private set; }

        public event EventHandler Click;
        public event EventHandler<LayoutChangeEventArgs> LayoutChange;

        /// <summary>
        /// Only y is kept, and it is not clamped to the content as a real ScrollView would.
        /// </summary>
        public void ScrollTo(int x, int y)
        {
            ScrollY = y;
            Device.Show("scroll: " + y);
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        internal virtual View Find(Func<View, bool> match) { return match(this) ? this : null; }

        internal virtual void Resize(int width, int height)
        {
            if (width == Width && height == Height)
                return;
            int oldWidth = Width, oldHeight = Height;
            Width = width;
            Height = height;
            OnSizeChanged(width, height, oldWidth, oldHeight);
            if (LayoutChange != null)
                LayoutChange(this, new LayoutChangeEventArgs());
        }

        public class LayoutChangeEventArgs : EventArgs { }
    }

    public class ViewGroup : View
    {
        private readonly List<View> _children = new List<View>();

        public ViewGroup(Context context) : base(context) { }

        /// <summary>
        /// The child takes the parent's size at once; Android sizes it in a later layout pass.
        /// </summary>
        public void AddView(View child)
        {
            _children.Add(child);
            child.Resize(Width, Height);
        }

        internal override View Find(Func<View, bool> match)
        {
            return base.Find(match) ?? _children.Select(c => c.Find(match)).FirstOrDefault(v => v != null);
        }

        internal override void Resize(int width, int height)
        {
            base.Resize(width, height);
            foreach (var child in _children)
                child.Resize(width, height);
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public LayoutParams(int width, int height) { }
        }
    }
}

namespace Android.Views.InputMethods
{
    public enum ShowFlags { Implicit = 1 }

    public class InputMethodManager : Java.Lang.Object
    {
        /// <summary>
        /// Answers 2 (shown now) or 0 (was shown already) through the receiver, then opens the keyboard.
        /// </summary>
        public bool ShowSoftInput(View view, ShowFlags flags, ResultReceiver resultReceiver)
        {
            var opens = !Device.KeyboardShown;
            resultReceiver.Send(opens ? 2 : 0, null);
            if (opens)
                Device.Post(() => Device.SetKeyboard(true));
            // The view and flags are ignored and true is always returned; Android returns false
            // when the view is not the focused input target.
            return true;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public enum ToastLength { Short, Long }

    public class Toast : Java.Lang.Object
    {
        private string _text;

        public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { _text = text }; }

        public void Show() { Device.Show("toast: " + _text); }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context) { }

        public new class LayoutParams : ViewGroup.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
        }
    }

    public class ScrollView : ViewGroup
    {
        public ScrollView(Context context) : base(context) { }
    }

    // Widgets that only LinkerPleaseInclude names.
    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
        public string Hint { get; set; }
        /// <summary>
        /// Setting Text never raises this, unlike Android; CheckedChange and ProgressChanged below
        /// are never raised either.
        /// </summary>
        public event EventHandler TextChanged;
    }

    public class Button : TextView
    {
        public Button(Context context) : base(context) { }
    }

    public class CompoundButton : Button
    {
        public CompoundButton(Context context) : base(context) { }
        public bool Checked { get; set; }
        public event EventHandler CheckedChange;
    }

    public class CheckBox : CompoundButton
    {
        public CheckBox(Context context) : base(context) { }
    }

    public class Switch : CompoundButton
    {
        public Switch(Context context) : base(context) { }
    }

    public class CheckedTextView : TextView
    {
        public CheckedTextView(Context context) : base(context) { }
    }

    public class SeekBar : View
    {
        public SeekBar(Context context) : base(context) { }
        public int Progress { get; set; }
        public event EventHandler ProgressChanged;
    }
}

namespace Android.Webkit
{
    using Android.Views;

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool DatabaseEnabled { get; set; }
        public string DatabasePath { get; set; }
    }

    public class WebChromeClient : Java.Lang.Object { }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) { return false; }
        public virtual void OnPageFinished(WebView view, string url) { }
    }

    public class WebView : View
    {
        private const string Assets = "file:///android_asset/";
        private readonly List<string> _history = new List<string>();
        private WebViewClient _client = new WebViewClient();
        internal readonly Dictionary<string, Java.Lang.Object> Interfaces = new Dictionary<string, Java.Lang.Object>();

        public WebView(Context context) : base(context) { Settings = new WebSettings(); }

        public WebSettings Settings { get; private set; }

        public void SetWebChromeClient(WebChromeClient client) { }
        public void SetWebViewClient(WebViewClient client) { _client = client; }
        public void AddJavascriptInterface(Java.Lang.Object obj, string interfaceName) { Interfaces[interfaceName] = obj; }
        public bool CanGoBack() { return _history.Count > 1; }

        public void GoBack()
        {
            // With one entry or none this throws, whereas Android's GoBack does nothing.
            _history.RemoveAt(_history.Count - 1);
            Open(_history.Last());
        }

        /// <summary>A "javascript:" url runs its script in the page; any other url is loaded.</summary>
        public void LoadUrl(string url)
        {
            if (url.StartsWith("javascript:"))
            {
                // The script is printed, not run; this WebView has no script engine.
                Device.Show("js: " + url.Substring("javascript:".Length));
                return;
            }
            _history.Add(url);
            Open(url);
        }

        /// <summary>The page navigates: the client may take the url over, else it is loaded.</summary>
        internal void Navigate(string url)
        {
            if (!_client.ShouldOverrideUrlLoading(this, url))
                LoadUrl(url);
        }

        private void Open(string url)
        {
            var missing = url.StartsWith(Assets) &&
                          !File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(Assets.Length)));
            Device.Show((missing ? "missing: " : "load: ") + url);
            // OnPageFinished runs before LoadUrl or GoBack returns; Android calls it later, once
            // loading ends.
            _client.OnPageFinished(this, url);
        }
    }
}
