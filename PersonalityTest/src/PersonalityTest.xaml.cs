/*
 * Defines the Test record that the quiz page is built from, and the application object that starts
 * the phone app. The App constructor hooks the unhandled-exception handler, loads the application
 * XAML, then builds the root frame. The frame becomes the visible root only after its first
 * navigation completes, so the splash screen stays up until the first page is ready. When a
 * debugger is attached, failures break into it and the frame-rate counter is shown.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace PersonalityTest
{
    /// <summary>
    /// One quiz question: its text and a map from each option's score to the option's text.
    /// </summary>
    public class Test
    {
        public string question { get; set; }
        /// <summary>
        /// Keys are the scores the quiz page adds up, so within a question they must be distinct;
        /// they also serve to identify the chosen option.
        /// </summary>
        public Dictionary<int, string> answer { get; set; }
    }
    public partial class App : Application
    {
        /// <summary>
        /// Frame that hosts all pages; it is created in InitializePhoneApplication and assigned to
        /// RootVisual on the first navigation.
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// Guards InitializePhoneApplication so the frame and its handlers are created only once.
        /// </summary>
        private bool phoneApplicationInitialized = false;

        // 构造函数
        public App()
        {
            // 全局处理未捕获的异常。
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 在调试模式下显示图形分析信息。
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 显示在每一帧上对当前帧速率值进行计数的可视化内容。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;

                // 禁用用户空闲检测，因为应用程序在调试过程中处于 
                // 激活状态
                // 警告: 仅适用于调试模式。  禁用用户空闲检测后，
                // 没有处于激活状态的应用程序时，手机
                // 用户将无法阻止手机进入锁定状态。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }

        }


        // 代码在启动应用程序(例如从“开始”屏幕)时执行
        // 此代码在激活应用程序(切换回前台)时不执行
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 代码在激活应用程序(切换到前台)时执行
        // 此代码在启动应用程序时不执行
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
        }

        // 代码在应用程序停用(发送到后台)时执行
        // 此代码在应用程序关闭时不执行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 代码在应用程序关闭时执行(例如，用户点击“返回”)
        // 此代码在停用应用程序时不执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航失败时执行的代码
        private void RootFrame_NavigationFailed(object sender, System.Windows.Navigation.NavigationFailedEventArgs e)
        {
            // Acts only under a debugger; otherwise this handler does nothing with the failed
            // navigation.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 导航已失败；强行进入调试器
                System.Diagnostics.Debugger.Break();
            }
        }

        // 出现未处理的异常时执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            // This handler does not set e.Handled, so the exception stays unhandled whether or not
            // a debugger is attached.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // 出现未处理的异常；强行进入调试器
                System.Diagnostics.Debugger.Break();
            }
        }

        #region 电话应用程序初始化

        // 避免双重初始化
        private void InitializePhoneApplication()
        {
            if (phoneApplicationInitialized)
                return;

            // 创建框架但先不将它设置为 RootVisual；这允许启动屏幕保持活动状态，
            // 直至准备就绪并呈现。
            RootFrame = new PhoneApplicationFrame();
            // Navigated fires once the first page has loaded; CompleteInitializePhoneApplication
            // then shows the frame and unsubscribes itself.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航失败
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保此操作仅发生一次
            phoneApplicationInitialized = true;
        }

        // 请勿向此函数添加任何其他代码
        // 用户等待显示应用程序的首页
        private void CompleteInitializePhoneApplication(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            // 将设置 RootVisual 以允许应用程序呈现。
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 移除此处理程序，因为它不再需要
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
