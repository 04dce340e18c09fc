/*
 * About page for the app: the constructor writes the executing assembly's version into txbVersion
 * and creates one email compose task, which the email link reuses on each click. The other
 * handlers react to touch gestures. Double-tapping the image shows a thank-you MessagePrompt, and
 * holding it navigates to the RecordShow page. Double-tapping the version text shows a change log
 * built in a StringBuilder.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Windows.Controls.Primitives;
using System.Device.Location;
using System.Reflection;
using Microsoft.Phone.Tasks;
using Coding4Fun.Toolkit.Controls;
using System.Text;

namespace HuaYin
{
    public partial class About_Talk : PhoneApplicationPage
    {
        /// <summary>
        /// Created once in the constructor and reused by every hlbEmail_Click, which sets its
        /// fields again before each Show.
        /// </summary>
        EmailComposeTask emailComposeTask = null;
        public About_Talk()
        {
            InitializeComponent();
            // The version comes from the running assembly's full name, so the text follows the
            // assembly version without any edit here.
            System.Version version = new AssemblyName(Assembly.GetExecutingAssembly().FullName).Version;
            txbVersion.Text = string.Format("花印相机  Version: {0}  by: lumodev", version);

            emailComposeTask = new EmailComposeTask();
        }

        private void hlbEmail_Click(object sender, RoutedEventArgs e)
        {
            emailComposeTask.Subject = "使用花印的反馈";
            emailComposeTask.To = "feedback@mail.example";
            emailComposeTask.Show();
        }

        private void Image_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            MessagePrompt mgp = new MessagePrompt
            {
                Title = "谢谢你们",
                Message = "非常感谢正在使用花印相机的朋友们，以及每一位支持我的人！此外特别感谢一位在美国念书的好朋友。是你们的支持让花印相机有了今天的模样。谢谢！",
            };
            mgp.Show();
        }

        private void Image_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // A relative component URI inside the HuaYin assembly, resolved through this page's
            // NavigationService.
            NavigationService.Navigate(new Uri("/HuaYin;component/RecordShow.xaml", UriKind.Relative));
        }

        private void txbVersion_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // 500 is only the starting capacity; the builder grows if the appended lines are
            // longer. The prompt title below is a fixed string and does not follow the assembly
            // version shown in txbVersion.
            StringBuilder sb = new StringBuilder(500);
            sb.Append("1.进一步优化了异常处理逻辑，非常希望您在无法正常使用时联系我，谢谢；\n");
            sb.Append("2.全图模式，现在您可以对整张图片进行水印添加了（但必须获取位置和天气信息），现在全图模式共有4种水印：位置水印、【安】水印、远行水印以及天气水印；\n");
            sb.Append("3.为方图模式新增了一个卡片文字水印，位于水印列表最后，您可以自己体验；\n");
            sb.Append("4.方图模式，现在当您开始获取信息后，水印按钮将会被锁定，防止您多次触碰导致水印重叠；\n");
            sb.Append("5.修正了方图模式下，【安】水印枝条覆盖文字的问题，同时更改了枝条的颜色；\n");
            sb.Append("6.微调了方图模式的位置+天气水印：地名放在第一行突出显示，温度与天气放在一行，变成了两行，；\n");
            sb.Append("7.移除了新手教程页，版本更新记录被移动到您现在看到的位置 ^^");
            MessagePrompt mgp = new MessagePrompt
            {
                Title = "0.9.0.0 更新记录",
                Message = sb.ToString()
            };
            mgp.Show();
        }
    }
}
