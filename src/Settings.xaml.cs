/*
 * Ties two check boxes to AppSettings: each box starts from the stored value, and every change is
 * assigned to the matching property at once, with no separate save step.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace HuaYin
{
    public partial class Settings : PhoneApplicationPage
    {
        AppSettings settings = new AppSettings();

        public Settings()
        {
            InitializeComponent();

            // 打开页面时读取设置
            cbRunCamera.IsChecked = settings.RunCameraEverySettings;
            cbEnglishMark.IsChecked = settings.UseEnglishWeatherAndLocationMarkSettings;
        }

        private void cbRunCamera_Changed(object sender, RoutedEventArgs e)
        {
            // IsChecked is bool?, so this cast throws if it is ever null.
            settings.RunCameraEverySettings = (bool)cbRunCamera.IsChecked;
        }

        private void cbEnglishMark_Changed(object sender, RoutedEventArgs e)
        {
            settings.UseEnglishWeatherAndLocationMarkSettings = (bool)cbEnglishMark.IsChecked;
        }
    }
}
