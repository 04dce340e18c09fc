/*
 * Shows the photo held in App.wb and lets the user zoom it, rotate it, stamp captions onto it, and
 * save or share it. The constructor copies App.wb into _bmp, and Loaded fills li and wi from the
 * navigation query string. Each stamping method stacks the current _bmp under new text and icons,
 * renders that tree to a fresh JPEG-backed bitmap, and stores the result back in _bmp. Because of
 * this, captions pile up until Reset reloads App.wb. Save and share both write _bmp to isolated
 * storage first and continue only if that write succeeds.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.IO;
using System.Windows.Controls.Primitives;

namespace HuaYin
{
    public partial class FullView : PhoneApplicationPage
    {
        /// <summary>
        /// Gets its city and district from the query string in Loaded. The caption methods read it
        /// through GetFullLocationName or GetMinimumLocation.
        /// </summary>
        private LocationInfo li;
        /// <summary>
        /// Holds the temperature, weather text and weather id from the query string. Only
        /// MarkWeatherT_1 reads it.
        /// </summary>
        private WeatherInfo wi;
        /// <summary>
        /// The current working image. Every caption method, TurnRight and Reset replace or reload
        /// it, so each edit applies to the result of the previous one.
        /// </summary>
        private BitmapImage _bmp;
        public FullView()
        {
            InitializeComponent();
            li = new LocationInfo();
            wi = new WeatherInfo();

            // Encoding App.wb to a quality-100 JPEG and decoding it into _bmp gives the page its
            // own bitmap. Later edits to _bmp therefore leave App.wb unchanged, which is what lets
            // Reset go back to it.
            _bmp = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                App.wb.SaveJpeg(stream, App.wb.PixelWidth, App.wb.PixelHeight, 0, 100);
                _bmp.SetSource(stream);
            }
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            //从QueryString里获取所需参数
            try
            {
                // A missing key raises an exception and lands in the catch. A number that fails to
                // parse does the same. Any fields assigned before the failing key keep their
                // values.
                li.cityName = NavigationContext.QueryString["city"];
                li.district = NavigationContext.QueryString["district"];
                wi.Temp = double.Parse(NavigationContext.QueryString["kTemp"]);
                wi.weather = NavigationContext.QueryString["weather"];
                wi.weatherContent = NavigationContext.QueryString["weatherContent"];
                wi.weatherId = int.Parse(NavigationContext.QueryString["weatherId"]);
            }
            catch
            {
                MessageBox.Show("错误的访问方式，参数没有被传递！");
                // GoBack only requests navigation. The image source and animation lines after the
                // catch still run.
                this.NavigationService.GoBack();
                
            }

            //设置图片显示源
            imgShow.Source = _bmp;

            //落款显示条动画
            sbRBottom.Begin();
           
        }

        //缩放控制
        private void svRoot_DoubleTap(object sender, GestureEventArgs e)
        {
            // Stretch.None means the image is currently at its pixel size inside the scroll
            // viewer, so a double tap fits it into 450x710. Otherwise the tap switches back to the
            // bitmap's own pixel size. ResetImageShow uses the same 450x710 fit values.
            if (imgShow.Stretch == Stretch.None)
            {
                imgShow.Width = 450;
                imgShow.Height = 710;
                imgShow.Stretch = Stretch.Uniform;
            }
            else
            {
                imgShow.Width = _bmp.PixelWidth;
                imgShow.Height = _bmp.PixelHeight;
                imgShow.Stretch = Stretch.None;
            }
        }

        //落款显示条控制
        private void rBottom_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //播放隐藏动画
            sbRBottom.Begin();

            // A height of exactly 1 is treated as the collapsed options panel and starts the show
            // animation. Any other height starts the hide animation.
            if (svMark.Height == 1)
            {
                //显示选项
                sbMarkShow.Begin();
            }
            else
            {
                //隐藏选项
                sbMarkHidden.Begin();
            }
        }

        //操作选项
        private void spMark_Tap(object sender, GestureEventArgs e)
        {
            // The cast throws if the sender is not a StackPanel. A panel whose name is not listed
            // below does nothing.
            StackPanel SP = (StackPanel)sender;

            switch (SP.Name)
            {
                case "spM_reset"://还原
                    Reset();break;
                case "spM_zhuan"://翻转
                    TurnRight();break;
                case "spM_loc_1"://仅显示位置T_1
                    MarkLocationT_1(); break;
                case "spM_hi"://问候
                    MarkHi(); break;
                case "spM_Travel"://外出旅行
                    MarkTravel(); break;
                case "spM_wea_1"://仅显示天气T_1
                    MarkWeatherT_1(); break;
                case "spM_save"://保存
                    SaveTo(); break;
                case "spM_share"://分享
                    ShareTo(); break;
            }
        }


        //旅行选项
        private void MarkTravel()
        {
            //显示要填写信息的向导
            gTravelOptions.Visibility = System.Windows.Visibility.Visible;
        }

        //选项FINISH
        private void cvTravelOk_Tap(object sender, GestureEventArgs e)
        {
            //隐藏旅行描述输入框
            gTravelOptions.Visibility = System.Windows.Visibility.Collapsed;

            //添加元素到画布里
            Canvas cv = new Canvas();
            // The canvas is sized to the bitmap so the rendered result keeps the photo's pixel
            // dimensions.
            cv.Width = _bmp.PixelWidth;
            cv.Height = _bmp.PixelHeight;
            Image img = new Image();
            img.Source = _bmp;
            Grid g = new Grid();
            g.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            g.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            // Example for a 1000x800 bitmap: the top margin is 800-160=640 and the left margin is
            // 40. The font size uses the smaller side, so 800*0.085=68. The icon width is
            // (68+6.8+34)*0.8=87.04.
            int txtMaginTop = _bmp.PixelHeight - Convert.ToInt32(_bmp.PixelHeight * 0.2);
            int txtMaginLeft = Convert.ToInt32(_bmp.PixelWidth * 0.04);
            //文字大小
            double fontsize = _bmp.PixelHeight > _bmp.PixelWidth ? ( _bmp.PixelWidth * 0.085) : (_bmp.PixelHeight * 0.085);
            //图片大小
            double transportationWidth = (fontsize + fontsize * 0.1 + fontsize * 0.5)*0.8;
            Image transportation = new Image()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = transportationWidth
            };
            // Each check is independent, so if several buttons were checked the last match would
            // win. If none is checked, Source stays null and no icon is drawn. Casting IsChecked
            // to bool throws if it is null.
            if ((bool)rbTravelWayCar.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/car.png", UriKind.RelativeOrAbsolute));
            }
            if ((bool)rbTravelWayTrain.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/train.png", UriKind.RelativeOrAbsolute));
            }
            if ((bool)rbTravelWayCRH.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/CRH.png", UriKind.RelativeOrAbsolute));
            }
            if ((bool)rbTravelWayBus.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/bus.png", UriKind.RelativeOrAbsolute));
            }
            if ((bool)rbTravelWayAirplane.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/airplane.png", UriKind.RelativeOrAbsolute));
            }
            if ((bool)rbTravelWayShip.IsChecked)
            {
                transportation.Source = new BitmapImage(new Uri("/Images/Transportation/ship.png", UriKind.RelativeOrAbsolute));
            }
            //图片位置
            transportation.Margin = new Thickness(txtMaginLeft, (txtMaginTop) + (transportationWidth / 0.8) * 0.15, 0, 0);

            //标题
            TextBlock txtTitle = new TextBlock();
            txtTitle.Foreground = new SolidColorBrush(Colors.White);
            txtTitle.FontWeight = FontWeights.Bold;
            // With the 1000x800 example the title starts at 72+87.04=159.04. The subtitle below
            // starts at 80+87.04=167.04.
            txtTitle.Margin = new Thickness(txtMaginLeft*1.8 + transportationWidth, txtMaginTop, 0, 0);
            txtTitle.FontSize = fontsize;
            // If no state button is checked, the title text stays empty. The shadow copy below
            // inherits that empty text.
            if ((bool)rbTravelStateBegin.IsChecked)
            {
                if (string.IsNullOrWhiteSpace(tbDestination.Text))
                    txtTitle.Text = string.Format("{0}﹡启程", li.GetFullLocationName);
                else
                    txtTitle.Text = string.Format("{0}启程﹡前往{1}", li.GetFullLocationName, tbDestination.Text);
            }
            if ((bool)rbTravelStateOn.IsChecked)
            {
                if (string.IsNullOrWhiteSpace(tbDestination.Text))
                    txtTitle.Text = string.Format("途经﹡{0}", li.GetFullLocationName);
                else
                    txtTitle.Text = string.Format("{0}路上﹡途径{1}", tbDestination.Text, li.GetFullLocationName);
            }
            if ((bool)rbTravelStateEnd.IsChecked)
            {
                txtTitle.Text = string.Format("抵达﹡{0}", li.GetFullLocationName);
            }


            //副标题
            TextBlock txtSubtitle = new TextBlock();
            // Without a number the subtitle shows only the short date. With a number it shows the
            // number followed by the long date.
            if (string.IsNullOrWhiteSpace(tbNumber.Text))
                txtSubtitle.Text = string.Format("{0}", DateTime.Now.ToShortDateString());
            else
                txtSubtitle.Text = string.Format("{0} / {1}", tbNumber.Text, DateTime.Now.ToLongDateString());
            // The subtitle sits one title height plus a rounded 10% gap below the title top. In
            // the example that is 640+68+7=715.
            txtSubtitle.Margin = new Thickness(txtMaginLeft * 2 + transportationWidth, txtMaginTop + fontsize + Convert.ToInt32(fontsize * 0.1), 0, 0);
            txtSubtitle.Foreground = new SolidColorBrush(Colors.White);
            txtSubtitle.FontSize = fontsize * 0.5;


            //标题2
            TextBlock txtTitle2 = new TextBlock();
            txtTitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtTitle2.FontWeight = txtTitle.FontWeight;
            // This black copy is offset one pixel left and down so it reads as a shadow under the
            // white title.
            txtTitle2.Margin = new Thickness(txtTitle.Margin.Left - 1, txtTitle.Margin.Top + 1, 0, 0);
            txtTitle2.FontSize = txtTitle.FontSize;
            txtTitle2.Text = txtTitle.Text;

            //副标题2
            TextBlock txtSubtitle2 = new TextBlock();
            txtSubtitle2.Text = txtSubtitle.Text;
            txtSubtitle2.Margin = new Thickness(txtSubtitle.Margin.Left - 1, txtSubtitle.Margin.Top + 1, 0, 0);
            txtSubtitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtSubtitle2.FontSize = txtSubtitle.FontSize;

            //元素上屏
            g.Children.Add(img);
            g.Children.Add(transportation);
            g.Children.Add(txtTitle2);
            g.Children.Add(txtTitle);
            g.Children.Add(txtSubtitle2);
            g.Children.Add(txtSubtitle);
            cv.Children.Add(g);
            // Rendering replaces _bmp with the composite, so the next caption is drawn over this
            // one.
            _bmp = SetBitmapImageSource(cv);
            imgShow.Source = _bmp;
            
        }


        #region 操作选项的函数
        #region 问候

        //标记问候
        private void MarkHi()
        {
            // Sizing the grid to the bitmap keeps the rendered output at the photo's pixel size.
            Grid markGrid = new Grid() { Width = _bmp.PixelWidth, Height = _bmp.PixelHeight };//新的画布   

            Image img = new Image(); img.Source = _bmp;

            string iconPath;
            // GetHiIcon returns the greeting text and writes the icon's path to iconPath.
            string iconName = Helper.GetHiIcon(out iconPath);
            //大字 
            double marginHeigth_1 = _bmp.PixelHeight * 0.7;
            TextBlock txt_1 = new TextBlock();
            txt_1.Text = string.Format("{0}﹡{1}", iconName, li.GetMinimumLocation);
            txt_1.FontSize = _bmp.PixelHeight > _bmp.PixelWidth ? (_bmp.PixelWidth * 0.07) : (_bmp.PixelHeight * 0.07);
            txt_1.Foreground = new SolidColorBrush(Colors.White);
            // PixelWidth / 2 is integer division, so an odd width such as 1001 centers on 500.
            double marginWidth = (_bmp.PixelWidth / 2) - ((txt_1.Text.Length * txt_1.FontSize) / 2);
            Image img_q = new Image();
            img_q.Source = new BitmapImage(new Uri(iconPath, UriKind.Relative));
            img_q.Width = txt_1.FontSize * 1.5;
            // The icon is 1.5 times the font size (84 in the example) and is centered at
            // 500-42=458.
            double marginWidth_q = (_bmp.PixelWidth / 2) - (img_q.Width / 2);
            img_q.Margin = new Thickness(marginWidth_q, marginHeigth_1, 0, 0);//画布上元素的位置设置

            // The text starts 1.12 icon widths below the icon top: 560+94.08=654.08.
            txt_1.Margin = new Thickness(marginWidth, marginHeigth_1 + (img_q.Width * 1.12), 0, 0);//画布上元素的位置设置
     
            Image img_laci = new Image();
            img_laci.Source = new BitmapImage(new Uri("/Images/lace.png", UriKind.Relative));
            img_laci.Height = img_q.Width / 2;
            // The width is derived from the height by the fixed 1588:178 ratio. Width is never set
            // on this image, so the value is used only to center it. With a height of 42 the width
            // is about 374.7, giving a left margin of about 312.65.
            double img_laciWidth = (1588 * img_laci.Height) / 178;
            img_laci.Margin = new Thickness((_bmp.PixelWidth / 2) - (img_laciWidth / 2), txt_1.Margin.Top + img_laci.Height, 0, 0);

            //复制一份大字显示用来做阴影
            TextBlock txt_11 = new TextBlock();
            txt_11.Text = txt_1.Text;
            txt_11.FontSize = txt_1.FontSize;
            txt_11.Margin = new Thickness(txt_1.Margin.Left - 1, txt_1.Margin.Top + 1, 0, 0);   
            txt_11.Foreground = new SolidColorBrush(Colors.Black);


            // Insertion order sets the stacking: background, lace, icon, shadow text, then white
            // text on top.
            markGrid.Children.Add(img);//添加背景图
            markGrid.Children.Add(img_laci);//添加图标
            markGrid.Children.Add(img_q);//添加图标
            markGrid.Children.Add(txt_11);//添加阴影文字
            markGrid.Children.Add(txt_1);//添加文字

            _bmp = SetBitmapImageSource(markGrid);
            imgShow.Source = _bmp;//显示画布    
        }

        #endregion

        #region 天气简约风格1

        /// <summary>
        /// Draws the weather icon at the bottom left, with the full location as the title and the
        /// temperature and weather text as the subtitle. For a 1000x800 bitmap the font size rounds
        /// to 96, the icon width is (96+9.6+48)*0.8=122.88, and the block top is 800-200=600.
        /// </summary>
        private void MarkWeatherT_1()
        {
            Canvas cv = new Canvas();
            cv.Width = _bmp.PixelWidth;
            cv.Height = _bmp.PixelHeight;
            Image img = new Image();
            img.Source = _bmp;


            Grid g = new Grid();
            g.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            g.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            int txtMaginTop = _bmp.PixelHeight - Convert.ToInt32(_bmp.PixelHeight * 0.25);
            int txtMaginLeft = Convert.ToInt32(_bmp.PixelWidth * 0.04);
            //文字大小
            int fontsize = Convert.ToInt32(_bmp.PixelHeight > _bmp.PixelWidth ? (_bmp.PixelWidth * 0.12) : (_bmp.PixelHeight * 0.12));
            //天气图标大小
            double weatherSize = (fontsize + fontsize * 0.1 + fontsize * 0.5) * 0.8;
            //天气图标
            Image weatherIcon = new Image()
            {
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Top,
                Width = weatherSize,
                Source = new BitmapImage(new Uri(Helper.GetWeatherLarge(wi), UriKind.Relative)),
                Margin = new Thickness(txtMaginLeft, txtMaginTop + (weatherSize/0.8)*0.15, 0, 0)
            };

            //标题
            TextBlock txtTitle = new TextBlock();
            txtTitle.Foreground = new SolidColorBrush(Colors.White);
            txtTitle.FontWeight = FontWeights.Bold;
            // Text starts after the icon plus two left margins: 80+122.88=202.88 in the example.
            txtTitle.Margin = new Thickness(txtMaginLeft*2 + weatherSize, txtMaginTop, 0, 0);
            txtTitle.FontSize = fontsize;
            txtTitle.Text = li.GetFullLocationName;

            //副标题
            TextBlock txtSubtitle = new TextBlock();
            // The temperature uses default double formatting, so a parsed 23.5 prints as "23.5℃".
            txtSubtitle.Text = string.Format("{0}℃ / {1}", wi.Temp, wi.weatherContent);
            txtSubtitle.Margin = new Thickness(txtMaginLeft*2 + weatherSize, txtMaginTop + fontsize + Convert.ToInt32(fontsize*0.1), 0, 0);
            txtSubtitle.Foreground = new SolidColorBrush(Colors.White);
            txtSubtitle.FontSize = fontsize * 0.5;


            //标题2
            TextBlock txtTitle2 = new TextBlock();
            txtTitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtTitle2.FontWeight = txtTitle.FontWeight;
            txtTitle2.Margin = new Thickness(txtTitle.Margin.Left - 1, txtTitle.Margin.Top + 1, 0, 0);
            txtTitle2.FontSize = txtTitle.FontSize;
            txtTitle2.Text = txtTitle.Text;

            //副标题2
            TextBlock txtSubtitle2 = new TextBlock();
            txtSubtitle2.Text = txtSubtitle.Text;
            txtSubtitle2.Margin = new Thickness(txtSubtitle.Margin.Left - 1, txtSubtitle.Margin.Top + 1, 0, 0);
            txtSubtitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtSubtitle2.FontSize = txtSubtitle.FontSize;

            //元素上屏
            g.Children.Add(img);
            g.Children.Add(weatherIcon);
            g.Children.Add(txtTitle2);
            g.Children.Add(txtTitle);
            g.Children.Add(txtSubtitle2);
            g.Children.Add(txtSubtitle);
            cv.Children.Add(g);
            _bmp = SetBitmapImageSource(cv);
            imgShow.Source = _bmp;
        }

        #endregion

        #region 地点简约风格1

        /// <summary>
        /// Like MarkWeatherT_1 but with no icon. The title and subtitle are left-aligned at 4% of
        /// the width, 25% of the height above the bottom.
        /// </summary>
        private void MarkLocationT_1()
        {
            Canvas cv = new Canvas();
            cv.Width = _bmp.PixelWidth;
            cv.Height = _bmp.PixelHeight;
            Image img = new Image();
            img.Source = _bmp; 


            Grid g = new Grid();
            g.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            g.VerticalAlignment = System.Windows.VerticalAlignment.Top;

            TextBlock txtTitle = new TextBlock();
            txtTitle.Text = li.GetFullLocationName;
            txtTitle.Foreground = new SolidColorBrush(Colors.White);
            txtTitle.FontWeight = FontWeights.Bold;

            int txtMaginTop = _bmp.PixelHeight - Convert.ToInt32(_bmp.PixelHeight * 0.25);
            int txtMaginLeft = Convert.ToInt32(_bmp.PixelWidth * 0.04);
            int fontsize = Convert.ToInt32(_bmp.PixelHeight > _bmp.PixelWidth ? (_bmp.PixelWidth * 0.12) : (_bmp.PixelHeight * 0.12));
            // Writes only to debug output and has no effect on the layout.
            System.Diagnostics.Debug.WriteLine(string.Format("{0}, {1}, {2}", fontsize, (fontsize - 30), (fontsize + (fontsize - 30)).ToString()));
            txtTitle.Margin = new Thickness(txtMaginLeft, txtMaginTop, 0, 0);
            txtTitle.FontSize = fontsize;

            TextBlock txtSubtitle = new TextBlock();
            // The subtitle pairs the short date with the weekday text from Helper.
            txtSubtitle.Text = string.Format("{0} {1}", DateTime.Now.ToShortDateString(), Helper.GetDayOfWeekWithChinese());
            txtSubtitle.Margin = new Thickness(txtMaginLeft, txtMaginTop + fontsize + Convert.ToInt32(fontsize * 0.1), 0, 0);
            txtSubtitle.Foreground = new SolidColorBrush(Colors.White);
            txtSubtitle.FontSize = fontsize * 0.5;


            TextBlock txtSubtitle2 = new TextBlock();
            txtSubtitle2.Text = txtSubtitle.Text;
            txtSubtitle2.Margin = new Thickness(txtSubtitle.Margin.Left - 1, txtSubtitle.Margin.Top + 1, 0, 0);
            txtSubtitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtSubtitle2.FontSize = txtSubtitle.FontSize;

            TextBlock txtTitle2 = new TextBlock();
            txtTitle2.Text = txtTitle.Text;
            txtTitle2.Foreground = new SolidColorBrush(Colors.Black);
            txtTitle2.FontWeight = txtTitle.FontWeight;
            txtTitle2.FontSize = txtTitle.FontSize;
            txtTitle2.Margin = new Thickness(txtTitle.Margin.Left - 1, txtTitle.Margin.Top + 1, 0, 0);

            // Both black shadows are added before both white texts, so each white line covers its
            // shadow.
            g.Children.Add(img);
            g.Children.Add(txtTitle2);
            g.Children.Add(txtSubtitle2);
            g.Children.Add(txtTitle);
            g.Children.Add(txtSubtitle);

            cv.Children.Add(g);
            _bmp = SetBitmapImageSource(cv);
            imgShow.Source = _bmp;
        }
        #endregion
        #endregion

        #region BitmapImage 和uielement转换
        /// <summary>
        /// Renders any element tree into a new BitmapImage. Callers assign the result to _bmp.
        /// </summary>
        private BitmapImage SetBitmapImageSource(UIElement uielement)
        {
            BitmapImage imagesource = new BitmapImage();

            using (var fileStream = new MemoryStream())
            {
                // The element is rendered with no transform into a WriteableBitmap. It is then
                // encoded as a quality-100 JPEG and decoded again, so every caption step goes
                // through one more JPEG encode.
                WriteableBitmap map = new WriteableBitmap(uielement, null);
                map.SaveJpeg(fileStream, map.PixelWidth, map.PixelHeight, 0, 100);
                imagesource.SetSource(fileStream);
            }

            return imagesource;
        }  
        #endregion

        #region 操作选项的辅助函数
        //还原
        private void Reset()
        {
            // Reloads App.wb into the current _bmp object, which drops all captions and rotations
            // applied so far.
            using (var stream = new MemoryStream())
            {
                App.wb.SaveJpeg(stream, App.wb.PixelWidth, App.wb.PixelHeight, 0, 100);
                _bmp.SetSource(stream);
            }

            // Also returns the view to fit mode, so the next double tap switches to pixel size.
            ResetImageShow(_bmp);
        }

        //翻转90度
        private void TurnRight()
        {
            // The rotated bitmap is re-encoded into _bmp, so later captions are laid out on the
            // rotated orientation. Repeated taps keep adding 90 degrees.
            WriteableBitmap wb = new WriteableBitmap(_bmp);
            wb = wb.Rotate( 90);
            using (var stream = new MemoryStream())
            {
                wb.SaveJpeg(stream, wb.PixelWidth, wb.PixelHeight, 0, 100);
                _bmp.SetSource(stream);
            }

            ResetImageShow(_bmp);
            wb = null;
        }


        #region 辅助

        /// <summary>
        /// Puts the view back in fit mode with the given bitmap. The 450x710 values match the ones
        /// svRoot_DoubleTap uses.
        /// </summary>
        private void ResetImageShow(BitmapImage bmp)
        {
            imgShow.Width = 450;
            imgShow.Height = 710;
            imgShow.Stretch = Stretch.Uniform;

            imgShow.Source = bmp;
        }
        #endregion

        #endregion

        #region 按钮选项
        //保存
        private void SaveTo()
        {
            //获取系统时间
            DateTime dt = DateTime.Now;
            // The date parts are joined without padding and seconds are left out. Month 1 with day
            // 12 and month 11 with day 2 both produce "112", and saves within the same minute
            // differ only by millisecond.
            string fName = string.Format("huayin_img_f_{0}{1}{2}{3}{4}_{5}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Millisecond);

            // Uses a pixel copy of the current _bmp, which includes every caption and rotation
            // applied so far.
            WriteableBitmap myimg = new WriteableBitmap(_bmp);
            //先存入应用程序隔离存储
            if (IsolatedHelper.SavePhotoToIsolated("huayin_tmp", myimg, myimg.PixelWidth, myimg.PixelHeight, 100))
            {
                //保存到手机相册/电脑可以访问
                if (LibraryHelper.SavePhotoToLibrary("huayin_tmp", fName))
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
            myimg = null;
        }


        //分享
        private void ShareTo()
        {
            //先保存一下
            WriteableBitmap myimg = new WriteableBitmap(_bmp);
            //先存入应用程序隔离存储
            if (IsolatedHelper.SavePhotoToIsolated("tmpShareImg", myimg, myimg.PixelWidth, myimg.PixelHeight, 100))
            {
                myimg = null;
                // Opens Share.xaml in the HuaYin assembly. This happens only after the temporary
                // image was written successfully; otherwise the page stays and shows a message.
                this.NavigationService.Navigate(new Uri("/HuaYin;component/Share.xaml", UriKind.Relative));
            }
            else
            {
                myimg = null;
                MessageBox.Show("临时文件存储失败，无法分享！");
            }
        }
        #endregion
    }
}
