using Android.App;
using Cirrious.MvvmCross.Plugins.File;

namespace SellaRo.Droid
{
    /// <summary>
    /// The file store, with paths under the app's cache folder on the device.
    /// </summary>
    public class MvxFileStoreExtended : MvxFileStore, IMvxFileStoreExtended
    {
        public string CachePath(string path)
        {
            return PathCombine(Application.Context.CacheDir.Path, path);
        }
    }
}
