using System;
using System.Net;

namespace QuickTransferLibV2.Configs
{
    /// <summary>
    /// 关于库中文件夹位置的配置
    /// </summary>
    public class DirectoryConst
    {
        /// <summary>
        /// Log的文件夹
        /// </summary>
        public const String m_LogFileDir = @"/Logs";

        /// <summary>
        /// 数据库的文件夹
        /// </summary>
        public const String m_DatabaseDir = @"/Database";

        /// <summary>
        /// 临时下载文件的文件夹
        /// </summary>
        public const String m_TempDownloadDir = @"/Download";

        /// <summary>
        /// 上传发送的文件夹
        /// </summary>
        public const String m_SendImageDir = @"/SendImage";

        /// <summary>
        /// 下载文件的文件夹
        /// </summary>
        public const String m_ReceiveImageDir = @"/ReceiveImage";

        /// <summary>
        /// 下载的缩略图文件夹
        /// </summary>
        public const String m_ReceiveThumbDir = @"/ReceiveImage/Thumb";

        /// <summary>
        /// 文件表情的文件夹
        /// </summary>
        public const String m_FacesImageDir = @"/Faces";

        /// <summary>
        /// 缩略图的文件夹
        /// </summary>
        public const String m_FacesThumbDir = @"/Faces/Thumb";

        /// <summary>
        /// 缩略图的文件夹
        /// </summary>
        public const String m_ClubThumbDir = @"/Share/Thumb";

        /// <summary>
        /// Share图片的文件夹
        /// </summary>
        public const String m_ClubImageDir = @"/Share";

        /// <summary>
        /// 头像的文件夹
        /// </summary>
        public const String m_HeadIcon = @"/HeadIcon";
    }


    /// <summary>
    /// 关于应用程序中的Key配置项
    /// </summary>
    public class AppSettingKeys : DirectoryConst
    {
        /// <summary>
        /// 设置上次登陆的用户
        /// </summary>
        public const String Key_LastLogonUser = "LastLogonUser";

        /// <summary>
        /// 设置第一次启动的盖子
        /// </summary>
        public const String Key_FirstGuid = "FirstGuid";

    }

    /// <summary>
    /// 系统中所用的参数
    /// </summary>
    public class ParamConst : AppSettingKeys
    {
        #region 关于PC服务器的配置

        /// <summary>
        /// 测试手机号
        /// </summary>
        public const string TestPhoneNumber = @"10000000000";

        /// <summary>
        /// WP7.5的应用平台
        /// </summary>
        public const Int32 OS_WindowsPhone7_5 = 4;

        /// <summary>
        /// 协议的版本
        /// </summary>
        public const string ProtocolVersion = @"1.0";

        /// <summary>
        /// 服务器IP地址
        /// </summary>
        public const string ServerIpAddress = @"http://server.example";

        /// <summary>
        /// Http的Boundary
        /// </summary>
        public const string HttpBoundary = @"*****************************B44EFB158411";

        /// <summary>
        /// 短信的最大字数
        /// </summary>
        public const int MaxMessageChars = 70;

        /// <summary>
        /// 单次发送报文的最大用户数量
        /// </summary>
        public const int MaxMsgReceivers = 20;

        /// <summary>
        /// 发送图片时，压缩的最大宽度
        /// </summary>
        public const Int32 MaxImageWidth = 1024;

        /// <summary>
        /// 发送图片时，压缩的最大高度
        /// </summary>
        public const Int32 MaxImageHeigh = 768;

        /// <summary>
        /// 默认第一次启动或者是下拉刷新的话加载5条数据
        /// </summary>
        public const Int32 DefaultLoadItems = 5;

        /// <summary>
        /// 指定数据的版本
        /// </summary>
        public const Int32 DatabaseVersion = 1;

        #endregion
    }

    public class VariableParam : ParamConst
    {

        public VariableParam()
        {
            ;
        }


        public static String m_CertigierID = string.Empty;
        public static String m_LogonUser = string.Empty;

        /// <summary>
        /// 用于PUSHNOTIFY的地址
        /// </summary>
        public static String m_PushNotifyAddress = string.Empty;

        /// <summary>
        /// 在局域网内的IP地址
        /// </summary>
        public static String m_LocalIpAddress = string.Empty;

        /// <summary>
        /// 长连接的服务器
        /// </summary>
        public static IPEndPoint m_LongLinkServer = null;


        /// <summary>
        /// 用户切换语言的情况
        /// </summary>
        public static LanguageLocation m_LocationLanguage = LanguageLocation.zhCN;
    }
}
