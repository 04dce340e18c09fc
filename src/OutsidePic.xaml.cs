/*
 * Shows the picture held in App.wb with the query-string text in a box below it, and saves the
 * grid holding both to the picture library. Saving renders the grid to a bitmap and writes it to
 * the isolated file huayin_tmp, then copies that file into the library. Both steps must succeed
 * for the success message.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace HuaYin
{
    public partial class OutsidePic : PhoneApplicationPage
    {
        const string tempFileName = "huayin_tmp";

        public OutsidePic()
        {
            InitializeComponent();

            // App.wb 是 MainPage 中没有水印的方图
            imgPic.Source = App.wb;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // 文字写在图片下方的白框里，每行 40 像素
            int lineCount;
            txbOutsideText.Text = Helper.ConvertString(NavigationContext.QueryString["text"], out lineCount);
            // The grid holds 480 pixels ahead of the text, 40 per line that ConvertString reports,
            // and 20 spare: three lines give 480 + 120 + 20 = 620.
            gridOutside.Height = 480 + lineCount * 40 + 20;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            DateTime now = DateTime.Now;
            string picName = string.Format("huayin_img_o_{0}{1}{2}{3}{4}_{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Millisecond);

            // Renders gridOutside at its current layout, so the height set in OnNavigatedTo
            // decides the saved image's height.
            WriteableBitmap wb = new WriteableBitmap(gridOutside, null);
            if (IsolatedHelper.SavePhotoToIsolated(tempFileName, wb, wb.PixelWidth, wb.PixelHeight, 100))
            {
                if (LibraryHelper.SavePhotoToLibrary(tempFileName, picName))
                {
                    MessageBox.Show("保存成功！");
                }
                else
                {
                    MessageBox.Show("保存失败！");
                }
            }
            else
            {
                MessageBox.Show("保存失败！");
            }
        }
    }
}
