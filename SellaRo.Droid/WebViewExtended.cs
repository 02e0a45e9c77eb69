using Android.Content;
using Android.Webkit;
using SellaRo.Core;

namespace SellaRo.Droid
{
    /// <summary>
    /// The app's web view. Under AdjustResize it gets shorter at the same width when the soft
    /// keyboard opens, and taller when it closes; the page is told of both.
    /// </summary>
    public class WebViewExtended : WebView
    {
        public WebViewExtended(Context context)
            : base(context)
        {
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            if (w != oldw || oldh == 0)
                return;
            if (h < oldh)
                AppHelpers.OnKeyboardShown();
            else if (h > oldh)
                AppHelpers.OnKeyboardHidden();
        }
    }
}
