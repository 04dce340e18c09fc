using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace HuaYin
{
    public partial class App : Application
    {
        /// <summary>
        /// Created once by InitializePhoneApplication; it becomes RootVisual only after the first
        /// navigation completes.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // 全局的未捕获异常处理程序
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // Phone-specific 初始化
            InitializePhoneApplication();

            // 在调试过程中显示图形分析信息
            if (Debugger.IsAttached)
            {
                // 显示当前帧计数器
                Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用应用程序的空闲检测
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }

        // Code to execute when the application is launching (eg, from Start)
        // This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // Runs only on a fresh start, so the statics below are read back from isolated storage
            // then; on reactivation the values already in memory are kept.
            AppSettings settings = new AppSettings();
            locationReturn = settings.locationReturnSettings;
            weatherReturn = settings.weatherReturnSettings;
            App.ErrorMessage = settings.ErrorMessageSettings;
        }

        // Code to execute when the application is activated (brought to foreground)
        // This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // Code to execute when the application is deactivated (sent to background)
        // This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // Code to execute when the application is closing (eg, user hit Back)
        // This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // Code to execute if a navigation fails
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // A navigation has failed; break into the debugger
                Debugger.Break();
            }
        }

        // Code to execute on Unhandled Exceptions
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // Writes the current location, weather and error text so the next Launching can
            // restore them. Each setter saves only when AddOrUpdateValue reports a change.
            AppSettings settings = new AppSettings();
            settings.locationReturnSettings = locationReturn;
            settings.weatherReturnSettings = weatherReturn;
            settings.ErrorMessageSettings = App.ErrorMessage;

            // e.Handled is never set here, so the exception still ends the app after the values
            // are stored.
            if (Debugger.IsAttached)
            {
                // 出现未捕获异常; 转到调试器
                Debugger.Break();
            }
        }
        // 用于访问新浪微博的字符串
        public static string AccessToken {set;get;}
        public static string RefleshToken {set;get;}

        //获取位置和天气的字符串信息
        public static string locationReturn { set; get; }
        /// <summary>
        /// These live only for the process; they outlast it only through the write in
        /// Application_UnhandledException and the read in Application_Launching.
        /// </summary>
        public static string weatherReturn { set; get; }
        public static string ErrorMessage { set; get; }

        //全局变量
        public static WriteableBitmap wb { set; get; }

        #region Phone application initialization

        // 避免在初始化过程中重复初始化页面
        private bool phoneApplicationInitialized = false;

        // 请勿向此函数添加任何其他代码
        private void InitializePhoneApplication()
        {
            // Makes a second call a no-op, so the frame and its handlers are attached only once.
            if (phoneApplicationInitialized) return;

            // 创建框架但先不将它设置为 RootVisual；这允许初始
            // 屏幕保持活动状态，直到准备好呈现应用程序。
            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航失败
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保我们没有再次初始化
            phoneApplicationInitialized = true;
        }

        // 请勿向此函数添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 将 RootVisual 设置为允许在 XAML 中呈现应用程序的 PhoneApplicationFrame
            if (RootVisual != RootFrame) RootVisual = RootFrame;

            // 移除此处理程序，因为除非重新设置应用程序，否则不再需要它
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
