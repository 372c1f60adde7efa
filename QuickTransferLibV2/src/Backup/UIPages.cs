/*
 * Turns each UIPages value into a page under /Views by stripping the "Page_" prefix, so
 * Page_SendPage opens /Views/SendPage.xaml. Renaming a member changes its page path.
 */
using System;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Backup
{
    /// <summary>
    /// 应用程序的页面，页面文件为 /Views/枚举名去掉"Page_".xaml
    /// </summary>
    public enum UIPages
    {
        Page_SendPage,
        Page_LogonAndregisterPage,
    }

    /// <summary>
    /// 主页面的导航
    /// </summary>
    public class PageNavigationTool
    {
        public void NavigateTo(UIPages page, bool bNewPage)
        {
            HelperUIElement.TryNavigateToPage(new Uri("/Views/" + page.ToString().Substring("Page_".Length) + ".xaml", UriKind.Relative));
        }
    }
}
