/*
 * Extends the MvvmCross file store contract with CachePath, which maps a path to a string.
 */
namespace Cirrious.MvvmCross.Plugins.File
{
    public interface IMvxFileStoreExtended : IMvxFileStore
    {
        string CachePath(string path);
    }
}
