using System.Net.Sockets;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Xml.Serialization;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Database;
using Coding4Fun.Phone.Controls;

namespace QuickTransferLibV2.Logs
{
    public enum LOGGER_LEVEL
    {
        /// <summary>
        /// 默认级别
        /// </summary>
        DEFAULT,
        /// <summary>
        /// 错误级别
        /// </summary>
        ERROR,
        /// <summary>
        /// 警告级别
        /// </summary>
        WARRING,
        /// <summary>
        /// 消息级别
        /// </summary>
        INFORMATION,
        /// <summary>
        /// 调试级别
        /// </summary>
        DEBUG,
        /// <summary>
        /// 发行状态
        /// </summary>
        RELEASE,
        /// <summary>
        /// 异常级别
        /// </summary>
        EXCEPTION
    }
}
