/*
 * Copies an image file from the application's isolated store into the device media library through
 * the XNA MediaLibrary, either into the camera roll or into saved pictures. fileSourceName names
 * the file in the store and fileName is the name given in the library.
 */
using System.IO.IsolatedStorage;
using System.IO;
using Microsoft.Xna.Framework.Media;

namespace HuaYin
{
	internal class LibraryHelper
	{
        public static void SavePhotoToCameraRoll(string fileSourceName, string fileName)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    // A missing source file does nothing and reports nothing. Errors from opening
                    // or saving reach the caller unchanged through the rethrowing catch blocks.
                    if (store.FileExists(fileSourceName))
                    {
                        using (var stream = store.OpenFile(fileSourceName, FileMode.Open, FileAccess.Read))
                        {
                            try
                            {
                                MediaLibrary mediaLibrary = new MediaLibrary();
                                mediaLibrary.SavePictureToCameraRoll(fileName, stream);
                            }
                            catch
                            {
                                throw;
                            }
                        }
                    }
                }
                catch
                {
                    throw;
                }
            }
        }

        public static bool SavePhotoToLibrary(string fileSourceName, string fileName)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(fileSourceName))
                {
                    using (var stream = store.OpenFile(fileSourceName, FileMode.Open, FileAccess.Read))
                    {
                        MediaLibrary mediaLibrary = new MediaLibrary();
                        mediaLibrary.SavePicture(fileName, stream);
                        // Returns true only after SavePicture returns. A missing source returns
                        // false, and exceptions propagate to the caller.
                        return true;
                        
                    }

                }
                return false;
            }
        }

    }
}
