/*
 * Declares shared enums for settings such as guide display, language, message status, push
 * notification, device OS type and binding status.
 */
using System.Net.Sockets;
using System.Windows;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Xml.Serialization;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Internet;

namespace QuickTransferLibV2.Configs
{
    public enum GuidSpritsStatus
    {
        FirstPageGuidShowed = 1,
        FlipSendGuidShowed = 2,
    }
    public enum LanguageLocation
    {
        zhCN = 1,
        enUS = 2,
    }
    /// <summary>
    /// NewMessage is the status that NewMessageCount counts as unread. Values start at 1, so a zero
    /// value matches no member.
    /// </summary>
    public enum MessageStatus
    {
        NewMessage = 1,
        SendedMessage = 2,
        ReceivedMessage = 3,
        ReadedMessage = 4,
        FinishedMessage = 5
    }
    public enum PushNotifyStatus
    {
        Toast_Enable=1,
        Tile_Enable=2
    }

    public enum DEVICE_OS_TYPE
    {
        DEVICE_OS_WIN7PUSH = ParamConst.OS_WindowsPhone7_5,
    }

    /// <summary>
    /// The values are distinct powers of two, so several bindings can be combined in one integer
    /// with bitwise OR.
    /// </summary>
    public enum WeiBoBindStatus
    {
        Sian_Binded=1,
        Tentent_Binded=2,
        RenRen_Binded=4,
        Facebook_Binded=8
    }
}
