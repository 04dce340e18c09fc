/*
 * Shows the image stored in isolated storage as tmpShareImg and shares it when the button is
 * pressed. The file is first copied into the media library under a time-stamped name, and the
 * share sheet is then opened on that library copy's path. If the isolated file is missing when the
 * button is pressed, the user is told and nothing is saved.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Media.PhoneExtensions;

namespace HuaYin
{
    public partial class Share : PhoneApplicationPage
    {
        const string shareFileName = "tmpShareImg";

        public Share()
        {
            InitializeComponent();

            // MainPage 和 FullView 在跳转前把要分享的图片存为 tmpShareImg
            imgShare.Source = IsolatedHelper.GetPhotoFromIsolated(shareFileName);
        }

        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            string picName = string.Format("huayin_share_{0}{1}{2}{3}{4}_{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Millisecond);

            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.FileExists(shareFileName))
                {
                    MessageBox.Show("临时文件存储失败，无法分享！");
                    return;
                }
                // 分享前先存入相册，分享面板使用相册中的图片
                using (var stream = store.OpenFile(shareFileName, FileMode.Open, FileAccess.Read))
                {
                    // SavePicture reads from the open isolated stream, so the library copy has to
                    // be made inside this using block, before the stream is disposed.
                    Picture picture = new MediaLibrary().SavePicture(picName, stream);
                    ShareMediaTask shareMediaTask = new ShareMediaTask();
                    // GetPath comes from the PhoneExtensions namespace and gives the path of the
                    // library file, which is what ShareMediaTask is pointed at.
                    shareMediaTask.FilePath = picture.GetPath();
                    shareMediaTask.Show();
                }
            }
        }
    }
}
