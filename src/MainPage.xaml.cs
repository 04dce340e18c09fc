/*
 * Runs a phone photo-watermarking page in three stages: a photo comes from the camera or the
 * picture chooser, the user previews and rotates it, and then overlays such as date, location,
 * weather or their own text are drawn over it and the result is saved or shared. The camera and
 * chooser tasks both report to one completion handler, which loads the image and switches the
 * layout to the preview stage. Location and weather overlays share the locationInfo and
 * weatherInfo objects with the two helpers. Worker threads poll those shared objects every 500 ms
 * until the needed fields are filled, an error message appears, or a time limit is hit. Every
 * change to UI elements from a worker thread is queued through Dispatcher.BeginInvoke. Each
 * watermark element is kept in a page field, so ClearGrid can remove the previous overlay before a
 * new one is drawn.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows.Media.Imaging;
using System.Threading;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using Newtonsoft.Json.Linq;
using System.Device.Location;
using Newtonsoft.Json;

using System.Windows.Threading;

using Microsoft.Xna.Framework.Media;

using Coding4Fun.Toolkit.Controls;




using System.Globalization;

using Microsoft.Phone.Net.NetworkInformation;


namespace HuaYin
{
    public partial class MainPage : PhoneApplicationPage
    {

        /// <summary>
        /// Settings read by this page: whether the camera opens on launch, and whether the large
        /// weather mark uses English text and fonts.
        /// </summary>
        AppSettings settings = new AppSettings();




        /// <summary>
        /// Isolated-storage name for the image that btnSave_Click writes before copying it into the
        /// picture library.
        /// </summary>
        const string tempFileName = "huayin_tmp";
        /// <summary>
        /// The camera task and the chooser task share one Completed handler, which tells them apart
        /// by the sender.
        /// </summary>
        CameraCaptureTask cameraCaptureTask;
        PhotoChooserTask photoChooserTask;

        /// <summary>
        /// Major OS version; the camera-roll copy in the completion handler runs only when this is
        /// 7.
        /// </summary>
        int systemVersion;
        /// <summary>
        /// Pixel size of the loaded image, swapped on each rotation. changeImgBoxSize compares the
        /// box height with imgHeight to decide which way to toggle.
        /// </summary>
        int imgWidth;
        int imgHeight;
        /// <summary>
        /// Zoomed-out display size computed by getMinShowSize, with the shorter side scaled to 440.
        /// </summary>
        double imgMinWidth;
        double imgMinHeight;


        /// <summary>
        /// One shared instance of each, passed to both helpers in the constructor, so values the
        /// helpers write are seen here and by the polling threads.
        /// </summary>
        LocationInfo locationInfo = new LocationInfo();
        WeatherInfo weatherInfo = new WeatherInfo();

        LocationHelper locationHelper;
        WeatherHelper weatherHelper;
         






        /// <summary>
        /// Preview bitmap. It is rotated in place by btnZhuan_Click, and later replaced by a
        /// snapshot of the preview area when the user confirms.
        /// </summary>
        WriteableBitmap wbShow;
        /// <summary>
        /// Button that started a combined text-and-location mark. It is stored so DoLocationMark
        /// can pass it on after the location lookup ends on another thread.
        /// </summary>
        Object whoSender;

        /// <summary>
        /// Watermark elements kept as fields so ClearGrid can remove them and btnRadioOk_Click can
        /// place the mini-bar parts. The names ending in 2 are the gray or black copies drawn one
        /// pixel offset as a shadow.
        /// </summary>
        Line line, line2;

        TextBlock txbLocation;
        TextBlock txbTime;
        TextBlock txbWeather;
        TextBlock txbWeatherNow;


        TextBlock txbNote;



        TextBlock txbLocation2;
        TextBlock txbTime2;
        TextBlock txbWeather2;
        TextBlock txbWeatherNow2;

        Rectangle rect, rect2;


        Image imgMark;
        Image imgMark2;


        /// <summary>
        /// Builds the page, creates the helpers around the shared info objects, and either opens
        /// the camera or goes straight to the empty load screen.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            // Read once here; the completion handler needs it to decide on the camera-roll copy.
            systemVersion = VersionHelper.GetSystemVersion();

            locationHelper = new LocationHelper(locationInfo);
            weatherHelper = new WeatherHelper(locationInfo, weatherInfo);

            // Both tasks report to the same handler; a chooser result is told apart because its
            // sender is photoChooserTask.
            cameraCaptureTask = new CameraCaptureTask();
            photoChooserTask = new PhotoChooserTask();
            cameraCaptureTask.Completed += new EventHandler<PhotoResult>(cameraCaptureTask_Completed);
            photoChooserTask.Completed += new EventHandler<PhotoResult>(cameraCaptureTask_Completed);

            // When the camera is not wanted at launch, the handler is called with a null result.
            // Reading e.ChosenPhoto then throws inside its try block, and the catch shows the load
            // page.
            if (settings.RunCameraEverySettings)
            {
                cameraCaptureTask.Show();
            }
            else
            {
                cameraCaptureTask_Completed(null, null);
            }
        }  //////////////////////////////////////////

        /// <summary>
        /// Loads the chosen or captured photo into the preview, keeps copies in wbShow and App.wb,
        /// and sizes the preview. On any exception while reading the photo it falls back to the
        /// load page.
        /// </summary>
        private void cameraCaptureTask_Completed(object sender, PhotoResult e)
        {

            // The layout switches to the preview stage first; the catch below switches it back if
            // loading fails.
            ResetInterfaceToLoad();

            BitmapImage bitImg = new BitmapImage();

            try
            {

                bitImg.SetSource(e.ChosenPhoto);
                myImgBox.Source = bitImg;


                // Two separate bitmaps: wbShow is rotated for the preview, while App.wb keeps the
                // unrotated image for the full-view mode.
                wbShow = new WriteableBitmap(bitImg);
                App.wb = new WriteableBitmap(bitImg);


                /////  仅仅在相机拍摄，且系统版本为 7 时才执行的语句  ////////
                if (systemVersion == 7 && sender.Equals(cameraCaptureTask))
                {

                    // Only for a camera shot on version 7: the photo is decoded a second time,
                    // written to a temporary isolated file, copied to the camera roll under a name
                    // built from the current time, and then the temporary file is deleted.
                    string tmp_filename = "tmp_SaveToCamRoll";
                    BitmapImage bi = new BitmapImage();
                    // ChosenPhoto was already read by the first SetSource above, so it is
                    // rewound before this second read.
                    e.ChosenPhoto.Position = 0;
                    bi.SetSource(e.ChosenPhoto);
                    WriteableBitmap wb = new WriteableBitmap(bi);

                    if (IsolatedHelper.SavePhotoToIsolated(tmp_filename, wb, wb.PixelWidth, wb.PixelHeight, 100))
                    {
                        DateTime now = DateTime.Now;
                        string picName = string.Format("huayin_cam_{0}{1}{2}{3}{4}_{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Millisecond);
                        LibraryHelper.SavePhotoToCameraRoll(tmp_filename, picName);
                        IsolatedHelper.DeleteFile(tmp_filename);
                    }
                    else
                    {
                        MessageBox.Show("储存照片到相机相册失败！");
                    }

                    bi = null;
                    wb = null;

                }
            }
            catch
            {
                ClearGrid();
                ResetInterfaceToLodePage();
                return;
            }


            // The preview box size and the zoom toggle both start from these pixel sizes.
            imgWidth = bitImg.PixelWidth;
            imgHeight = bitImg.PixelHeight;

            // getMinShowSize must run before the box is set to source size, because it chooses the
            // stretch mode and wires or unwires double-tap zoom.
            getMinShowSize();
            changeImgBoxSizeToSource();
            svImgShow.Visibility = Visibility.Visible;



            // An isolated file named "0" marks that the first preview hint has been shown.
            // PhoneApplicationPage_Loaded deletes it when its own marker is missing, so the hint
            // shows again once.
            if (!IsolatedHelper.HaveFile("0"))
            {

                gridImgTech.Visibility = Visibility.Visible;
                txbGridImgTech.Visibility = Visibility.Visible;


                string tech = "在图片预览阶段，您可以【轻！击！两！下】图片来【缩！放！图！片】！！！" +
                    "\n如果不希望每次启动都运行相机请进入设置进行修改；" +
                    "\n现在加入了 全图模式，全图模式内有旋转功能，不受此处的旋转影响，同时请注意【不要加载过大的图片】；" +
                    "\n全图模式的水印目前包括：位置、天气、安水印和远行水印四个，进入前需要联网获取位置和天气信息！；" +
                    "\n如果您无法获取位置信息，请及时与我联系，谢谢" +
                    "\n新手教程页面已经被移除，具体更新内容请到关于页面，双击版本号查看" +
                    "\n祝您使用愉快。"
                    ;

                MessageBox.Show(tech);
                IsolatedHelper.CreateFileToIsolated("0");
            }
        

            

            // The reselect and retake buttons are added to the app bar only after a photo has
            // loaded.
            addRetakeAndLoadAppBarBtn();
        }

        /// <summary>
        /// Tap handler that hides whichever hint element was tapped.
        /// </summary>
        private void techHidden(object sender, System.Windows.Input.GestureEventArgs e)
        {
            UIElement element = (UIElement)sender;

            element.Visibility = Visibility.Collapsed;
        }

        private void svImgShow_DoubleTap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            changeImgBoxSize();
        }



        /////////////////////////////ImgBoxSizeChange
        private void changeImgBoxSize()
        {

            if (myImgBox.Height != imgHeight)
            {
                changeImgBoxSizeToSource();
            }
            else
            {
                changeImgBoxSizeToMin();
            }
        }


        private void changeImgBoxSizeToMin()
        {
            myImgBox.Height = imgMinHeight;
            myImgBox.Width = imgMinWidth;
        }

        private void changeImgBoxSizeToSource()
        {
            myImgBox.Height = imgHeight;
            myImgBox.Width = imgWidth;
        }


        /// <summary>
        /// Computes the zoomed-out size so the shorter side becomes 440 and the aspect ratio is
        /// kept. For example, 3264 × 2448 gives slr = 2448 / 440 ≈ 5.56, so the min size is about
        /// 587 × 440. If either side is 440 or less, zoom is disabled and a toast explains why.
        /// </summary>
        private void getMinShowSize()
        {
            double slr;
            if (imgWidth > 440 && imgHeight > 440)
            {

                // UniformToFill lets the 440-wide minimum fill the box, cropping the longer side.
                myImgBox.Stretch = Stretch.UniformToFill;

                if (imgHeight > imgWidth)
                {
                    slr = ((double)imgWidth) / 440;
                }
                else
                {
                    slr = ((double)imgHeight) / 440;
                }
                imgMinWidth = imgWidth / slr;
                imgMinHeight = imgHeight / slr;

                // The handler is removed before it is added, so repeated loads or rotations leave
                // exactly one double-tap subscription.
                svImgShow.DoubleTap -= new EventHandler<System.Windows.Input.GestureEventArgs>(svImgShow_DoubleTap);
                svImgShow.DoubleTap += new EventHandler<System.Windows.Input.GestureEventArgs>(svImgShow_DoubleTap);
            }
            else
            {
                // With zoom disabled, imgMinWidth and imgMinHeight keep whatever values they had
                // before; nothing reads them while double-tap is unwired.
                svImgShow.DoubleTap -= new EventHandler<System.Windows.Input.GestureEventArgs>(svImgShow_DoubleTap);
                ShowToastPrompt("提示", "由于您添加的图片边长不够，所以无法放大");
            }
        }


        ////////////////////////////end


        private void btnZhuan_Click(object sender, RoutedEventArgs e)
        {

            // Rotating by 90° swaps the stored dimensions first, so the min size and box size
            // below follow the new orientation.
            int s = imgWidth;
            imgWidth = imgHeight;
            imgHeight = s;

            getMinShowSize();


            myImgBox.Width = imgWidth;
            myImgBox.Height = imgHeight;

            // The rotated bitmap replaces wbShow, so each click adds another 90° turn to the
            // previous result.
            wbShow = wbShow.Rotate(90);
            myImgBox.Source = wbShow;



        }

        /// <summary>
        /// Confirms the preview: hides the first hint, shows the second hint once (marker file
        /// "1"), switches to the marking stage and captures the preview area as the image to mark.
        /// </summary>
        private void btnOkZhuan_Click(object sender, RoutedEventArgs e)
        {

            if (txbGridImgTech.Visibility == Visibility.Visible)
            {
                txbGridImgTech.Visibility = Visibility.Collapsed;
                gridImgTech.Visibility = Visibility.Collapsed;
            }

            if (!IsolatedHelper.HaveFile("1"))
            {
                gridImgTech.Visibility = Visibility.Visible;
                txbTech_2.Visibility = Visibility.Visible;

                IsolatedHelper.CreateFileToIsolated("1");

            }



            ResetInterfaceToReady();
            removeRetakeAndLoadAppBarBtn();

            // Renders svImgShow as it currently looks, with its zoom, scroll offset and rotation,
            // so the marked image is what the user framed in the preview.
            wbShow = new WriteableBitmap(svImgShow, null);
            imgOk.Source = wbShow;
        }


        /// <summary>
        /// Renders gridImg, the marked photo with its overlay children, and saves it to the picture
        /// library through a temporary isolated file.
        /// </summary>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {


            // The hint grid is collapsed before gridImg is rendered into the bitmap.
            gridImgTech.Visibility = Visibility.Collapsed;


            DateTime now = DateTime.Now;
            string picName = string.Format("huayin_img_{0}{1}{2}{3}{4}_{5}", now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Millisecond);


            WriteableBitmap wb = new WriteableBitmap(gridImg, null);



            // Saved with the arguments 440, 440, 100. Only when that write succeeds is the library
            // copy attempted, and each failure shows the same message.
            if (IsolatedHelper.SavePhotoToIsolated(tempFileName, wb, 440, 440, 100))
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

            wb = null;

        }


        /// <summary>
        /// 获取网络状态，若无网络返回false
        /// </summary>
        /// <returns>若无网络返回false</returns>
        public static bool GetNetStates()
        {
            // Besides the bool result, each step writes a progress text to App.ErrorMessage.
            System.Diagnostics.Debug.WriteLine("检查是否启用网络");
            App.ErrorMessage = String.Format("正在检查网络状况");

            // Any interface type other than None counts as connected; this does not check that a
            // server can be reached.
            if (NetworkInterface.NetworkInterfaceType != NetworkInterfaceType.None)
            {
                App.ErrorMessage = String.Format("网络状况监测完成: 网络正常");
                System.Diagnostics.Debug.WriteLine("启用了网络");
                return true;
            }
            else
            {
                App.ErrorMessage = String.Format("网络状况监测完成: 无网络");
                System.Diagnostics.Debug.WriteLine("没有启用网络");
                return false;
            }
        }




        /// <summary>
        /// 获取位置信息，若失败则返回  -1,若需要等待则返回 0，无需等待，准备就绪则返回1
        /// </summary>
        /// <returns>若失败则返回  -1,若需要等待则返回 0，无需等待，准备就绪则返回1</returns>
        public int CheckLocationInfo()
        {
            // Returns 1 at once when a city name is already cached. Otherwise it starts background
            // work and returns 0, and the caller polls for the result.
            System.Diagnostics.Debug.WriteLine("进入location info check");
            if (string.IsNullOrEmpty(locationInfo.cityName))
            {
                System.Diagnostics.Debug.WriteLine("没有城市信息");
                // Without a network nothing is started and -1 tells the caller to ask the user to
                // enable it.
                if (!GetNetStates())
                {
                    return -1;
                }


                System.Diagnostics.Debug.WriteLine("显示 吐司提示条");

                ToastPromptWithNetwork();

                // Second stage: asks for the city name and waits up to 20 × 500 ms for it. This
                // thread is started only by thread1 after the position stage.
                Thread t = new Thread(() =>
                {
                    App.ErrorMessage = String.Format("处于获取城市信息的线程中");
                    System.Diagnostics.Debug.WriteLine("get cityname");
                    locationHelper.GetCityName();
                    for (int i = 0; i < 20; i++)
                    {
                        if (string.IsNullOrEmpty(locationInfo.cityName))
                        {
                            Thread.Sleep(500);
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine("位置信息已经获取");
                            break;
                        }
                    }

                });
                // First stage: waits up to 20 × 500 ms (about 10 s) for a position. A helper error
                // message stops it and the city stage is never started; a timeout without a
                // position still starts the city stage.
                Thread thread1 = new Thread(() =>
                {
                    App.ErrorMessage = String.Format("处于获取位置信息的线程中_c");
                    System.Diagnostics.Debug.WriteLine("进入获取位置信息的线程");

                    for (int i = 0; i < 20; i++)
                    {
                        if (!string.IsNullOrEmpty(locationHelper.message))
                        {

                            // The failure text is shown and cleared on the UI thread. The overlay
                            // and progress bar are hidden because no mark will follow.
                            Dispatcher.BeginInvoke(() =>
                            {

                                MessageBox.Show("位置信息获取失败：" + locationHelper.message);
                                locationHelper.message = string.Empty;
                                cvBord.Visibility = Visibility.Collapsed;
                                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;

                            });
                            return;
                        }
                        if (locationInfo.longitude != null)
                        {
                            break;
                        }
                        System.Diagnostics.Debug.WriteLine("等待获取位置信息 sleep");
                        Thread.Sleep(500);
                    }
                    System.Diagnostics.Debug.WriteLine("获取城市名 进程将 启动");
                    t.Start();
                });

                // The position request runs on its own thread, so thread1 can poll while it runs.
                Thread thread2 = new Thread(() => locationHelper.GetPosition());
                System.Diagnostics.Debug.WriteLine("thread get position is start");
                thread2.Start();
                System.Diagnostics.Debug.WriteLine("获取位置信息的进程将启动");
                thread1.Start();

                // 0 means the lookup is still running; SwitchToLocationMark polls cityName for the
                // outcome.
                return 0;

            }

            return 1;
        }





        /// <summary>
        /// 获取天气信息，若失败则返回  -1,若需要等待则返回 0，无需等待，准备就绪则返回1
        /// </summary>
        /// <returns>若失败则返回  -1,若需要等待则返回 0，无需等待，准备就绪则返回1</returns>
        public int CheckWeatherInfo(string weatherMarkName)
        {

            System.Diagnostics.Debug.WriteLine("进入weather info check");
            if (string.IsNullOrEmpty(weatherInfo.weather) || string.IsNullOrEmpty(locationInfo.cityName))
            {
                System.Diagnostics.Debug.WriteLine("没有城市信息");
                if (!GetNetStates())
                {
                    return -1;
                }

                System.Diagnostics.Debug.WriteLine("显示 吐司提示条");
                ToastPromptWithNetwork();

                Thread t = new Thread(() =>
                {
                    App.ErrorMessage = String.Format("处于获取城市信息和天气信息的线程中");
                    System.Diagnostics.Debug.WriteLine("get cityname and weather");

                    // Only the large weather mark uses the English lookups, and only when the
                    // setting is on; the mini bar and full mode always use the Chinese ones.
                    if (weatherMarkName.Equals("btnMarkWeather") && settings.UseEnglishWeatherAndLocationMarkSettings)
                    {
                        locationHelper.GetCityNameEng();
                        weatherHelper.GetWeatherInfoEng();
                    }
                    else
                    {
                        locationHelper.GetCityName();
                        weatherHelper.GetWeatherInfo();
                    }


                    // Waits up to 30 × 500 ms (about 15 s) for both fields.
                    for (int i = 0; i < 30; i++)
                    {
                        if (string.IsNullOrEmpty(locationInfo.cityName) || string.IsNullOrEmpty(weatherInfo.weather))
                        {
                            Thread.Sleep(500);
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine("位置信息和天气信息已经获取");
                            break;
                        }
                    }
                });

                // Unlike CheckLocationInfo, the position request runs on this same thread before
                // polling starts.
                Thread thread1 = new Thread(() =>
                {
                    App.ErrorMessage = String.Format("处于获取位置信息的线程中_w");
                    System.Diagnostics.Debug.WriteLine("进入获取位置信息的线程");

                    locationHelper.GetPosition();
                    for (int i = 0; i < 20; i++)
                    {
                        if (!string.IsNullOrEmpty(locationHelper.message))
                        {

                            Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show("位置信息获取失败：" + locationHelper.message);
                                locationHelper.message = string.Empty;
                                cvBord.Visibility = Visibility.Collapsed;
                                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;


                            });

                            return;
                        }
                        // Setting i to 999 ends the loop after this pass, so one more 500 ms sleep
                        // happens after the position arrives.
                        if (locationInfo.longitude != null) i = 999;
                        System.Diagnostics.Debug.WriteLine("等待获取位置信息 sleep");
                        Thread.Sleep(500);
                    }
                    System.Diagnostics.Debug.WriteLine("获取城市名  进程将 启动");
                    t.Start();
                });


                thread1.Start();

                return 0;
            }
            return 1;
        }







        /// <summary>
        /// Draws the location-based mark named by the button. Every case reaches the UI through
        /// Dispatcher.BeginInvoke, so it can be called from the polling worker thread.
        /// </summary>
        private void DoLocationMark(string locationMarkName)
        {
            switch (locationMarkName)
            {
                case "btnMarkDate":
                    MarkDate();
                    break;
                case "btnYourselfAndLoca":
                    // whoSender was stored by btnMark_Click before the location lookup began.
                    MarkYourSelfAndLocal(whoSender, null);
                    break;
                case "btnMarkHi":
                    MarkHi();
                    break;
            }


            // The overlay is hidden in a callback queued after the mark's own callback, so the
            // mark is drawn first.
            Dispatcher.BeginInvoke(() =>
            {
                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;

                cvBord.Visibility = Visibility.Collapsed;
            });
        }




        /// <summary>
        /// Draws the weather mark named by the caller, or for "fullModel" opens the full-view page
        /// with the city, district, temperature and weather values in its query string.
        /// </summary>
        private void DoWeatherMark(string weatherMarkName)
        {
            switch (weatherMarkName)
            {
                case "btnMarkWeather":
                    // Chooses between English text with custom fonts and Chinese text, matching
                    // the lookup language chosen in CheckWeatherInfo.
                    if (settings.UseEnglishWeatherAndLocationMarkSettings)
                        MarkWeatherWithEng();
                    else
                        MarkWeather();
                    break;
                case "btnMarkWeatherMini":
                    MarkWeatherMiniBar();
                    break;

                // The temperature is passed as kTemp = Temp + 273.15; Temp is shown elsewhere as
                // degrees Celsius, so 20 becomes 293.15.
                case "fullModel":
                    string strUriWithContent = string.Format("/HuaYin;component/FullView.xaml?city={0}&district={1}&kTemp={2}&weather={3}&weatherContent={4}&weatherId={5}", locationInfo.cityName, locationInfo.district, weatherInfo.Temp + 273.15, weatherInfo.weather, weatherInfo.weatherContent, weatherInfo.weatherId);
                    Dispatcher.BeginInvoke(() =>
                    {


                        customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                        NavigationService.Navigate(new Uri(strUriWithContent, UriKind.Relative));
                    });

                    break;
            }

            Dispatcher.BeginInvoke(() =>
            {
                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;

                cvBord.Visibility = Visibility.Collapsed;
            });
        }








        /// <summary>
        /// Makes sure a city name is available, then draws the location mark. The wait runs on a
        /// worker thread so the UI stays responsive.
        /// </summary>
        private void SwitchToLocationMark(string locationMarkName)
        {


            int re = 1;





            /////////////// 检查 城市信息 ///////////////////////
            System.Diagnostics.Debug.WriteLine("进入Switch To Location Mark，下一步 检查location info");
            // Any old error message is cleared before the lookup starts, so that it does not end
            // this new wait at once and a new failure is not wiped.
            locationHelper.message = string.Empty;
            // Result codes: 1 = city already cached, 0 = lookup started, -1 = no network.
            re = CheckLocationInfo();


            if (re == 0)
            {
                // Polls cityName 30 times, 500 ms apart (about 15 s), and draws the mark on the
                // worker as soon as it is filled.
                Thread t = new Thread(() =>
                {
                    for (int i = 0; i < 30; i++)
                    {
                        if (string.IsNullOrEmpty(locationInfo.cityName))
                        {
                            System.Diagnostics.Debug.WriteLine("sleep 500");
                            Thread.Sleep(500);
                        }
                        else
                        {
                            DoLocationMark(locationMarkName);
                            break;
                        }



                        // The timeout check is made after the last sleep; an empty city then gives
                        // the timeout message and ends the thread.
                        if (i == 29)
                        {
                            if (string.IsNullOrEmpty(locationInfo.cityName))
                            {
                                Dispatcher.BeginInvoke(() =>
                                {
                                    MessageBox.Show("城市信息获取超时！");
                                    cvBord.Visibility = Visibility.Collapsed;
                                    customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                                });
                                return;
                            }
                        }

                        // A helper error ends the wait. Setting i to 999 stops the loop, and the
                        // message is cleared on the UI thread after it is shown.
                        if (!string.IsNullOrEmpty(locationHelper.message))
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show("城市信息获取失败：" + locationHelper.message);
                                locationHelper.message = string.Empty;
                                cvBord.Visibility = Visibility.Collapsed;
                                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                            });

                            i = 999;
                        }

                    }
                });
                t.Start();
            }
            else if (re == 1)
            {
                // The city is already known, so the mark is drawn at once on the calling UI
                // thread.
                DoLocationMark(locationMarkName);
            }
            else
            {
                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("请您开启您的网络！");
                    cvBord.Visibility = Visibility.Collapsed;
                    customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                });

            }






        }



        /// <summary>
        /// Same pattern as SwitchToLocationMark, but it needs both city and weather and waits up to
        /// 40 × 500 ms (about 20 s).
        /// </summary>
        private void SwitchToWeatherMark(string weatherMarkName)
        {


            int re = 1;





            /////////////// 检查 天气信息 ///////////////////////
            System.Diagnostics.Debug.WriteLine("进入Switch To Location Mark，下一步 检查weather info");
            re = CheckWeatherInfo(weatherMarkName);


            if (re == 0)
            {
                System.Diagnostics.Debug.WriteLine("0 没有信息，下一步将启动线程等待");
                Thread t = new Thread(() =>
                {
                    for (int i = 0; i < 40; i++)
                    {
                        if (string.IsNullOrEmpty(locationInfo.cityName) || string.IsNullOrEmpty(weatherInfo.weather))
                        {
                            System.Diagnostics.Debug.WriteLine("wait, sleep 500（天气和城市信息）");
                            Thread.Sleep(500);
                        }
                        else
                        {
                            System.Diagnostics.Debug.WriteLine("天气信息和城市信息已经获取，下一步进入DoWeatherMark");
                            // Runs on the worker thread; DoWeatherMark queues its UI work itself.
                            DoWeatherMark(weatherMarkName);
                            break;
                        }



                        // At the last pass, if either value is still missing, a timeout message is
                        // shown and the wait ends.
                        if (i == 39)
                        {
                            if (string.IsNullOrEmpty(locationInfo.cityName) || string.IsNullOrEmpty(weatherInfo.weather))
                            {
                                Dispatcher.BeginInvoke(() =>
                                {
                                    MessageBox.Show("天气及城市信息获取超时!");
                                    cvBord.Visibility = Visibility.Collapsed;
                                    customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                                });

                                break;
                            }
                        }



                        // Errors from either helper end the wait. The location error is checked
                        // before the weather error.
                        if (!string.IsNullOrEmpty(locationHelper.message))
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show("城市信息获取失败：" + locationHelper.message);
                                locationHelper.message = string.Empty;
                                cvBord.Visibility = Visibility.Collapsed;
                                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                            });

                            break;
                        }


                        if (!string.IsNullOrEmpty(weatherHelper.message))
                        {
                            Dispatcher.BeginInvoke(() =>
                            {
                                MessageBox.Show("天气信息获取失败：" + weatherHelper.message);
                                weatherHelper.message = string.Empty;
                                cvBord.Visibility = Visibility.Collapsed;
                                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                            });

                            break;
                        }


                    }
                });
                t.Start();
            }
            else if (re == 1)
            {
                DoWeatherMark(weatherMarkName);
            }
            else
            {

                Dispatcher.BeginInvoke(() =>
                {
                    MessageBox.Show("请您开启您的网络！");
                    cvBord.Visibility = Visibility.Collapsed;
                    customIndeterminateProgressBar.Visibility = Visibility.Collapsed;

                });
            }






        }








        /// <summary>
        /// Shared click handler for every mark button. It shows the busy overlay, removes the
        /// previous mark and dispatches on the button's Name, so a new button needs a matching case
        /// here.
        /// </summary>
        private void btnMark_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Debug.WriteLine("Mark click");
            // cvBord blocks input while a mark is prepared. Every path must hide it again, either
            // here, in the Do*Mark methods or in the error callbacks.
            customIndeterminateProgressBar.Visibility = Visibility.Visible;
            cvBord.Visibility = Visibility.Visible;
            System.Diagnostics.Debug.WriteLine("等待条和挡板出现");

            // Only one mark is on the photo at a time; ClearGrid removes whatever the last click
            // added.
            ClearGrid();
            System.Diagnostics.Debug.WriteLine("界面已清理");
            gridImgTech.Visibility = Visibility.Collapsed;


            Button btn = (Button)sender;
            System.Diagnostics.Debug.WriteLine("Button 已经转换");

            switch (btn.Name)
            {
                case ("btnMarkDate"):

                    // The try only catches exceptions thrown on this thread; failures inside the
                    // worker threads or dispatched callbacks are not caught here.
                    try
                    {
                        SwitchToLocationMark(btn.Name);
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("Oh，出错了：{0}", ex.Message)));
                    }

                    break;


                case "btnMarkWeather":

                    try
                    {
                        // Clearing the cached values forces CheckWeatherInfo to fetch again, so
                        // the English or Chinese choice for this mark is applied even when the
                        // other language was cached.
                        locationInfo.cityName = string.Empty;
                        weatherInfo.weather = string.Empty;
                        SwitchToWeatherMark(btn.Name);
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("Oh，出错了：{0}", ex.Message)));
                    }

                    break;

                // Needs no network data, so it draws directly and hides the overlay itself.
                case "btnMarkJustDate":
                    MarkJustDate();
                    break;
                case "btnMarkYourself":

                    // The text prompt is asynchronous, so the overlay is hidden right away instead
                    // of after the text is entered.
                    MarkYourself(sender, e);
                    Dispatcher.BeginInvoke(() =>
                        {
                            customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                            cvBord.Visibility = Visibility.Collapsed;
                        });

                    break;

                case "btnYourselfAndLoca":

                    try
                    {
                        // The user's text prompt opens first; the location band is added once the
                        // lookup finishes.
                        MarkYourself(sender, e);
                        whoSender = sender;
                        SwitchToLocationMark(btn.Name);
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("Oh，出错了：{0}", ex.Message)));
                    }

                    break;

                case "btnMarkWeatherMini":

                    try
                    {
                        SwitchToWeatherMark(btn.Name);
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("Oh，出错了：{0}", ex.Message)));
                    }
                    break;
                case "btnMarkHi":

                    try
                    {
                        SwitchToLocationMark(btn.Name);
                    }
                    catch (Exception ex)
                    {
                        Dispatcher.BeginInvoke(() => MessageBox.Show(string.Format("Oh，出错了：{0}", ex.Message)));
                    }
                    break;
                case "btnMarkOutsideText":
                    // The marked image is rendered into App.wb before leaving for the outside-text
                    // page. This overwrites the unrotated photo that full mode reads.
                    App.wb = new WriteableBitmap(imgOk, null);
                    InputPrompt input = new InputPrompt();
                    input.Title = "文字内容";
                    input.Message = @"使用\n来换行，最多只允许4行";
                    input.Show();
                    customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
                    cvBord.Visibility = Visibility.Collapsed;
                    // Result codes from CheckConvertString: 0 empty, 1 valid, 2–4 the length,
                    // line-count and per-line limits named in the messages. Each rejected input
                    // re-enters btnMark_Click with the same button, which opens the prompt again.
                    input.Completed += (s, input_e) =>
                    {
                        switch (Helper.CheckConvertString(input_e.Result))
                        {
                            case 0:
                                MessageBox.Show("您输入的内容不能为空！");
                                btnMark_Click(sender, e);
                                break;
                            case 1:
                                // The text is URL-encoded, so '&' or '#' in it stays part of the text.
                                this.NavigationService.Navigate(new Uri(String.Format("/HuaYin;component/OutsidePic.xaml?text={0}", Uri.EscapeDataString(input_e.Result)), UriKind.Relative));
                                break;
                            case 2:
                                MessageBox.Show("您输入的内容超过了40个字！");
                                btnMark_Click(sender, e);
                                break;
                            case 3:
                                MessageBox.Show("您输入的换行超过了4个！");
                                btnMark_Click(sender, e);
                                break;
                            case 4:
                                MessageBox.Show("每一行的内容不应该超过10个字！");
                                btnMark_Click(sender, e);
                                break;
                        }
                    };

                    break;

                default:
                    MessageBox.Show("您似乎按到了一个不存在的按钮，怎么做到的？");
                    break;
            }




        }////


        /// <summary>
        /// Adds a translucent 332 × 32 band at y = 218 with the full location name on the left and
        /// the time on the right.
        /// </summary>
        private void MarkYourSelfAndLocal(object sender, RoutedEventArgs e)
        {

                Dispatcher.BeginInvoke(() =>
                {
                    rect2 = new Rectangle();
                    rect2.Width = 332;
                    rect2.Height = 32;
                    rect2.Margin = new Thickness(0, 218, 0, 0);
                    rect2.Fill = new SolidColorBrush(Color.FromArgb(60, 0, 0, 0));
                    rect2.VerticalAlignment = VerticalAlignment.Top;
                    rect2.HorizontalAlignment = HorizontalAlignment.Left;


                    txbLocation = new TextBlock();

                    txbLocation.Text = String.Format("{0}", locationInfo.GetFullLocationName);
                    txbLocation.FontSize = 22;
                    txbLocation.Margin = new Thickness(15, 218, 0, 0);
                    txbLocation.Foreground = new SolidColorBrush(Colors.White);


                    DateTime now = DateTime.Now;
                    txbTime = new TextBlock();
                    // The time uses the en-US 12-hour format, for example "03:45 PM", whatever the
                    // phone's language is.
                    txbTime.Text = String.Format("{0}", now.ToString("hh:mm tt", new CultureInfo("en-us")));
                    txbTime.FontSize = 22;

                    txbTime.Margin = new Thickness(224, 218, 0, 0);
                    txbTime.Foreground = new SolidColorBrush(Colors.White);


                    gridImg.Children.Add(rect2);
                    gridImg.Children.Add(txbLocation);
                    gridImg.Children.Add(txbTime);
                });
            
        }



        /// <summary>
        /// Just delegates to MarkWeatherMiniBar.
        /// </summary>
        private void RadioShow()
        {

            MarkWeatherMiniBar();
        }



        /// <summary>
        /// Builds the greeting mark: an icon chosen by GetHiIcon, the greeting text and short
        /// location joined by ﹡, a black copy one pixel left and down as a shadow, and a lace image
        /// under the text.
        /// </summary>
        private void MarkHi()
        {

            Dispatcher.BeginInvoke(() =>
            {
                txbLocation = new TextBlock();

                string strHiUri;
                txbLocation.Text = string.Format("{0}﹡{1}",Helper.GetHiIcon(out strHiUri), locationInfo.GetMinimumLocation);
                txbLocation.FontSize = 24;

                txbLocation.Margin = new Thickness(0, 370, 0, 0);
                txbLocation.HorizontalAlignment = HorizontalAlignment.Center;
                txbLocation.VerticalAlignment = VerticalAlignment.Top;
                txbLocation.Foreground = new SolidColorBrush(Colors.White);


                txbLocation2 = new TextBlock();
                txbLocation2.Text = txbLocation.Text;
                txbLocation2.FontSize = 24;

                txbLocation2.Margin = new Thickness(-1, 371, 0, 0);
                txbLocation2.HorizontalAlignment = HorizontalAlignment.Center;
                txbLocation2.VerticalAlignment = VerticalAlignment.Top;
                txbLocation2.Foreground = new SolidColorBrush(Colors.Black);


                imgMark = new Image();
                imgMark.Source = new BitmapImage(new Uri(strHiUri, UriKind.Relative));
                imgMark.Height = 40;
                imgMark.Margin = new Thickness(0, 330, 0, 0);


                imgMark.HorizontalAlignment = HorizontalAlignment.Center;
                imgMark.VerticalAlignment = VerticalAlignment.Top;


                imgMark2 = new Image();
                imgMark2.Source = new BitmapImage(new Uri("/Images/lace.png", UriKind.Relative));
                imgMark2.Width = 265;
                imgMark2.Margin = new Thickness(0, 392, 0, 0);


                imgMark2.HorizontalAlignment = HorizontalAlignment.Center;
                imgMark2.VerticalAlignment = VerticalAlignment.Top;
                imgMark2.Stretch = Stretch.Uniform;


                // Children are added in paint order: images first, then the black shadow text,
                // then the white text on top.
                gridImg.Children.Add(imgMark);
                gridImg.Children.Add(imgMark2);
                gridImg.Children.Add(txbLocation2);
                gridImg.Children.Add(txbLocation);

            });



        }

        /// <summary>
        /// Prepares the parts of the mini weather bar but does not add them to gridImg. It shows
        /// the spRadio chooser, and btnRadioOk_Click places and adds the parts at the top or
        /// bottom.
        /// </summary>
        private void MarkWeatherMiniBar()
        {
            Dispatcher.BeginInvoke(() =>
            {

                rect = new Rectangle();
                // The bar spans the full 440-pixel width and is 35 tall, so the bottom position at
                // y = 405 ends at 440.
                rect.Width = 440;
                rect.Height = 35;
                rect.VerticalAlignment = VerticalAlignment.Top;
                rect.Fill = new SolidColorBrush(Color.FromArgb(60, 0, 0, 0));


                txbLocation = new TextBlock();
                txbLocation.Text = String.Format("{0}", locationInfo.GetFullLocationName);
                txbLocation.FontSize = 22;
                txbLocation.Foreground = new SolidColorBrush(Colors.White);


                txbTime = new TextBlock();
                DateTime now = DateTime.Now;
                txbTime.Text = String.Format("{0}", now.ToString("hh:mm tt", new CultureInfo("en-us")));
                txbTime.FontSize = 22;
                txbTime.HorizontalAlignment = HorizontalAlignment.Right;
                txbTime.Foreground = new SolidColorBrush(Colors.White);


                imgMark = new Image();
                imgMark.Source = new BitmapImage(new Uri(weatherHelper.GetWeatherTypeIconUri(), UriKind.Relative));

                imgMark.Height = 30;
                imgMark.Width = 30;

                imgMark.HorizontalAlignment = HorizontalAlignment.Left;
                imgMark.VerticalAlignment = VerticalAlignment.Top;

                txbWeather = new TextBlock();
                txbWeather.Text = weatherInfo.weather;
                txbWeather.FontSize = 22;
                txbWeather.HorizontalAlignment = HorizontalAlignment.Left;
                txbWeather.Foreground = new SolidColorBrush(Colors.White);

                spRadio.Visibility = Visibility.Visible;
            });

        }



        /// <summary>
        /// Draws a date-only mark directly on the UI thread: a white line over a gray line at y =
        /// 395/396, and the Chinese-format date with the weekday, plus a gray shadow copy.
        /// </summary>
        private void MarkJustDate()
        {


            line = new Line();
            line.X1 = 0;
            line.X2 = 440;
            line.Y1 = 395;
            line.Y2 = 395;
            line.Stroke = new SolidColorBrush(Colors.White);
            line.StrokeThickness = 3;

            line2 = new Line();
            line2.X1 = 0;
            line2.X2 = 440;
            line2.Y1 = 396;
            line2.Y2 = 396;
            line2.Stroke = new SolidColorBrush(Colors.Gray);
            line2.StrokeThickness = 3;



            DateTime now = DateTime.Now;
            txbTime = new TextBlock();
            txbTime.Text = String.Format("{0:yyyy年MM月dd日} {1}", now, Helper.GetDayOfWeekWithChinese());
            txbTime.FontSize = 22;

            txbTime.Margin = new Thickness(200, 400, 10, 0);
            txbTime.Foreground = new SolidColorBrush(Colors.White);


            txbTime2 = new TextBlock();
            txbTime2.Text = txbTime.Text;
            txbTime2.FontSize = 22;

            txbTime2.Margin = new Thickness(199, 401, 10, 0);
            txbTime2.Foreground = new SolidColorBrush(Colors.Gray);



            // The gray line and shadow text are added before the white ones so the white ones are
            // painted on top.
            gridImg.Children.Add(line2);
            gridImg.Children.Add(line);

            gridImg.Children.Add(txbTime2);
            gridImg.Children.Add(txbTime);

            // Hides the overlay itself, because this path does not go through DoLocationMark or
            // DoWeatherMark.
            cvBord.Visibility = Visibility.Collapsed;
            customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Asks for free text and, when it is valid, draws it in a translucent box at y = 250.
        /// Rejected input re-enters btnMark_Click with the same sender, which clears the grid and
        /// opens the prompt again.
        /// </summary>
        private void MarkYourself(object sender, RoutedEventArgs e)
        {


            InputPrompt input = new InputPrompt();
            input.Title = "写在照片上的内容";
            input.Message = @"使用\n来换行，最多只允许4行，且不能超过40字";
            input.Show();


            // The handler is attached after Show; the prompt completes later, after the user
            // responds, so the handler is in place in time.
            input.Completed += (s, input_e) =>
            {

                switch (Helper.CheckConvertString(input_e.Result))
                {
                    // Empty input is ignored here without a message, unlike the outside-text
                    // prompt, which asks again.
                    case 0:
                        break;
                    case 1:
                    
                        rect = new Rectangle();
                        rect.Width = 332;
                        rect.Margin = new Thickness(0, 250, 0, 0);
                        rect.Fill = new SolidColorBrush(Color.FromArgb(40, 0, 0, 0));
                        rect.VerticalAlignment = VerticalAlignment.Top;
                        rect.HorizontalAlignment = HorizontalAlignment.Left;

                        txbNote = new TextBlock();
                        txbNote.TextWrapping = TextWrapping.Wrap;

                        // lineCount is what ConvertString reports. The backing rectangle
                        // gets 41 px per line, so 3 lines give 123 px for a 30 pt font.
                        int lineCount = 0;
                        txbNote.Text = Helper.ConvertString(input_e.Result, out lineCount);
                        int ht = 0;
                        for (int i = 0; i < lineCount; i++)
                        {
                            ht += 41;
                        }
               
                        rect.Height = ht;
                        

                        // The 320-wide text with 15-pixel margins fits inside the 332-wide box,
                        // and wrapping keeps long lines within it.
                        txbNote.Width = 320;


                        txbNote.FontSize = 30;

                        txbNote.Margin = new Thickness(15, 250, 15, 0);
                        txbNote.VerticalAlignment = VerticalAlignment.Top;
                        txbNote.HorizontalAlignment = HorizontalAlignment.Left;
                        txbNote.Foreground = new SolidColorBrush(Colors.White);


                        gridImg.Children.Add(rect);
                        gridImg.Children.Add(txbNote);
                        break;
                    case 2:
                        MessageBox.Show("您输入的内容超过了40个字！");
                        btnMark_Click(sender, e);
                        break;
                    case 3:
                        MessageBox.Show("您输入的换行超过了4个！");
                        btnMark_Click(sender, e);
                        break;
                    case 4:
                        MessageBox.Show("每一行的内容不应该超过10个字！");
                        btnMark_Click(sender, e);
                        break;
                }
            };
        }


        /// <summary>
        /// Builds the location-and-date mark on the UI thread: two stacked lines at y = 395/396,
        /// the full location name on the left and the long date on the right, each with a gray
        /// shadow offset by one pixel.
        /// </summary>
        private void MarkDate()
        {

            Dispatcher.BeginInvoke(() =>
                {
                    line = new Line();
                    line.X1 = 0;
                    line.X2 = 440;
                    line.Y1 = 395;
                    line.Y2 = 395;
                    line.Stroke = new SolidColorBrush(Colors.White);
                    line.StrokeThickness = 3;

                    line2 = new Line();
                    line2.X1 = 0;
                    line2.X2 = 440;
                    line2.Y1 = 396;
                    line2.Y2 = 396;
                    line2.Stroke = new SolidColorBrush(Colors.Gray);
                    line2.StrokeThickness = 3;




                    txbLocation = new TextBlock();
                    txbLocation.Text = locationInfo.GetFullLocationName;
                    txbLocation.FontSize = 22;


                    txbLocation.Margin = new Thickness(10, 400, 0, 0);
                    txbLocation.Foreground = new SolidColorBrush(Colors.White);

                    txbLocation2 = new TextBlock();
                    txbLocation2.Text = txbLocation.Text;
                    txbLocation2.FontSize = 22;

                    txbLocation2.Margin = new Thickness(9, 401, 0, 0);
                    txbLocation2.Foreground = new SolidColorBrush(Colors.Gray);



                    txbTime = new TextBlock();
                    // ToLongDateString follows the phone's current culture, so the length and
                    // wording of this text depend on the phone's language.
                    txbTime.Text = DateTime.Now.ToLongDateString();
                    txbTime.FontSize = 22;

                    txbTime.Margin = new Thickness(280, 400, 10, 0);
                    txbTime.Foreground = new SolidColorBrush(Colors.White);

                    txbTime2 = new TextBlock();
                    txbTime2.Text = txbTime.Text;
                    txbTime2.FontSize = 22;

                    txbTime2.Margin = new Thickness(279, 401, 11, 0);
                    txbTime2.Foreground = new SolidColorBrush(Colors.Gray);


                    gridImg.Children.Add(line2);
                    gridImg.Children.Add(txbLocation2);
                    gridImg.Children.Add(txbTime2);


                    gridImg.Children.Add(line);
                    gridImg.Children.Add(txbLocation);
                    gridImg.Children.Add(txbTime);

                });
        }


        /// <summary>
        /// Builds the Chinese weather mark: the location name in bold at y = 305, and the
        /// temperature in ℃ with the weather description below it, each with a gray shadow copy.
        /// </summary>
        private void MarkWeather()
        {

            Dispatcher.BeginInvoke(() =>
            {


                txbWeatherNow = new TextBlock();
                txbWeatherNow.Text = locationInfo.GetFullLocationName;
                txbWeatherNow.FontSize = 40;
                txbWeatherNow.FontWeight = FontWeights.Bold;

                txbWeatherNow.Margin = new Thickness(20, 305, 0, 0);
                txbWeatherNow.Foreground = new SolidColorBrush(Colors.White);


                txbWeatherNow2 = new TextBlock();
                txbWeatherNow2.Text = txbWeatherNow.Text;
                txbWeatherNow2.FontSize = 40;
                txbWeatherNow2.FontWeight = FontWeights.Bold;

                txbWeatherNow2.Margin = new Thickness(19, 306, 0, 0);
                txbWeatherNow2.Foreground = new SolidColorBrush(Colors.Gray);



                txbWeather = new TextBlock();
                // Temp is formatted as is, so a value of 20 with a description gives "20 ℃ / "
                // followed by that description.
                txbWeather.Text = string.Format("{0} ℃ / {1}", weatherInfo.Temp, weatherInfo.weatherContent);
                txbWeather.FontSize = 26;

                txbWeather.Margin = new Thickness(20, 350, 0, 0);
                txbWeather.Foreground = new SolidColorBrush(Colors.White);

                txbWeather2 = new TextBlock();
                txbWeather2.Text = txbWeather.Text;
                txbWeather2.FontSize = 26;

                txbWeather2.Margin = new Thickness(19, 351, 0, 0);
                txbWeather2.Foreground = new SolidColorBrush(Colors.Gray);



                gridImg.Children.Add(txbWeatherNow2);
                gridImg.Children.Add(txbWeather2);
                gridImg.Children.Add(txbWeatherNow);
                gridImg.Children.Add(txbWeather);
            });
        }



        /// <summary>
        /// Builds the English weather mark in the Ostrich Sans fonts loaded from the app's font
        /// archive, with no shadow copies.
        /// </summary>
        private void MarkWeatherWithEng()
        {
            Dispatcher.BeginInvoke(() =>
            {
                txbLocation = new TextBlock();
                txbLocation.Text = locationInfo.GetFullLocationNameWithEng;

                txbLocation.TextWrapping = TextWrapping.NoWrap;
                txbLocation.FontSize = 48;
                txbLocation.FontWeight = FontWeights.Bold;
                txbLocation.Margin = new Thickness(15, 300, 0, 0);
                txbLocation.Padding = new Thickness(0, 5, 0, 0);
                txbLocation.HorizontalAlignment = HorizontalAlignment.Left;
                txbLocation.VerticalAlignment = VerticalAlignment.Top;
                txbLocation.Foreground = new SolidColorBrush(Colors.White);
                txbLocation.FontFamily = new FontFamily("/HuaYin;component/Fonts/Fonts.zip#Ostrich Sans");


                txbWeatherNow = new TextBlock();
                txbWeatherNow.Text = string.Format("{0} `C / {1}", weatherInfo.Temp, weatherInfo.weather);
                txbWeatherNow.FontSize = 46;
                txbWeatherNow.Margin = new Thickness(15, 345, 0, 0);
                txbWeatherNow.HorizontalAlignment = HorizontalAlignment.Left;
                txbWeatherNow.VerticalAlignment = VerticalAlignment.Top;
                txbWeatherNow.Foreground = new SolidColorBrush(Colors.White);
                txbWeatherNow.FontFamily = new FontFamily("/HuaYin;component/Fonts/Fonts.zip#Ostrich Sans Rounded");


                gridImg.Children.Add(txbLocation);
                gridImg.Children.Add(txbWeatherNow);

                // The cached city and weather are cleared after drawing, so the next weather mark
                // fetches fresh values.
                locationInfo.cityName = String.Empty;
                weatherInfo.weather = String.Empty;

            });

        }



        /// <summary>
        /// Removes every watermark element that the fields reference from gridImg. A mark built
        /// again replaces these fields, so this must run before each new mark.
        /// </summary>
        private void ClearGrid()
        {
            gridImg.Children.Remove(line);

            gridImg.Children.Remove(txbLocation);
            gridImg.Children.Remove(txbTime);
            gridImg.Children.Remove(txbWeather);
            gridImg.Children.Remove(txbWeatherNow);

            gridImg.Children.Remove(txbNote);

            gridImg.Children.Remove(rect);
            gridImg.Children.Remove(imgMark);


            gridImg.Children.Remove(line2);
            gridImg.Children.Remove(txbLocation2);
            gridImg.Children.Remove(txbTime2);
            gridImg.Children.Remove(txbWeather2);
            gridImg.Children.Remove(txbWeatherNow2);

            gridImg.Children.Remove(rect2);
            gridImg.Children.Remove(imgMark2);






        }

        /// <summary>
        /// Layout with no usable photo: only the load and retake buttons and the no-photo message
        /// are visible.
        /// </summary>
        private void ResetInterfaceToLodePage()
        {

            btnLoad.Visibility = Visibility.Visible;
            btnRetake.Visibility = Visibility.Visible;
            txbNoPhotoMessage.Visibility = Visibility.Visible;


            btnOkZhuan.Visibility = Visibility.Collapsed;
            btnOkFull.Visibility = Visibility.Collapsed;
            btnSave.Visibility = Visibility.Collapsed;
            btnShare.Visibility = Visibility.Collapsed;
            btnZhuan.Visibility = Visibility.Collapsed;

            svImgShow.Visibility = Visibility.Collapsed;
            imgOk.Visibility = Visibility.Collapsed;
            svMarkType.Visibility = Visibility.Collapsed;
            txbGridImgTech.Visibility = Visibility.Collapsed;
            gridImgTech.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Marking stage: the captured image, the mark buttons, and save, share and retake are
        /// visible; the preview and rotate controls are hidden.
        /// </summary>
        private void ResetInterfaceToReady()
        {
            btnSave.Visibility = Visibility.Visible;
            btnShare.Visibility = Visibility.Visible;
            btnRetake.Visibility = Visibility.Visible;

            svMarkType.Visibility = Visibility.Visible;

            imgOk.Visibility = Visibility.Visible;


            svImgShow.Visibility = Visibility.Collapsed;
            btnZhuan.Visibility = Visibility.Collapsed;
            btnOkZhuan.Visibility = Visibility.Collapsed;
            btnOkFull.Visibility = Visibility.Collapsed;



            btnLoad.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Preview stage: the scrollable image with the rotate and confirm buttons is visible; the
        /// marking and saving controls are hidden.
        /// </summary>
        private void ResetInterfaceToLoad()
        {
            btnZhuan.Visibility = Visibility.Visible;
            btnOkZhuan.Visibility = Visibility.Visible;
            btnOkFull.Visibility = Visibility.Visible;
            svImgShow.Visibility = Visibility.Visible;

            imgOk.Visibility = Visibility.Collapsed;
            svMarkType.Visibility = Visibility.Collapsed;
            btnLoad.Visibility = Visibility.Collapsed;

            btnSave.Visibility = Visibility.Collapsed;
            btnRetake.Visibility = Visibility.Collapsed;
            btnShare.Visibility = Visibility.Collapsed;
            txbNoPhotoMessage.Visibility = Visibility.Collapsed;
        }



        /// <summary>
        /// Builds the toast now but queues Show on the dispatcher, so the toast appears after the
        /// current UI work has finished.
        /// </summary>
        private void ShowToastPrompt(string strTitle, String strMessage)
        {

            ToastPrompt tp = new ToastPrompt();
            tp.Title = strTitle;
            tp.Message = strMessage;
            Dispatcher.BeginInvoke(() => tp.Show());
        }



        private void ToastPromptWithNetwork()
        {

            ShowToastPrompt("提示", "请您耐心等待操作完成，速度与您的网络有关");
        }


        private void ApplicationBarMenuItem_About_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/HuaYin;component/About_Talk.xaml", UriKind.Relative));
        }

        private void ApplicationBarMenuItem_Setting_Click(object sender, EventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/HuaYin;component/Settings.xaml", UriKind.Relative));
        }


        /// <summary>
        /// Clears any mark and returns to the preview layout before opening the camera; the new
        /// photo arrives through cameraCaptureTask_Completed.
        /// </summary>
        private void btnRetake_Click(object sender, RoutedEventArgs e)
        {
            ClearGrid();

            ResetInterfaceToLoad();

            cameraCaptureTask.Show();
        }

        /// <summary>
        /// Renders the marked image to the isolated file "tmpShareImg" with the same arguments as
        /// saving. The share page is opened only when that write succeeds.
        /// </summary>
        private void btnShare_Click(object sender, RoutedEventArgs e)
        {
            gridImgTech.Visibility = Visibility.Collapsed;
            WriteableBitmap wb = new WriteableBitmap(gridImg, null);



            if (IsolatedHelper.SavePhotoToIsolated("tmpShareImg", wb, 440, 440, 100))
            {
                this.NavigationService.Navigate(new Uri("/HuaYin;component/Share.xaml", UriKind.Relative));
            }
            else
            {
                MessageBox.Show("临时文件存储失败，无法分享！");
            }





        }

        /// <summary>
        /// The chooser's result goes to the shared completion handler. Because the sender is not
        /// the camera task, no camera-roll copy is made.
        /// </summary>
        private void btnLoad_Click(object sender, RoutedEventArgs e)
        {
            photoChooserTask.Show();
        }


        /// <summary>
        /// Replaces the app bar buttons with reselect and retake. Clearing first keeps repeated
        /// loads from adding duplicates.
        /// </summary>
        private void addRetakeAndLoadAppBarBtn()
        {
            ApplicationBar.Buttons.Clear();
            ApplicationBarIconButton appBarBtnReload = new ApplicationBarIconButton();
            appBarBtnReload.IconUri = new Uri("/Images/reload.png", UriKind.Relative);
            appBarBtnReload.Text = "重新选择";
            appBarBtnReload.Click += new EventHandler(appBarBtnReload_Click);

            ApplicationBarIconButton appBarBtnRecam = new ApplicationBarIconButton();
            appBarBtnRecam.IconUri = new Uri("/Images/camera.png", UriKind.Relative);
            appBarBtnRecam.Text = "重新拍摄";
            appBarBtnRecam.Click += new EventHandler(appBarBtnRecam_Click);


            ApplicationBar.Mode = ApplicationBarMode.Default;
            ApplicationBar.Buttons.Add(appBarBtnReload);
            ApplicationBar.Buttons.Add(appBarBtnRecam);
        }

        private void appBarBtnRecam_Click(object sender, EventArgs e)
        {
            btnRetake_Click(sender, null);
        }

        private void appBarBtnReload_Click(object sender, EventArgs e)
        {
            btnLoad_Click(sender, null);
        }

        /// <summary>
        /// Used once the preview is confirmed: the buttons go away and the bar is minimized.
        /// </summary>
        private void removeRetakeAndLoadAppBarBtn()
        {

            ApplicationBar.Buttons.Clear();
            ApplicationBar.Mode = ApplicationBarMode.Minimized;
        }


        /// <summary>
        /// Places and adds the mini-bar parts prepared by MarkWeatherMiniBar: at y ≈ 0 when rbFirst
        /// is checked, otherwise at y ≈ 405. The icon is at x = 210 and the weather text at x =
        /// 245, right after the 30-pixel icon.
        /// </summary>
        private void btnRadioOk_Click(object sender, RoutedEventArgs e)
        {

            if (Convert.ToBoolean(rbFirst.IsChecked))
            {
                rect.Margin = new Thickness(0, 0, 0, 0);
                txbLocation.Margin = new Thickness(10, 2, 0, 0);
                txbTime.Margin = new Thickness(0, 2, 10, 0);

                imgMark.Margin = new Thickness(210, 1, 0, 0);
                txbWeather.Margin = new Thickness(245, 2, 0, 0);

            }
            else
            {
                rect.Margin = new Thickness(0, 405, 0, 0);
                txbLocation.Margin = new Thickness(10, 407, 0, 0);
                txbTime.Margin = new Thickness(0, 407, 10, 0);

                imgMark.Margin = new Thickness(210, 406, 0, 0);
                txbWeather.Margin = new Thickness(245, 407, 0, 0);

            }

            // Adding happens here rather than in MarkWeatherMiniBar, so cancelling the chooser
            // leaves the photo unmarked.
            gridImg.Children.Add(rect);
            gridImg.Children.Add(txbLocation);
            gridImg.Children.Add(txbTime);

            gridImg.Children.Add(imgMark);
            gridImg.Children.Add(txbWeather);

            spRadio.Visibility = Visibility.Collapsed;
        }


        private void btnRadioCancel_Click(object sender, RoutedEventArgs e)
        {
            spRadio.Visibility = Visibility.Collapsed;

        }




        /// <summary>
        /// When the marker file "First_v0900" is missing, deletes the hint markers "0" and "1" and
        /// the older marker, then creates "First_v0900". Both hints then show again once.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (!IsolatedHelper.HaveFile("First_v0900"))
            {
                if (IsolatedHelper.HaveFile("0"))
                    IsolatedHelper.DeleteFile("0");
                if (IsolatedHelper.HaveFile("1"))
                    IsolatedHelper.DeleteFile("1");
                if (IsolatedHelper.HaveFile("First_v0811"))
                    IsolatedHelper.DeleteFile("First_v0811");
                IsolatedHelper.CreateFileToIsolated("First_v0900");
            }
            



        }

        /// <summary>
        /// Opens full-view mode with current weather data. App.wb must hold an image, which is
        /// normally set when a photo loads. The weather lookup and navigation run through
        /// SwitchToWeatherMark with the name "fullModel".
        /// </summary>
        private void btnOkFull_Click(object sender, RoutedEventArgs e)
        {


            customIndeterminateProgressBar.Visibility = Visibility.Visible;

            if (App.wb != null)
            { 
                SwitchToWeatherMark("fullModel");
            }
            else
            {
                MessageBox.Show("图片载入失败，请重试。");
                customIndeterminateProgressBar.Visibility = Visibility.Collapsed;
            }
        }


    }
}
