using System;
using System.Threading.Tasks;
using System.Web;
using Android.App;
using Android.OS;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Views;
using Android.Views.InputMethods;
using Android.Webkit;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Gcm.Client;
using Java.Interop;
using SellaRo.Core;
using Newtonsoft.Json;
using Android.Net;
using Android.Runtime;


namespace SellaRo.Droid
{
    /// <summary>
    /// Listing orientation, screen size and keyboard changes keeps the activity alive on rotation,
    /// so OnConfigurationChanged runs instead of a recreation. AdjustResize shrinks the window when
    /// the soft keyboard appears, which the scroll logic in ReceiverHandler waits for.
    /// </summary>
    [Activity(Label = "My Ixlenex",
        Icon = "@drawable/icon",
        Theme = "@android:style/Theme.NoTitleBar",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.ScreenSize | ConfigChanges.KeyboardHidden,
        LaunchMode=LaunchMode.SingleTask,
        WindowSoftInputMode=SoftInput.AdjustResize)]
    public class MainActivity : Activity
    {
        /// <summary>
        /// Static so other code can check visibility without an instance; each new instance starts
        /// false until OnStart.
        /// </summary>
        public static bool Active { get; private set; }
        public MainActivity()
        {
            Active = false;
        }

        //Exception will occur in system after restore application
        //it won't be able to resolve ISettings
        private bool IsSystemAfterRestore()
        {
            var result = false;
            try
            {
                // A lookup that fails and a lookup that throws are both treated as a restore.
                result = !Mvx.CanResolve<Acr.Settings.ISettings>();
            }
            catch (Exception)
            {
                result = true;
            }
            return result;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // On a restore nothing below runs, so there are no subscriptions and _webView stays
            // null; OnResume then sends the user to SplashScreen, and OnPause,
            // OnConfigurationChanged and OnDestroy guard against the missing pieces.
            if (IsSystemAfterRestore())
            {
                return;
            }
            ApplicationHelper.Init(BaseContext);
            // Existing state is reused; Configure only runs when no AppState exists yet.
            if (Settings.AppState == null)
                Settings.Configure();
            Settings.AppState.PushNotificationDeviceType = "Android";
            Settings.AppState.DeviceId = global::Android.OS.Build.Serial;
            //SUBSCRIBE
            _pushNotificationMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<PushNotificationReceivedMessage>(OnPushNotificationReceived);
            // Like the push-notification token above, each token is kept in a field because
            // MvvmCross messenger subscriptions are weak by default and end once their token is
            // collected; handlers are delivered on the main thread.
            _lockToPortraitModeMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<LockToPortraitModeMessage>(OnLockToPortraitMode);
            _pageLoadedMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<PageLoadedMessage>(OnPageLoadedMessage);
            _userLoggedInMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<UserLoggedInMessage>(OnUserLoggedInMessage);
            _evaluateJSMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<EvaluateJSMessage>(OnEvaluateJSMessage);
            _alertMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<AlertMessage>(OnAlertMessage);
            _openUrlInBrowserMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<OpenUrlInBrowserMessage>(OnOpenUrlInBrowserMessage);
            _redirectToUrlMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<RedirectToUrlMessage>(OnRedirectToUrlMessage);
            _toastMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<ToastMessage>(OnToastMessage);
            _registerNotificationMessageToken =
                Mvx.Resolve<IMvxMessenger>().SubscribeOnMainThread<RegisterNotificationMessage>(OnRegisterNotificationMessage);

            // Registration is attempted once here directly; the subscription above lets other code
            // request it again later by publishing the message.
            OnRegisterNotificationMessage(new RegisterNotificationMessage(this));

            SetContentView(Resource.Layout.Main);
            _linearLayout = FindViewById<LinearLayout>(Resource.Id.LinearLayout);
            // The web view is built in code and added to the layout's LinearLayout, filling it in
            // both directions.
            _webView = new WebViewExtended(this);
            _webView.LayoutParameters = new LinearLayout.LayoutParams(
                                                                        LinearLayout.LayoutParams.MatchParent,
                                                                        LinearLayout.LayoutParams.MatchParent);
            _linearLayout.AddView(_webView);

            _webView.SetWebChromeClient(new WebChromeClient());
            _webView.SetWebViewClient(new HybridWebViewClient { Activity = this });
            // The object appears to page script as window.NativeAndroid, and only its exported
            // scrollTo method is callable from script.
            _webView.AddJavascriptInterface(new NativeAndroid(this, _webView, FindViewById<ScrollView>(Resource.Id.ScrollView)), "NativeAndroid");
            //Enable webview local storage
            _webView.Settings.JavaScriptEnabled = true;
            _webView.Settings.DomStorageEnabled = true;
            // Before KitKat the deprecated database path is set for web storage, with the
            // obsolete-member warnings suppressed. From KitKat on, remote debugging of web
            // contents is switched instead.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Kitkat)
            {
                #pragma warning disable 612, 618
                _webView.Settings.DatabasePath = global::Android.App.Application.Context.GetDir("database", FileCreationMode.Private).Path;
                #pragma warning restore 612, 618
            }
            else
            {
                // direct call fail on lollipop
                var webViewClazz = JNIEnv.FindClass(typeof (WebView));
                // The JNI signature "(Z)V" selects the static method that takes one boolean and
                // returns void; debugging is enabled only for builds whose BuildType name starts
                // with "DEV".
                var webViewSetWebContentsDebuggingEnabledMethod = JNIEnv.GetStaticMethodID(webViewClazz, "setWebContentsDebuggingEnabled", "(Z)V");
                JNIEnv.CallStaticVoidMethod(webViewClazz, webViewSetWebContentsDebuggingEnabledMethod, new JValue(Constants.BuildType.ToString().StartsWith("DEV")));
            }
            _webView.Settings.DatabaseEnabled = true;
            _webView.LoadUrl("javascript:window.IS_DEVICE = true;");
            _webView.LoadUrl(string.Format("javascript:window.SERVERS_URL = '{0}';", Constants.ServersUrl));

            // DEV builds load the page from Constants.DevHtmlAddress, while every other build
            // loads the bundled asset.
            if (Constants.BuildType.ToString().StartsWith("DEV"))
            {
                _webView.LoadUrl(Constants.DevHtmlAddress);
            }
            else
            {
                _webView.LoadUrl("file:///android_asset/html5/index.html");
            }
        }

        void ShowOnLogoutDialog()
        {
            // Confirming clears IsLoggedIn and calls the base OnBackPressed directly, bypassing
            // this class's override and its busy-queue and web-history checks.
            new AlertDialog.Builder(this)
                .SetMessage(MESSAGES.AreYouSureToLogoutQuestion)
                .SetPositiveButton(MESSAGES.Yes, (o, e) => 
                {
                    Settings.AppState.IsLoggedIn = false;
                    base.OnBackPressed();
                })
                .SetNegativeButton(MESSAGES.No, (o, e) => {})
                .Show();
        }

        public override void OnBackPressed()
        {
            //During services communication with server app ignore back button
            if (Settings.AppState != null && Settings.AppState.QueueIsBusy)
                return;

            // The checks are ordered: web history is navigated first on JellyBean and later, then
            // a logged-in user is asked to confirm logout, and only otherwise does the default
            // back behaviour run.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean && _webView != null && _webView.CanGoBack())
            {
                _webView.GoBack();
            }
            else if(Settings.AppState!=null && Settings.AppState.IsLoggedIn)
            {
                ShowOnLogoutDialog();
            }
            else
            {
                base.OnBackPressed();
            }
        }
        
       
        #region Helpers

        void OnAlertMessage(AlertMessage message)
        {
            // WindowManagerBadTokenException is what Android throws when a dialog is shown for a
            // window that is no longer valid, for example while the activity is finishing, so such
            // alerts are dropped.
            RunOnUiThread(() =>
            {
                try
                {
                    var dlg = new AlertDialog.Builder(this).Create();
                    dlg.SetTitle(message.Title);
                    dlg.SetMessage(message.Message);
                    dlg.SetButton("OK", (o, e) => { });
                    dlg.Show();
                }
                catch (WindowManagerBadTokenException)
                {
                    //Ignore If  Window Manager Failure
                }
            });
        }

        void OnRegisterNotificationMessage(RegisterNotificationMessage message)
        {
            // Settings.AppState is non-null here because OnCreate configures it before this first
            // call.
            try
            {
                //check device to register gcmClient
                GcmClient.CheckDevice(this);
                GcmClient.CheckManifest(this);
                Settings.AppState.IsGcmCheckFailed = false;
                GcmClient.Register(this, Constants.GcmSenderIds);
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException from the checks or from Register marks GCM as
                // failed, shows an alert with its message and unsets the window.IS_DEVICE flag
                // that OnCreate set; any other exception is rethrown unchanged.
                Settings.AppState.IsGcmCheckFailed = true;
                var messenger = Mvx.Resolve<IMvxMessenger>();
                messenger
                    .Publish(new AlertMessage(this, MESSAGES.GcmError, e.Message));
                messenger
                    .Publish(new EvaluateJSMessage(this,"window.IS_DEVICE = undefined;"));
            }
            catch
            {
                throw;
            }
        }

        void OnToastMessage(ToastMessage message)
        {
            // The application context is used so the toast does not depend on this activity's
            // window.
            Android.Widget.Toast.MakeText(ApplicationContext, message.Message, ToastLength.Long).Show();
        }

        void OnEvaluateJSMessage(EvaluateJSMessage message)
        {
            // The web view is created after the subscriptions in OnCreate, so a message handled
            // before then is ignored.
            if (_webView != null)
                _webView.LoadUrl("javascript:" + message.Javascript);
        }

        #endregion

        #region Messaging
        public void OnPageLoadedMessage(PageLoadedMessage message)
        {
            AppHelpers.OnPageLoaded();
        }

        public void OnUserLoggedInMessage(UserLoggedInMessage message)
        {
            AppHelpers.OnLoggedIn();
        }

        public void OnLockToPortraitMode(LockToPortraitModeMessage message)
        {
            // SensorPortrait still allows both portrait orientations, while FullSensor allows all
            // four.
            Settings.AppState.LockToPortraitMode = message.IsLocked;

            if (Settings.AppState.LockToPortraitMode)
                RequestedOrientation = ScreenOrientation.SensorPortrait;
            else
                RequestedOrientation = ScreenOrientation.FullSensor;
        }

        public void OnPushNotificationReceived(PushNotificationReceivedMessage message)
        {
            AppHelpers.OpenPushGameMessage(message.Json, message.IsRedirectToGameMessages);
        }

        #endregion

        void OnOpenUrlInBrowserMessage(OpenUrlInBrowserMessage message)
        {
            // Opens the URL outside the app with an ACTION_VIEW intent, normally in the browser.
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(message.Url));
            this.StartActivity(intent);
        }

        void OnRedirectToUrlMessage(RedirectToUrlMessage message)
        {
            // The URL is relative to the asset folder, so "html5/index.html" resolves to the same
            // page the release build starts on.
            if (_webView != null)
                _webView.LoadUrl("file:///android_asset/" + message.Url);
        }

        protected override void OnResume()
        {
            base.OnResume();
            //If app reborn and settings not set
            if (IsSystemAfterRestore() && Settings.AppState == null)
            {
                // Returns before any Settings.AppState access, because AppState is null on this
                // path.
                var intent = new Intent(this, typeof(SplashScreen));
                this.StartActivity(intent);
                return;
            }
            // The static notification flag is copied and then cleared, so a later resume that was
            // not caused by a notification click reads false.
            Settings.AppState.IsAppOpenedByNotificationClick = Settings.IsAppOpenedByNotificationClick;
            Settings.IsAppOpenedByNotificationClick = false;
            Settings.AppState.NotificationOnStart = Settings.NotificationOnStart;
            AppHelpers.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            //A restored MainActivity pauses before SplashScreen has set the app up
            if (Settings.AppState != null)
                AppHelpers.OnPause();
        }

        protected override void OnStart()
        {
            base.OnStart();
            // Active reports true only while the activity is started, and OnStop resets it.
            Active = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            Active = false;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            //A restored MainActivity has no web view until SplashScreen has set the app up
            if (_webView == null)
                return;
            AppHelpers.OnLayoutChanged();
            // Rotation does not recreate the activity, so the login element is resized here to the
            // new screen height in density-independent pixels.
            _webView.LoadUrl(string.Format("javascript:$('#login').css('height', {0});", newConfig.ScreenHeightDp));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Null tokens are skipped, because a restored instance returned from OnCreate before
            // subscribing.
            foreach (var token in new[] { _pushNotificationMessageToken, _lockToPortraitModeMessageToken, _pageLoadedMessageToken, _userLoggedInMessageToken,
                _evaluateJSMessageToken, _alertMessageToken, _openUrlInBrowserMessageToken, _redirectToUrlMessageToken, _toastMessageToken, _registerNotificationMessageToken })
                if (token != null)
                    token.Dispose();
        }

        #region Fields
        private WebView _webView;
        private LinearLayout _linearLayout;
        private MvxSubscriptionToken _pushNotificationMessageToken;
        private MvxSubscriptionToken _lockToPortraitModeMessageToken;
        private MvxSubscriptionToken _pageLoadedMessageToken;
        private MvxSubscriptionToken _userLoggedInMessageToken;
        private MvxSubscriptionToken _evaluateJSMessageToken;
        private MvxSubscriptionToken _alertMessageToken;
        private MvxSubscriptionToken _openUrlInBrowserMessageToken;
        private MvxSubscriptionToken _redirectToUrlMessageToken;
        private MvxSubscriptionToken _toastMessageToken;
        private MvxSubscriptionToken _registerNotificationMessageToken;
        #endregion

        #region Hybrid WebView
        /// <summary>
        /// Bridge object exposed to page script; it holds the activity, web view and the layout's
        /// ScrollView passed in by OnCreate.
        /// </summary>
        private class NativeAndroid : Java.Lang.Object
        {
            private Activity _activity;
        
            private WebView _webView;
            
            private ScrollView _scrollView;

            public NativeAndroid(Activity activity, WebView webView, ScrollView scrollView)
            {
                _activity = activity;
                _webView = webView;
                _scrollView = scrollView;
            }

            /// <summary>
            /// Constructor used when Java creates the managed wrapper; the fields stay null in that
            /// case.
            /// </summary>
            public NativeAndroid(IntPtr handle, JniHandleOwnership transfer)
                : base(handle, transfer)
            {
            }

            [Export("scrollTo")]
            public void ScrollTo(int scrollY)
            {
                var inputMethodManager = (InputMethodManager)_activity.GetSystemService(Context.InputMethodService);
                // Asks the input method to show the keyboard for the web view. The ReceiverHandler
                // gets the outcome and scrolls the ScrollView so that page offset scrollY becomes
                // visible.
                inputMethodManager.ShowSoftInput(_webView, ShowFlags.Implicit, new ReceiverHandler(_activity, _scrollView, new Handler())
                {
                    ScrollY = scrollY
                });
            }

            private class ReceiverHandler : ResultReceiver
            {
                /// <summary>
                /// Matches InputMethodManager.RESULT_SHOWN, which reports that the keyboard was
                /// hidden and has now been shown.
                /// </summary>
                private const int ResultShown = 2;

                private Activity _activity;
        
                private ScrollView _scrollView;

                public Handler Handler { get; set; }

                public int ScrollY { get; set; }

                public ReceiverHandler(Activity activity, ScrollView scrollView, Handler handler)
                    : base(handler)
                {
                    _activity = activity;
                    _scrollView = scrollView;
                    Handler = handler;
                }

                private void LayoutChangeHandler(object sender, View.LayoutChangeEventArgs e)
                {
                    // Unsubscribes itself so it reacts to only the first layout change, the resize
                    // after the keyboard appears.
                    _scrollView.LayoutChange -= LayoutChangeHandler;
                    OnScrollViewTo(ScrollY);
                }
        
                protected override void OnReceiveResult(int resultCode, Bundle resultData)
                {
                    base.OnReceiveResult(resultCode, resultData);
                    // A newly shown keyboard has not resized the layout yet, so scrolling waits
                    // for the next layout change; any other result scrolls at once using the
                    // current height.
                    if (resultCode == ResultShown)
                    {
                        _scrollView.LayoutChange += LayoutChangeHandler;
                    }
                    else
                    {
                        OnScrollViewTo(ScrollY);
                    }
                }

                public void OnScrollViewTo(int scrollY)
                {
                    // Example: scrollY 900, current scroll 100 and height 600 give yInView 870, so
                    // the view scrolls to 870 - 600 + 100 + 70 = 440, leaving the target at 460 +
                    // 70 = 530, inside the view. With yInView 0 or less it only halves the current
                    // scroll, and otherwise it does not scroll.
                    var yInView = scrollY - _scrollView.ScrollY + 70/*header and footer offset*/;
                    if (yInView >= _scrollView.Height)
                    {
                        ScrollViewTo(yInView - _scrollView.Height + _scrollView.ScrollY + 70);
                    }
                    else if (yInView <= 0)
                        ScrollViewTo(_scrollView.ScrollY/2);
                }

                private void ScrollViewTo(int posY)
                {
                    // The receiver's callbacks arrive on the thread of the Handler given to it,
                    // which need not be the UI thread, so the scroll is posted there.
                    _activity.RunOnUiThread(()=> _scrollView.ScrollTo(0, posY));
                }
            }
        }

        private class HybridWebViewClient : WebViewClient
        {
            public Activity Activity { get; set; }


            public override bool ShouldOverrideUrlLoading(WebView webView, string url)
            {
                const string prefix = "app://App/fireEvent?";
                if (!url.StartsWith(prefix))
                {
                    return false;
                }

                var split = url.Substring(prefix.Length).Split(new[] { '?' });

                var queryString = HttpUtility.ParseQueryString(split[1]);

                var jsEvent = JsonConvert
                    .DeserializeObject<JavascriptEvent>(queryString["data"]);

                // The native call runs on a separate task that is not awaited, so the method
                // returns at once. A non-null callback is evaluated back in the page on the UI
                // thread.
                Task.Factory.StartNew(async () =>
                {
                    var jsCallback = await GetJsCallback(jsEvent);
                    if (jsCallback != null)
                    {
                        Activity.RunOnUiThread(() =>
                            webView.LoadUrl("javascript:" + jsCallback));
                    }
                });

                // Returning true tells the web view the navigation was handled, so it is not
                // loaded; false above lets other URLs load normally.
                return true;
            }

            public override void OnPageFinished(WebView view, string url)
            {
                base.OnPageFinished(view, url);
                // Runs after each page load finishes, not only the first.
                AppHelpers.OnWebViewLoaded();
            }

            private async Task<string> GetJsCallback(JavascriptEvent jsEvent)
            {
                return await JsHelpers.NativeCall(jsEvent);
            }
        }
        #endregion
    }
}
