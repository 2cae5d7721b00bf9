// Stand-in for Silverlight's IsolatedStorageFile.GetUserStoreForApplication, as AppStorage calls it:
// a desktop process has no application identity, so the application's own store is the user's store
// for this assembly. Found by AppStorage (Synetors.Models.Data.Serialization) before the BCL type.
namespace Synetors.Models.Data.Serialization
{
    internal static class IsolatedStorageFile
    {
        public static System.IO.IsolatedStorage.IsolatedStorageFile GetUserStoreForApplication()
        {
            return System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForAssembly();
        }
    }
}
