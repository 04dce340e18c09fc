/*
 * Runs each of the app's jobs end to end through a Session that takes text commands (photo, tap,
 * check, type, answer, wait, location, network) and returns what the host printed. Each test then
 * checks that text, the named elements that s.Find and s.Texts reach, and the pictures that
 * Session.Saved opens. A Session is disposed by its using block. Opening a second one with fresh:
 * false starts the app again and keeps the earlier run's settings and records, which is how the
 * camera setting and the crash test carry state across launches. Tests that need place or weather
 * replies call Session.StartServices first. ServiceReplyTests skip the UI, call the location and
 * weather helpers directly and poll their fields for the reply.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Microsoft.Phone.Controls;
using PhoneStandIn;
using Xunit;

namespace HuaYin.Tests
{
    /// <summary>Each job of the app, run through the phone stand-in host as the start command runs it.</summary>
    public class JobTests
    {
        /// <summary>
        /// Host position for the place tests: with services started, these coordinates come back as
        /// 苏州·吴江, 苏州市 and 吴江县, with weather Clouds/少云 at 282.15 K.
        /// </summary>
        const string Wujiang = "location 31.16,120.645";
        /// <summary>
        /// A landscape picture 800 wide and 600 high. After a turn the preview sees it as 600 wide
        /// and 800 high, and a 440-pixel square is cropped from it.
        /// </summary>
        static readonly string Photo = "photo " + Session.Photo(800, 600);

        [Fact]
        public void Launch_opens_the_camera_or_with_it_off_the_load_page()
        {
            using (var s = new Session())
            {
                Assert.Contains("camera opened", s.Output);
                // Closes the camera, then clears cbRunCamera in the settings, so the next launch
                // must not open the camera.
                s.Run("cancel", "tap 设置", "uncheck cbRunCamera");
            }
            // fresh: false keeps the setting saved above, so this launch lands on the load page
            // with no photo.
            using (var s = new Session(fresh: false))
            {
                Assert.DoesNotContain("camera opened", s.Output);
                var screen = s.Run("screen");
                Assert.Contains("TextBlock txbNoPhotoMessage \"没有载入照片\"", screen);
                Assert.Contains("Button btnLoad \"载入\"", screen);
            }
        }

        [Fact]
        public void Get_a_photo_from_camera_or_chooser_with_the_tip_once()
        {
            using (var s = new Session())
            {
                var first = s.Run(Photo, "screen");
                Assert.Contains("message box: 在图片预览阶段", first);
                Assert.Contains("app bar: 重新选择", first);
                // The first photo's tip is shown only once: the second photo comes through the
                // chooser without it.
                var again = s.Run("tap 重新选择", Photo);
                Assert.Contains("photo chooser opened", again);
                Assert.DoesNotContain("在图片预览阶段", again);
                // Retaking and then cancelling the camera leaves the no-photo message on screen.
                Assert.Contains("没有载入照片", s.Run("tap 重新拍摄", "cancel", "screen"));
            }
        }

        [Fact]
        public void Preview_zooms_and_turns()
        {
            using (var s = new Session())
            {
                s.Run(Photo);
                var box = s.Find<Image>("myImgBox");
                s.Run("doubletap svImgShow");
                // The double tap fits the 600-pixel height to 440, so the width scales to 800 ×
                // 440 / 600 = 586.667.
                Assert.Equal(440, box.Height, 3);
                Assert.Equal(586.667, box.Width, 3);
                // A second double tap undoes the zoom, and the turn swaps the sides: the box is
                // 600 wide over a source 800 pixels high.
                s.Run("doubletap svImgShow", "tap btnZhuan");
                Assert.Equal(600, box.Width);
                Assert.Equal(800, ((BitmapSource)box.Source).PixelHeight);
                // A 400 by 300 picture is too short to zoom, so a toast explains why instead.
                Assert.Contains("toast: 提示: 由于您添加的图片边长不够，所以无法放大", s.Run("tap 重新选择", "photo " + Session.Photo(400, 300)));
            }
        }

        [Fact]
        public void Ok_fixes_the_square_picture_and_shows_the_second_tip_once()
        {
            using (var s = new Session())
            {
                s.Run(Photo, "tap btnOkZhuan");
                // OK crops the preview to a 440-pixel square and shows the mark types and the
                // second tip.
                Assert.Equal(440, ((BitmapSource)s.Find<Image>("imgOk").Source).PixelWidth);
                Assert.Equal(Visibility.Visible, s.Find<ScrollViewer>("svMarkType").Visibility);
                Assert.Equal(Visibility.Visible, s.Find<TextBlock>("txbTech_2").Visibility);
                // Tapping the tip closes it. After a retake and another OK it stays collapsed, so
                // it shows only once.
                s.Run("tap gridImgTech", "tap btnRetake", Photo, "tap btnOkZhuan");
                Assert.Equal(Visibility.Collapsed, s.Find<Grid>("gridImgTech").Visibility);
            }
        }

        [Fact]
        public void Date_and_text_marks_with_the_text_checks()
        {
            using (var s = new Session())
            {
                s.Run(Photo, "tap btnOkZhuan", "tap btnMarkJustDate");
                // Expected date mark: the year, month and day in Chinese form, a space, then the
                // weekday from Helper.
                string date = string.Format("{0:yyyy年MM月dd日} {1}", DateTime.Now, Helper.GetDayOfWeekWithChinese());
                Assert.Contains(s.Texts("gridImg"), t => t.Text == date);
                // The answer command gets a backslash and n, while the accepted mark holds real
                // line breaks with each line ending in one. The first three answers are each
                // refused with the message boxes below, in that order, and the fourth is accepted.
                var shown = s.Run("tap btnMarkYourself", "answer " + new string('字', 41), "answer 一\\n二\\n三\\n四\\n五",
                    "answer 一\\n第二行超过了十个字的限制啊", "answer 到此\\n一游");
                Assert.Contains("message box: 您输入的内容超过了40个字！", shown);
                Assert.Contains("message box: 您输入的换行超过了4个！", shown);
                Assert.Contains("message box: 每一行的内容不应该超过10个字！", shown);
                // The accepted text mark replaces the date mark in gridImg.
                Assert.DoesNotContain(s.Texts("gridImg"), t => t.Text == date);
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "到此\n一游\n");
            }
        }

        [Fact]
        public void Place_and_weather_marks()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                // The waits give the asynchronous place and weather replies time to arrive before
                // the checks.
                s.Run(Wujiang, Photo, "tap btnOkZhuan", "tap btnMarkDate", "wait 5");
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "苏州·吴江");
                s.Run("tap btnMarkWeather", "wait 5");
                // 9 ℃ is the reply's 282.15 K minus 273.15.
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "9 ℃ / 少云");
                s.Run("tap btnMarkHi", "wait 1");
                // The hi mark is Helper's icon text, then ﹡, then the district name without its 县.
                Assert.Contains(s.Texts("gridImg"), t => t.Text == Helper.GetHiIcon(out _) + "﹡吴江");
                // The combined mark keeps both the typed text and the place line.
                s.Run("tap btnYourselfAndLoca", "answer 到此一游", "wait 3");
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "到此一游\n");
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "苏州·吴江");
                s.Run("tap btnMarkWeatherMini", "wait 1", "check rbSecond", "tap btnRadioOk");
                // The second radio choice puts the weather strip's rectangle at a top margin of
                // 405.
                Assert.Contains(s.Find<Grid>("gridImg").Children.OfType<Rectangle>(), r => r.Margin.Top == 405);
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "Clouds");
                s.Run("tap btnMarkWeatherMini", "wait 1", "tap btnRadioCancel");
                Assert.Equal(Visibility.Collapsed, s.Find<StackPanel>("spRadio").Visibility);
                // Cancelling the radio choice hides spRadio and leaves no rectangle in gridImg.
                Assert.Empty(s.Find<Grid>("gridImg").Children.OfType<Rectangle>());
            }
        }

        [Fact]
        public void Place_marks_report_no_network_and_service_failures()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                s.Run(Photo, "tap btnOkZhuan");
                // With the network off, a place mark only reports it. The network is switched on
                // again before the next commands.
                Assert.Contains("message box: 请您开启您的网络！", s.Run("network off", "tap btnMarkDate", "network on"));
                // London gets an empty place reply (see Location_replies_ok_empty_and_error). The
                // box then shows the city failure followed by the exception's text.
                Assert.Contains("message box: 城市信息获取失败：Object reference", s.Run("location 51.5,-0.12", "tap btnMarkWeatherMini", "wait 4"));
                // With location off, the weather mark reports that location could not be had.
                Assert.Contains("message box: 位置信息获取失败：您可能没有启动定位服务", s.Run("location off", "tap btnMarkWeatherMini", "wait 1"));
            }
        }

        [Fact]
        public void Outside_text_opens_the_framed_picture_and_saves_it()
        {
            using (var s = new Session())
            {
                // An empty answer is refused, and the two-line answer becomes the outside text
                // shown on the screen dump.
                var shown = s.Run(Photo, "tap btnOkZhuan", "tap btnMarkOutsideText", "answer", "answer 花印\\n相机", "screen", "tap btnSave");
                Assert.Contains("message box: 您输入的内容不能为空！", shown);
                Assert.Contains("TextBlock txbOutsideText \"花印\\n相机\\n\"", shown);
                Assert.Contains("message box: 保存成功！", shown);
                using (var saved = Session.Saved(shown))
                {
                    // Framed picture: 480 by 580, with a strongly red pixel near the corner.
                    Assert.Equal(480, saved.Width);
                    Assert.Equal(580, saved.Height);
                    Assert.True(saved.GetPixel(5, 5).Red > 240);
                }
            }
        }

        [Fact]
        public void Save_puts_the_marked_square_picture_into_the_library()
        {
            using (var s = new Session())
            {
                var shown = s.Run(Photo, "tap btnOkZhuan", "tap btnMarkJustDate", "tap btnSave");
                Assert.Contains("message box: 保存成功！", shown);
                using (var saved = Session.Saved(shown))
                {
                    // Saved square: 440 by 440. The pixel checks sample fixed points of the marked
                    // picture's colours.
                    Assert.Equal(440, saved.Width);
                    Assert.Equal(440, saved.Height);
                    Assert.True(saved.GetPixel(10, 10).Red > 200 && saved.GetPixel(10, 10).Blue < 100);
                    Assert.True(saved.GetPixel(430, 430).Blue > 150);
                    Assert.True(saved.GetPixel(100, 394).Green > 200);
                }
            }
        }

        [Fact]
        public void Share_shows_the_picture_and_opens_the_share_sheet()
        {
            using (var s = new Session())
            {
                var shown = s.Run(Photo, "tap btnOkZhuan", "tap btnShare", "screen", "tap btnShare");
                Assert.Contains("Image imgShare 440x440", shown);
                // The share sheet line carries the picture's file path after the 13 characters of
                // "share sheet: ".
                var sheet = shown.Split('\n').Single(l => l.StartsWith("share sheet: "));
                Assert.True(File.Exists(sheet.Substring(13)));
            }
        }

        [Fact]
        public void Full_view_opens_with_place_and_weather_or_goes_back_without_them()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                s.Run(Wujiang, Photo);
                // Opens FullView with no query string, which the page rejects before going back.
                PhoneDevice.Post(() => ((PhoneApplicationFrame)Application.Current.RootVisual).Navigate(new Uri("/FullView.xaml", UriKind.Relative)));
                var shown = s.Run("wait 1", "screen");
                Assert.Contains("message box: 错误的访问方式，参数没有被传递！", shown);
                // The last page line shows the app went back to MainPage.
                Assert.Equal("page: MainPage", shown.Split('\n').Last(l => l.StartsWith("page: ")));
                s.Run("tap btnOkFull", "wait 5");
                // btnOkFull passes city, district, Kelvin temperature and weather in the query,
                // escaped text shown unescaped.
                Assert.Contains("page: FullView ?city=苏州市&district=吴江县&kTemp=282.15&weather=Clouds&weatherContent=少云&weatherId=801", s.Output);
            }
        }

        [Fact]
        public void Full_view_stamps_turns_restores_zooms_saves_and_shares()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                // rBottom moves the stamp bar to the bottom, where svMark is 120 high.
                s.Run(Wujiang, Photo, "tap btnOkFull", "wait 5", "tap rBottom");
                Assert.Equal(120, s.Find<ScrollViewer>("svMark").Height);
                var img = s.Find<Image>("imgShow");
                foreach (var stamp in new[] { "spM_loc_1", "spM_hi", "spM_wea_1" })
                {
                    var before = img.Source;
                    s.Run("tap " + stamp);
                    // Each stamp draws onto a new image source instead of changing the old one.
                    Assert.NotSame(before, img.Source);
                }
                // Fills the travel options and confirms, which closes gTravelOptions.
                s.Run("tap spM_Travel", "check rbTravelStateOn", "check rbTravelWayTrain", "type tbDestination 上海", "type tbNumber G7", "tap cvTravelOk");
                Assert.Equal(Visibility.Collapsed, s.Find<Grid>("gTravelOptions").Visibility);
                s.Run("tap spM_zhuan", "doubletap svRoot");
                // After the turn, the double tap shows the picture at natural size: no stretch and
                // 600 wide, the turned 800 by 600 picture.
                Assert.Equal(Stretch.None, img.Stretch);
                Assert.Equal(600, img.Width);
                var saved = s.Run("tap spM_save");
                Assert.Contains("message box: 保存成功！", saved);
                using (var picture = Session.Saved(saved))
                    Assert.Equal(800, picture.Height);
                s.Run("tap spM_reset");
                // Reset goes back to the unturned source, 800 pixels wide.
                Assert.Equal(800, ((BitmapSource)img.Source).PixelWidth);
                Assert.Contains("page: Share", s.Run("tap spM_share"));
            }
        }

        [Fact]
        public void English_weather_mark_setting()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                // The setting is changed on the settings page and read when the weather mark is
                // drawn later in the same session.
                s.Run(Wujiang, "cancel", "tap 设置", "check cbEnglishMark", "back", "tap btnLoad", Photo, "tap btnOkZhuan", "tap btnMarkWeather", "wait 5");
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "Wujiang ,Suzhou");
                // The English mark writes the degree sign as a backquote: 9 `C.
                Assert.Contains(s.Texts("gridImg"), t => t.Text == "9 `C / Clouds");
            }
        }

        [Fact]
        public void About_page()
        {
            using (var s = new Session())
            {
                // hlbEmail opens the mail sheet, the double taps open the two message prompts and
                // holding the logo opens RecordShow.
                var shown = s.Run("cancel", "tap 关于", "screen", "tap hlbEmail", "doubletap imgLogo", "doubletap txbVersion", "hold imgLogo");
                Assert.Contains("花印相机  Version: 0.9.0.0  by: lumodev", shown);
                Assert.Contains("e-mail sheet: to feedback@mail.example, subject 使用花印的反馈", shown);
                Assert.Contains("message prompt: 谢谢你们", shown);
                Assert.Contains("message prompt: 0.9.0.0 更新记录", shown);
                Assert.Contains("page: RecordShow", shown);
            }
        }

        [Fact]
        public void A_crash_stores_the_records_that_the_next_launch_shows()
        {
            Session.StartServices();
            using (var s = new Session())
            {
                // This sequence ends the app with an InvalidOperationException that no handler
                // marks handled, so s.Ended is true.
                s.Run(Wujiang, Photo, "tap btnOkZhuan", "tap btnMarkWeatherMini", "wait 5", "tap btnMarkJustDate", "tap btnRadioOk");
                Assert.True(s.Ended);
                Assert.Contains("crash: System.InvalidOperationException", s.Output);
            }
            // The next launch shows the records stored at the crash: the error text and the place
            // and weather gathered before it.
            using (var s = new Session(fresh: false))
            {
                var records = s.Run("cancel", "tap 关于", "hold imgLogo", "screen");
                Assert.Contains("txbErrorMessage \"获取", records);
                Assert.Contains("吴江县", records);
                Assert.Contains("少云", records);
            }
        }
    }

    public class ServiceReplyTests
    {
        /// <summary>
        /// Polls up to 50 times at 100 ms, about five seconds, and returns whether or not done
        /// became true; the asserts then report a reply that never came.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 50 && !done(); i++) System.Threading.Thread.Sleep(100);
        }

        /// <summary>
        /// Starts a Chinese or English place lookup and waits until it yields a city or a message.
        /// The helper is handed out so its message can be checked.
        /// </summary>
        static LocationInfo Located(double latitude, double longitude, bool english, out LocationHelper helper)
        {
            var li = new LocationInfo { latitude = latitude, longitude = longitude };
            var h = helper = new LocationHelper(li);
            if (english) h.GetCityNameEng(); else h.GetCityName();
            Until(() => li.cityName != null || !string.IsNullOrEmpty(h.message));
            return li;
        }

        [Fact]
        public void Location_replies_ok_empty_and_error()
        {
            Session.StartServices();
            var li = Located(39.92, 116.44, false, out _);
            Assert.Equal("北京市", li.cityName);
            Assert.Equal("朝阳区", li.district);
            Assert.Equal("Chaoyang District", Located(39.92, 116.44, true, out _).district);
            // An empty reply leaves cityName null and sets a message.
            Assert.Null(Located(51.5, -0.12, false, out var empty).cityName);
            Assert.NotEmpty(empty.message);
            Located(double.NaN, double.NaN, false, out var error);
            // NaN coordinates get an error reply whose message starts with "Invalid coordinates".
            Assert.StartsWith("Invalid coordinates", error.message);
        }

        [Fact]
        public void Weather_replies_ok_and_error()
        {
            Session.StartServices();
            var wi = new WeatherInfo();
            var helper = new WeatherHelper(new LocationInfo { latitude = 31.16, longitude = 120.645 }, wi);
            helper.GetWeatherInfo();
            Until(() => wi.weather != null);
            // 282.15 K gives Temp 9, and weather id 801 maps to the overcast icon.
            Assert.Equal(9, wi.Temp);
            Assert.Equal("少云", wi.weatherContent);
            Assert.Equal(801, wi.weatherId);
            Assert.Equal("/Images/weatherOvercast.png", helper.GetWeatherTypeIconUri());

            var failing = new WeatherHelper(new LocationInfo { latitude = double.NaN, longitude = double.NaN }, new WeatherInfo());
            failing.GetWeatherInfo();
            Until(() => failing.message != null);
            // Failing coordinates get a reply whose message contains the 400 status.
            Assert.Contains("400", failing.message);
        }
    }
}
