/*
 * Drives the app through the device program with the App helper. Each test starts its own process,
 * sends actions as input lines, and waits for the lines that the app, the page or the device
 * print. Until consumes every line up to its match, so successive calls check order. After ends an
 * action with a toast marker, so a test can assert that some line never appeared. Tests that reuse
 * a data folder check what a start leaves in files/settings.json.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SellaRo.Tests
{
    /// <summary>Start, the page's calls and the user's actions.</summary>
    public class AppTests
    {
        [Fact]
        public void LaunchLoadsThePageAndSendsItsGlobals()
        {
            using (var app = new App())
            {
                // Waits for the full startup, not just the shorter match that App.Started uses, so
                // that lines holds everything from the first output line on.
                var lines = app.Until("connectionStatusChanged(true);");
                Assert.Equal("insights: started", lines[0]);
                var load = lines.IndexOf("load: file:///android_asset/html5/index.html");
                Assert.True(load > 0);
                // Values after the quotes vary (server URLs, token), so each global is matched by
                // its prefix only.
                var globals = new[] { "window.IS_DEVICE = true;", "window.IS_ONLINE = true;", "window.SERVERS_URL = '", "window.HELP_URL = '",
                    "window.ImageCache = {};", "window.DEVICE_TYPE = \"Android\"", "window.DEVICE_ID = \"0123456789ABCDEF\"", "window.DEVICE_TOKEN = " };
                var resume = lines.IndexOf("js: onAppResume();");
                foreach (var global in globals)
                    Assert.InRange(lines.FindIndex(load, l => l.StartsWith("js: " + global)), load + 1, resume - 1);
            }
        }

        [Fact]
        public void ToastThenCallback()
        {
            using (var app = App.Started())
            {
                app.Send("page toastMessage {\"message\":\"Hello\",\"callback\":\"done\"}");
                // The toast must be the line just before the callback, so the callback runs only
                // after the toast is shown.
                Assert.Equal(new[] { "toast: Hello", "js: done()" }, app.Until("js: done()").TakeLast(2));
            }
        }

        [Fact]
        public void AlertShowsADialogThatOkCloses()
        {
            using (var app = App.Started())
            {
                app.Send("page alert {\"title\":\"Title\",\"message\":\"Text\"}");
                app.Until("dialog: Title: Text [OK]");
                app.Send("press OK");
                // The dialog is gone: Back now closes the app.
                app.Send("back");
                app.Until("finish: MainActivity");
            }
        }

        [Fact]
        public void OpenUrlInBrowserAsksTheBrowser()
        {
            using (var app = App.Started())
            {
                app.Send("page openUrlInBrowser {\"url\":\"http://news.example/a\"}");
                app.Until("browser: http://news.example/a");
            }
        }

        [Fact]
        public void RedirectLoadsAnAssetPageAndBackReturns()
        {
            using (var app = App.Started())
            {
                app.Send("page redirectToUrl {\"url\":\"html5/none.html\"}");
                app.Until("missing: file:///android_asset/html5/none.html");
                app.Send("page redirectToUrl {\"url\":\"html5/index.html\"}");
                app.Until("load: file:///android_asset/html5/index.html");
                app.Send("back");
                // This read starts just after the index page's load line, so the globals sent for
                // that page must appear before Back returns to the missing page.
                Assert.Contains("js: window.IS_DEVICE = true;", app.Until("missing: file:///android_asset/html5/none.html"));
            }
        }

        [Fact]
        public void BackIsIgnoredWhileTheQueueIsBusy()
        {
            using (var app = App.Started())
            {
                app.Send("page setQueueStatus {\"isBusy\":true,\"callback\":\"busy\"}");
                app.Until("js: busy()");
                // After sends Back and then a toast marker. Each input line waits until the device
                // is idle, so anything Back caused is printed before the marker.
                Assert.DoesNotContain("finish: MainActivity", app.After("back"));
                app.Send("page setQueueStatus {\"isBusy\":false,\"callback\":\"idle\"}");
                app.Until("js: idle()");
                app.Send("back");
                app.Until("finish: MainActivity");
            }
        }

        [Fact]
        public void PortraitLockIsAppliedAndStored()
        {
            string data;
            using (var app = App.Started())
            {
                data = app.Data;
                app.Send("page lockScreenToPortraitMode {\"isLocked\":false}");
                app.Until("orientation: FullSensor");
                app.Send("page lockScreenToPortraitMode {\"isLocked\":true}");
                app.Until("orientation: SensorPortrait");
            }
            // Dispose kills the first process, so the lock must already be in settings.json when
            // it was applied. The second start on the same folder must not overwrite it.
            using (App.Started(data))
            {
                var stored = JObject.Parse(File.ReadAllText(Path.Combine(data, "files", "settings.json")));
                // The setting is stored as a JSON string, hence the cast to string and then
                // bool.Parse.
                Assert.True(bool.Parse((string)stored["LockToPortraitMode"]));
            }
        }

        [Fact]
        public void StoredCookiesAreKeptAtStart()
        {
            var data = Directory.CreateTempSubdirectory("sellaro").FullName;
            var settings = Path.Combine(Directory.CreateDirectory(Path.Combine(data, "files")).FullName, "settings.json");
            var cookies = JsonConvert.SerializeObject(new List<Cookie> { new Cookie("session", "abc", "/", "app.example") });
            // settings.json maps names to strings, and AuthCookies holds the cookie list as its
            // own serialized JSON string.
            File.WriteAllText(settings, JsonConvert.SerializeObject(new Dictionary<string, string> { { "AuthCookies", cookies } }));
            using (App.Started(data))
            {
                var stored = JsonConvert.DeserializeObject<List<Cookie>>((string)JObject.Parse(File.ReadAllText(settings))["AuthCookies"]);
                // After startup the file must still hold exactly the one cookie written above,
                // with its name and value unchanged.
                Assert.Equal("session=abc", Assert.Single(stored).ToString());
            }
        }

        [Fact]
        public void MessagesCountRunsItsCallback()
        {
            using (var app = App.Started())
            {
                app.Send("page onGameMessagesCountChanged {\"count\":3,\"callback\":\"counted\"}");
                app.Until("js: counted()");
            }
        }

        [Fact]
        public void BackWhenLoggedInAsksBeforeLoggingOut()
        {
            using (var app = App.Started())
            {
                app.LogIn();
                app.Send("back");
                app.Until("dialog: Do you really want to log out? [Yes] [No]");
                // Pressing No must only close the dialog and stay logged in.
                Assert.DoesNotContain("finish: MainActivity", app.After("press No"));
                app.Send("back");
                // Sent without waiting for the dialog: the device program handles each line only
                // once it is idle, so the dialog is up by then.
                app.Send("press Yes");
                app.Until("finish: MainActivity");
            }
        }

        [Fact]
        public void LoadFinishedSendsTheGlobalsAgain()
        {
            using (var app = App.Started())
            {
                app.Send("page onLoadFinished");
                app.Until("js: window.DEVICE_ID = ");
            }
        }

        [Fact]
        public void UnknownCallDoesNothing()
        {
            // An unknown function name must not reach the callback, checked up to the toast
            // marker.
            using (var app = App.Started())
                Assert.DoesNotContain("js: missing()", app.After("page noSuchFunction {\"callback\":\"missing\"}"));
        }

        [Fact]
        public void LeavingAndComingBackTellThePage()
        {
            using (var app = App.Started())
            {
                app.Send("leave");
                app.Until("js: onAppPause();");
                app.Send("return");
                app.Until("js: onAppResume();");
                // Read after onAppResume, so the connection status must be sent again after the
                // resume.
                app.Until("js: connectionStatusChanged(true);");
            }
        }

        [Fact]
        public void TurningTheDeviceRelaysOutThePage()
        {
            using (var app = App.Started())
            {
                app.Send("turn");
                app.Until("js: layoutChanged();");
                // Follows the layoutChanged line, so the login height is set after the page is
                // told of the turn.
                app.Until("js: $('#login').css('height', 360);");
            }
        }
    }
}
