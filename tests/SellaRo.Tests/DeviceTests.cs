/*
 * Drives the app through App by sending text commands and reading the lines it prints with Until,
 * to check push token registration, push messages while in front and behind, network and keyboard
 * events, page-requested scrolling and the restore launch path. Each test owns one App inside a
 * using block. Its Send and Until calls follow the order in which the app is expected to print
 * lines, so reordering steps changes what a test checks.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace SellaRo.Tests
{
    /// <summary>Push notifications and what the device does: network, keyboard, scrolling, restore.</summary>
    public class DeviceTests
    {
        [Fact]
        public void RegistrationTokenReachesThePage()
        {
            using (var app = new App())
            {
                // The last line read up to the first one with a \"; ending is the startup token
                // assignment, which the regex requires to hold a single quoted word.
                var first = app.Until("\";").Last();
                Assert.Matches("^js: window.DEVICE_TOKEN = \"\\w+\";$", first);
                app.LogIn();
                app.Send("page registerNotificationToken");
                var second = app.Until("registerDevice();").Last();
                // Stripping each line's ending leaves the text before it, so this fails only if
                // registration after login handed the page the same token as startup.
                Assert.NotEqual(first.Replace("\";", ""), second.Replace("\";registerDevice();", ""));
            }
        }

        [Fact]
        public void DeviceWithoutPushServiceShowsGcmError()
        {
            // The --no-push option starts a device without a push service, and the test expects a
            // Gcm Error dialog, then IS_DEVICE left undefined for the page.
            using (var app = new App(options: "--no-push"))
            {
                app.Until("dialog: Gcm Error: ");
                app.Until("js: window.IS_DEVICE = undefined;");
            }
        }

        [Fact]
        public void MessageInFrontOpensOnlyWhenLoggedIn()
        {
            using (var app = App.Started())
            {
                app.Send("push {\"game\": 1}");
                // Logged out, it is only kept as the notification on start.
                var settings = Path.Combine(app.Data, "files", "settings.json");
                // Polls the settings file for up to 10000 ms until the key appears; SpinUntil
                // returns false on timeout, which fails the assert.
                Assert.True(SpinWait.SpinUntil(() => File.ReadAllText(settings).Contains("NotificationOnStart"), 10000));
                app.LogIn();
                // A payload that is not JSON must open nothing: the filter below expects exactly
                // one open call, for game 2, re-serialized compactly with false, so neither this
                // line nor the logged-out game 1 may reach the page.
                app.Send("push not json");
                app.Send("push {\"game\": 2}");
                var opened = app.Until("js: openPushGameMessage(").Where(l => l.Contains("openPushGameMessage"));
                Assert.Equal(new[] { "js: openPushGameMessage({\"game\":2}, false)" }, opened);
            }
        }

        [Fact]
        public void NotificationTapOpensTheMessage()
        {
            using (var app = App.Started())
            {
                // After leave the app is behind, so the push is expected to become a system
                // notification instead of an open call.
                app.Send("leave");
                app.Send("push {\"game\": 3}");
                app.Until("notification: My Ixlenex: {\"game\": 3}");
                app.Send("tap");
                app.Until("js: onAppResume();");
                // The first tap only resumes the page; the message opens once the page reports
                // login, with true marking a tapped notification.
                app.Send("page onUserLoggedIn");
                app.Until("js: openPushGameMessage({\"game\":3}, true)");
                // On this second round the page is already logged in, so the tap opens game 4
                // directly without another onUserLoggedIn.
                app.Send("leave");
                app.Send("push {\"game\": 4}");
                app.Until("notification: ");
                app.Send("tap");
                app.Until("js: openPushGameMessage({\"game\":4}, true)");
            }
        }

        [Fact]
        public void NetworkChangesReachThePage()
        {
            using (var app = App.Started())
            {
                app.Send("network none");
                app.Until("js: connectionStatusChanged(false);");
                // A fresh page load must get the last known state as IS_ONLINE, here false from
                // the none network set above.
                app.Send("page onLoadFinished");
                app.Until("js: window.IS_ONLINE = false;");
                app.Send("network mobile");
                app.Until("js: connectionStatusChanged(true);");
            }
        }

        [Fact]
        public void SoftKeyboardIsReported()
        {
            using (var app = App.Started())
            {
                app.Send("keyboard show");
                app.Until("js: keyboardShown();");
                app.Send("keyboard hide");
                app.Until("js: keyboardHidden();");
            }
        }

        [Fact]
        public void PageScrollToOpensTheKeyboardAndScrolls()
        {
            using (var app = App.Started())
            {
                app.Send("bridge NativeAndroid scrollTo 500");
                // 640 high less the keyboard's 300: 500 + 70 - 340 + 70.
                app.Until("scroll: 300");
            }
        }

        [Fact]
        public void RestoredMainActivityGoesThroughTheLauncher()
        {
            using (var app = new App(options: "--restore"))
            {
                // Collects every line up to the online notice, then keeps only finish and load
                // lines to fix their order: the restored MainActivity finishes, then SplashScreen,
                // before index.html loads.
                var lines = app.Until("connectionStatusChanged(true);");
                Assert.Equal(new[] { "finish: MainActivity", "finish: SplashScreen", "load: file:///android_asset/html5/index.html" },
                             lines.Where(l => l.StartsWith("finish") || l.StartsWith("load")));
                Assert.Contains("js: window.DEVICE_TYPE = \"Android\"", lines);
            }
        }
    }
}
