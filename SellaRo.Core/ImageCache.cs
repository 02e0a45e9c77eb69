/*
 * Downloads images for the page into an "Images" cache folder and tracks each one in
 * Settings.AppState.ImageCache, keyed by URL and stamped with its last use time. GetImage first
 * drops entries unused for more than 30 days. It reuses a fresh entry whose file exists, or
 * otherwise downloads the image again. Results reach the page asynchronously as EvaluateJSMessage
 * scripts that update window.ImageCache and call the page's callback. RecalculatePaths rebuilds
 * file paths from file names and drops entries whose files are gone. GetImage and RecalculatePaths
 * persist their in-place changes with SaveImageCache.
 */
using System;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.DownloadCache;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace SellaRo.Core
{
    public class ImageCache
    {
        /// <summary>
        /// The constructor arguments are days, hours, minutes and seconds, so the lifetime is 30
        /// days.
        /// </summary>
        public static TimeSpan cacheLifeTime = new TimeSpan(30, 0, 0, 0);

        public static string GetImage(string url, string callbackFunction)
        {
            // Expired entries are removed even when the call then returns early.
            ClearOldImages();

            // With no callback, nothing is downloaded and null is returned. An empty URL returns
            // the script cb(false,{},'Url is empty'), where the doubled braces produce literal
            // braces.
            if (string.IsNullOrEmpty(callbackFunction))
                return null;
            else if (string.IsNullOrEmpty(url))
                return string.Format("{0}(false,{{}},'Url is empty')", callbackFunction);

            var messenger = Mvx.Resolve<IMvxMessenger>();
            var fileStore = Mvx.Resolve<IMvxFileStoreExtended>();

            // The name is the URL's hash as eight hex digits plus the last path segment. For
            // example, hash 0x1A2B and ".../photo.jpg" give "00001a2b_photo.jpg".
            var fileName = string.Format("{0:x8}_{1}", url.GetHashCode(), Path.GetFileName(url));

            var cache = Settings.AppState.ImageCache;

            var filePath = fileStore.CachePath(fileStore.PathCombine("Images", fileName));

            fileStore.EnsureFolderExists(fileStore.CachePath("Images"));

            // An entry is reused only if it is recorded, its file still exists, and it was last
            // used within the lifetime.
            if (cache.ContainsKey(url) && fileStore.Exists(cache[url].FilePath) && DateTime.UtcNow - cache[url].LastUseDate <= cacheLifeTime)
            {
                var localImage = cache[url];
                // Refreshing the last use date restarts the entry's 30-day lifetime.
                localImage.LastUseDate = DateTime.UtcNow;
                cache[url] = localImage;
                Settings.AppState.SaveImageCache();

                var serializedLocalImage = JsonConvert.SerializeObject(localImage);
                // JsonConvert.ToString turns the URL into a quoted, escaped JavaScript string to
                // use as the key.
                messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("window.ImageCache[{0}] = {1};", JsonConvert.ToString(url), serializedLocalImage)));
                messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("{0}(true, {1}, '')", callbackFunction, serializedLocalImage)));
                return null;
            }
            else
            {
                // The stale entry and any leftover file at the target path are removed before a
                // fresh download.
                cache.Remove(url);
                if (fileStore.Exists(filePath))
                    fileStore.DeleteFile(filePath);
                
                var imageDownloader = Mvx.Resolve<IMvxHttpFileDownloader>();
                // The download runs asynchronously. A cache entry is created only on success, and
                // the method returns null without waiting.
                imageDownloader.RequestDownload(url, filePath, complete: () =>
                {
                    var localImage = new LocalImage { FileName = fileName, FilePath = filePath, LastUseDate = DateTime.UtcNow };
                    cache[url] = localImage;

                    Settings.AppState.SaveImageCache();

                    var serializedLocalImage = JsonConvert.SerializeObject(localImage);
                    messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("window.ImageCache[{0}] = {1};", JsonConvert.ToString(url), serializedLocalImage)));
                    messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("{0}(true, {1}, '')", callbackFunction, serializedLocalImage)));
                }, error: (error) =>
                {
                    messenger.Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("{0}(false, {{}},'{2}')", callbackFunction, url, Uri.EscapeDataString(error.Message))));
                });
                return null;
            }
        }

        /// <summary>
        /// Keys are reached by position with ElementAt, which walks the key collection on every
        /// call.
        /// </summary>
        public static void RecalculatePaths()
        {
            var fileStore = Mvx.Resolve<IMvxFileStoreExtended>();
            var cache = Settings.AppState.ImageCache;
            for (var i = 0; i < cache.Count; i++)
            {
                var localImage = cache[cache.Keys.ElementAt(i)];
                localImage.FilePath = fileStore.CachePath(fileStore.PathCombine("Images", localImage.FileName));
                cache[cache.Keys.ElementAt(i)] = localImage;
            }

            // The loop runs backwards, because removing the key at position i leaves the positions
            // below i unchanged.
            for (int i = cache.Count - 1; i >= 0; i--)
            {
                if (!fileStore.Exists(cache[cache.Keys.ElementAt(i)].FilePath))
                {
                    cache.Remove(cache.Keys.ElementAt(i));
                }
            }
            Settings.AppState.SaveImageCache();
        }

        private static void ClearOldImages()
        {
            var cache = Settings.AppState.ImageCache;
            // ToList takes a snapshot first, because removing from the dictionary while
            // enumerating it would throw.
            cache
                .Where(pair => DateTime.UtcNow - pair.Value.LastUseDate > cacheLifeTime)
                .ToList()
                .ForEach(pair => cache.Remove(pair.Key));

            var serializedCache = JsonConvert.SerializeObject(Settings.AppState.ImageCache);
            // After expiry, the whole remaining cache is sent to the page.
            Mvx.Resolve<IMvxMessenger>().Publish<EvaluateJSMessage>(new EvaluateJSMessage(new object(), string.Format("window.ImageCache = {0};", serializedCache)));
        }
    }
}
