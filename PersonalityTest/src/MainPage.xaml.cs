/*
 * Start page of the app: tapping the start text opens the first quiz page by relative URI, and
 * tapping the "more" text only shows a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace PersonalityTest
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            // Loads MainPage.xaml and binds the named fields such as lsbMain; it must run before
            // any of them is used.
            InitializeComponent();
        }

        //开始测试
        private void TextBlock_Tap_Test_1(object sender, GestureEventArgs e)
        {
            //start test -1
            this.NavigationService.Navigate(new Uri("/test-1.xaml", UriKind.Relative));
        }
        /// <summary>
        /// 更多测试提示
        /// </summary>
        private void TextBlock_Tap_More(object sender, GestureEventArgs e)
        {
            MessageBox.Show("更多的测试请关注最新版本！");
        }
    }
}
