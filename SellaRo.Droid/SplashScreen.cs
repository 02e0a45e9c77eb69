using Acr.Settings;
using Android.App;
using Android.Content;
using Android.OS;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.DownloadCache;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using SellaRo.Core;

namespace SellaRo.Droid
{
    /// <summary>
    /// The launcher: sets the app up once per process, passes on the notification that opened it,
    /// and opens MainActivity.
    /// </summary>
    [Activity(Label = "My Ixlenex", Icon = "@drawable/icon", MainLauncher = true)]
    public class SplashScreen : Activity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var intent = new Intent(this, typeof(MainActivity));
            if (!Mvx.CanResolve<ISettings>())
            {
                Mvx.RegisterSingleton<ISettings>(new SettingsImpl());
                Mvx.RegisterSingleton<IMvxMessenger>(new MvxMessengerHub());
                Mvx.RegisterSingleton<IMvxFileStoreExtended>(new MvxFileStoreExtended());
                Mvx.RegisterSingleton<IMvxHttpFileDownloader>(new MvxHttpFileDownloader());
                new MvxApp().Initialize();
                // A MainActivity that the system restored without this setup is replaced.
                intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTask);
            }
            var notification = Intent.GetStringExtra(PARAMS.NotificationContent);
            if (notification != null)
            {
                Settings.IsAppOpenedByNotificationClick = true;
                Settings.NotificationOnStart = notification;
            }
            StartActivity(intent);
            Finish();
        }
    }
}
