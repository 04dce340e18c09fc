/*
 * Static wrappers over the application's isolated user store; each call opens the store and
 * disposes it before returning, so no state is kept between calls. Writers delete any existing
 * file and create it afresh, so new content fully replaces old. Readers check existence first and
 * return null or false, or do nothing, when the file is missing. JPEG images are written from a
 * WriteableBitmap and read back as a BitmapImage, and text is written and read whole.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Media.Imaging;

namespace HuaYin
{
    /// <summary>
    /// 当前用到的独立存储操作均用到了using语句，用于自动释放资源
    /// </summary>
	internal class IsolatedHelper
	{
        /// <summary>
        /// 将WriteableBitmap转化为JPEG图片并保存在独立存储区域
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="wb">可写的位图类</param>
        /// <param name="picWidth">保存图片的宽度</param>
        /// <param name="picHeight">保存图片的高度</param>
        /// <param name="quality">图片压缩程度</param>
        /// <returns>操作是否成功</returns>
        public static bool SavePhotoToIsolated(string fileName, WriteableBitmap wb, int picWidth, int picHeight, int quality)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                //如果该文件已存在，则删除
                if (store.FileExists(fileName))
                {
                    store.DeleteFile(fileName);
                }
                // 准备要保存的文件名和位置
                using (var isf = store.CreateFile(fileName))
                {
                    try
                    {
                        // SaveJpeg encodes the bitmap at picWidth by picHeight, with orientation 0
                        // and the given quality. Any exception is rethrown to the caller, so this
                        // method either returns true or throws; it never returns false.
                        wb.SaveJpeg(isf, picWidth, picHeight, 0, quality);
                        return true;
                    }
                    catch
                    {
                        throw;
                    }
                }
            }         
        }

        /// <summary>
        /// 检查独立存储中是否存在该文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>结果</returns>
        public static bool HaveFile(string fileName)
        {
            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (isf.FileExists(fileName))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 读取独立存储该文件包含的字符串
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>文件中的字符串</returns>
        public static string ReadStringFromFile(string fileName)
        {
            // Existence is checked through HaveFile, which opens and disposes its own store handle
            // before this method opens another. A missing file returns null.
            if (IsolatedHelper.HaveFile(fileName))
            {
                using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var isfs = isf.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                    {
                        StreamReader sr = new StreamReader(isfs);
                        // Reads the whole file as one string, so an existing empty file gives an
                        // empty string, not null. This reader and the writer in SaveStringToFile
                        // both use the default UTF-8 encoding, so text round-trips.
                        return sr.ReadToEnd();

                    }
                }                                                
            }
            return null;
        }

        /// <summary>
        /// 将字符串写入独立存储一个文件中
        /// </summary>
        /// <param name="fileName">文件名（可不存在）</param>
        /// <param name="strContent">字符串</param>
        public static void SaveStringToFile(string fileName, string strContent)
        {
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                //如果该文件已存在，则删除
                if (isf.FileExists(fileName))
                {
                    isf.DeleteFile(fileName);
                }
                // 准备要保存的文件名和位置
                using (IsolatedStorageFileStream isfs = isf.CreateFile(fileName))
                {
                    using (var sw = new StreamWriter(isfs))
                    {
                        // Disposing the writer flushes its buffer into the stream before the
                        // stream's own using block closes. A null strContent leaves an empty file.
                        sw.Write(strContent);
                    }
                }
            }
        }

        /// <summary>
        /// 在独立存储区域建立文件（检查该文件是否存在）
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>是否新建了该文件</returns>
        public static bool CreateFileToIsolated(string fileName)
        {
            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {   
                //如果该文件已存在直接返回false
                if (isf.FileExists(fileName))
                {
                    // An existing file is left as it is, contents included.
                    return false;
                }
                using (var isfs = isf.CreateFile(fileName))
                {
                    // The new file is empty and is closed at once; true means this call created
                    // it.
                    return true;
                }
            }
        }

        /// <summary>
        /// 删除独立存储中的一个文件
        /// </summary>
        /// <param name="fileName">文件名（可不存在）</param>
        public static void DeleteFile(string fileName)
        {
            using (var isf = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // A missing file is a no-op, so callers need not check first.
                if (isf.FileExists(fileName))
                {
                    isf.DeleteFile(fileName);
                }
            }   
        }

        /// <summary>
        /// 从独立存储中读取JPEG文件并转换为BitmapImage文件
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>BitmapImage文件</returns>
        public static BitmapImage GetPhotoFromIsolated(string fileName)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(fileName))
                {
                    using (var stream = store.OpenFile(fileName, FileMode.Open, FileAccess.Read))
                    {
                        BitmapImage bmi = new BitmapImage();
                        bmi.SetSource(stream);
                        return bmi;
                    }
                }
                // A missing file returns null, which callers must handle before display.
                return null;
            }
        }
	}
}
