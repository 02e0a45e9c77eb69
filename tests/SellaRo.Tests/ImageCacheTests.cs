/*
 * Runs a local HttpListener that serves three bytes at /a.png and counts every request, then
 * drives getGameImageLocalUrl through App to check downloading, caching, failure callbacks and
 * cache survival across restarts. The request counter is what proves a cache hit, so each test
 * asserts the count after its calls. xUnit builds a new instance per test, giving each test its
 * own server and counter. Restart tests reuse one data directory and read or edit
 * files/settings.json, where ImageCache is a JSON string nested inside the settings object.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace SellaRo.Tests
{
    /// <summary>getGameImageLocalUrl and the image cache kept in the settings store.</summary>
    public class ImageCacheTests : IDisposable
    {
        private readonly HttpListener _server = new HttpListener();
        private readonly string _image;
        /// <summary>
        /// Incremented with Interlocked on the listener's background task and read by the test
        /// thread; 404 replies are counted too.
        /// </summary>
        private int _requests;

        /// <summary>Serves /a.png on 127.0.0.1 and counts the requests.</summary>
        public ImageCacheTests()
        {
            // Binding to port 0 lets the OS pick a free loopback port; the probe is stopped so
            // HttpListener can take that port through its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var root = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _image = root + "a.png";
            _server.Prefixes.Add(root);
            _server.Start();
            // Background loop answering one request at a time: /a.png gets bytes 1, 2, 3, any
            // other path a 404, and Close sends the response.
            Task.Run(async () =>
            {
                while (true)
                {
                    var context = await _server.GetContextAsync();
                    Interlocked.Increment(ref _requests);
                    if (context.Request.Url.AbsolutePath == "/a.png")
                        context.Response.OutputStream.Write(new byte[] { 1, 2, 3 });
                    else
                        context.Response.StatusCode = 404;
                    context.Response.Close();
                }
            });
        }

        /// <summary>
        /// Closing the listener stops serving; the pending GetContextAsync then fails, which ends
        /// the background loop.
        /// </summary>
        public void Dispose() { _server.Close(); }

        /// <summary>
        /// Asks the page bridge for a local copy with callback cb and parses the JSON object from
        /// the last cb line.
        /// </summary>
        private JObject Get(App app, string url)
        {
            app.Send("page getGameImageLocalUrl {\"url\":\"" + url + "\",\"callback\":\"cb\"}");
            var answer = app.Until("js: cb(").Last();
            // Removes the 13-character prefix "js: cb(true, " and the 5-character suffix ", '')";
            // for js: cb(true, {"a":1}, '') this leaves {"a":1}.
            return JObject.Parse(answer.Substring("js: cb(true, ".Length, answer.Length - "js: cb(true, ".Length - ", '')".Length));
        }

        [Fact]
        public void DownloadsOnceThenServesFromTheCache()
        {
            using (var app = App.Started())
            {
                var first = Get(app, _image);
                // The file lands under the data directory's cache/Images folder, named as reported
                // in fileName.
                Assert.Equal(Path.Combine(app.Data, "cache", "Images", (string)first["fileName"]), (string)first["filePath"]);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes((string)first["filePath"]));
                var second = Get(app, _image);
                // The second call was served from the cache: the listener saw only the first
                // download, yet lastUseDate moved forward.
                Assert.Equal(1, _requests);
                Assert.True((DateTime)second["lastUseDate"] > (DateTime)first["lastUseDate"]);
            }
        }

        [Fact]
        public void FailuresAnswerTheCallbackWithTheirMessage()
        {
            using (var app = App.Started())
            {
                app.Send("page getGameImageLocalUrl {\"url\":\"\",\"callback\":\"cb\"}");
                // An empty url is rejected with its message, in a callback form without a space
                // before {}.
                app.Until("js: cb(false,{},'Url is empty')");
                app.Send("page getGameImageLocalUrl {\"url\":\"" + _image.Replace("a.png", "b.png") + "\",\"callback\":\"cb\"}");
                // The 404 failure message arrives URL-encoded, with spaces as %20, and this
                // failure form puts a space before {}.
                Assert.Contains("%20404%20", app.Until("js: cb(false, {},'").Last());
                app.Send("page getGameImageLocalUrl {\"url\":\"http://127.0.0.1:1/a.png\",\"callback\":\"cb\"}");
                // Port 1 is expected to refuse connections; the encoded host and port, with : as
                // %3A, must appear in the error.
                Assert.Contains("127.0.0.1%3A1", app.Until("js: cb(false, {},'").Last());
                // Without a callback field no cb( line may follow; the count of 1 is only the
                // b.png 404, since the empty url and port 1 never reach this server.
                Assert.DoesNotContain(app.After("page getGameImageLocalUrl {\"url\":\"" + _image + "\"}"), l => l.Contains("cb("));
                Assert.Equal(1, _requests);
            }
        }

        [Fact]
        public void KeptAcrossRestartsWhileTheFileIsThere()
        {
            string data, path;
            using (var app = App.Started())
            {
                data = app.Data;
                path = (string)Get(app, _image)["filePath"];
            }
            using (var app = new App(data))
                Assert.Contains(JToken.FromObject(path).ToString(Newtonsoft.Json.Formatting.None), app.Until("js: window.ImageCache = ").Last());
            // With the file gone, the next start must drop the entry and print an empty
            // ImageCache.
            File.Delete(path);
            using (var app = new App(data))
                Assert.Equal("js: window.ImageCache = {};", app.Until("js: window.ImageCache = ").Last());
        }

        [Fact]
        public void MissingOrExpiredFilesAreDownloadedAgain()
        {
            string data;
            using (var app = App.Started())
            {
                data = app.Data;
                // Deleting the cached file makes the next call download again, which raises the
                // count to 2.
                File.Delete((string)Get(app, _image)["filePath"]);
                Get(app, _image);
                Assert.Equal(2, _requests);
            }
            var settingsFile = Path.Combine(data, "files", "settings.json");
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            // ImageCache is kept as a JSON string inside settings.json, so it is parsed, edited
            // and written back as a string.
            var cache = JObject.Parse((string)settings["ImageCache"]);
            // Backdating lastUseDate by 31 days must make the next start drop the entry, print an
            // empty ImageCache and download a third time.
            cache[_image]["lastUseDate"] = DateTime.UtcNow.AddDays(-31);
            settings["ImageCache"] = cache.ToString();
            File.WriteAllText(settingsFile, settings.ToString());
            using (var app = App.Started(data))
            {
                app.Send("page getGameImageLocalUrl {\"url\":\"" + _image + "\",\"callback\":\"cb\"}");
                Assert.Equal("js: window.ImageCache = {};", app.Until("js: window.ImageCache = ").Last());
                app.Until("js: cb(true");
                Assert.Equal(3, _requests);
            }
        }
    }
}
