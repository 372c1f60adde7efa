/*
 * Keeps the application's shared objects in static fields of one class: the database handle, the
 * admin, transfer, face, friend, logged-on user and message view models, a page navigation tool
 * and the per-application isolated storage. InitGlobalConfigInstance fills them in a fixed order,
 * loading several view models from the database. Until it runs, each view model getter returns
 * null. CreateDirectoryStruct makes sure the storage folders named by the inherited VariableParam
 * members exist.
 */
using System.IO.IsolatedStorage;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Push;

namespace QuickTransferLibV2.Configs
{
    public class GlobalConfigInstance : VariableParam
    {
        /// <summary>
        /// Public and writable, unlike the other fields; it is set to the shared database instance
        /// inside InitGlobalConfigInstance.
        /// </summary>
        public static DatabaseContent m_DatabaseContent = null;
        private static AdminConfigInfoViewModel m_AdminConfigViewModel = null;
        private static UserInfoViewModel m_LogonUserInfo = null;
        private static HttpTransferViewModel m_HttpTransferViewModel = null;
        private static FaceContentViewModel m_FaceViewModel = null;
        private static MessageSendViewModel m_SendMsgViewModel = null;
        private static MessageItemCollection m_MsgItemViewModel = null;
        private static FriendViewModel m_FriendViewModel = null;

        /// <summary>
        /// Created once when the class is first used, without waiting for InitGlobalConfigInstance.
        /// </summary>
        public static readonly QuickTransferLibV2.Backup.PageNavigationTool MainPageNavigationTool = new QuickTransferLibV2.Backup.PageNavigationTool();

        /// <summary>
        /// 登录过的账号(用户信息)
        /// </summary>
        public static UserInfoViewModel AccountHistoryViewModel
        {
            // Reads m_LogonUserInfo, so it returns the same object as LogonUserInfo.
            get { return m_LogonUserInfo; }
        }

        public static AdminConfigInfoViewModel AdminConfigViewModel
        {
            get
            {
                return m_AdminConfigViewModel;
            }
        }

        /// <summary>
        /// 用于记录登陆用户信息，应用程序全局静态变量
        /// </summary>
        public static UserInfoViewModel LogonUserInfo
        {
            get { return m_LogonUserInfo; }
        }

        /// <summary>
        /// 用于记录发送／接受配置信息，全局变量
        /// 发送时，这里保存发送配置，接收时，这里不写，发送时必然调用，接受有可能调用
        /// 如果参数传递，在页面之间传递是个问题。
        /// </summary>
        public static HttpTransferViewModel HttpTransferViewModel
        {
            get { return m_HttpTransferViewModel; }
        }

        /// <summary>
        /// 表情
        /// </summary>
        public static FaceContentViewModel FaceViewModel
        {
            get { return m_FaceViewModel; }
        }

        /// <summary>
        /// 发送消息时，不是每次都创建的实例类
        /// 因为很多时候，可以在界面上直接操作该类
        /// </summary>
        public static MessageSendViewModel SendMsgViewModel
        {
            get { return m_SendMsgViewModel; }
        }

        ///<summary>
        ///存储发送消息的List
        ///</summary>
        public static MessageItemCollection MsgItemViewModel
        {
            get { return m_MsgItemViewModel; }
        }

        /// <summary>
        /// 应用程序中朋友的列表显示
        /// 页面中的Controller类
        /// 主要的显示列表类，Model
        /// </summary>
        public static FriendViewModel FriendViewModel
        {
            get { return m_FriendViewModel; }
        }

        /// <summary>
        /// 在应用程序加载完毕图片之后加载
        /// </summary>
        public static readonly IsolatedStorageFile m_IsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication();


        /// <summary>
        /// A second call replaces every view model with a newly loaded instance, so references held
        /// elsewhere to the old objects no longer match what the getters return.
        /// </summary>
        public static void InitGlobalConfigInstance()
        {
            //InitLogger必须第一调用，因为Database中也使用Logger
            Logger.InitLogger();
            // Taken after the logger is ready and before any of the Load...FromDatabase calls
            // below.
            m_DatabaseContent = DatabaseContent.GlobalDatabaseInstance;

            // Each view model is constructed and then filled from the database before the next one
            // is created.
            m_AdminConfigViewModel = new AdminConfigInfoViewModel();
            m_AdminConfigViewModel.LoadAdminConfigInfoFromDatabase();

            m_HttpTransferViewModel = new HttpTransferViewModel();
            m_HttpTransferViewModel.LoadHttpTransferFromDatabase();

            m_FaceViewModel = new FaceContentViewModel();
            m_FaceViewModel.LoadFaceListFromDatabase();

            m_FriendViewModel = new FriendViewModel();
            m_FriendViewModel.LoadFriendListFromDatabase();

            // The user, outgoing message and message list objects are created empty; nothing is
            // loaded into them here.
            m_LogonUserInfo = new UserInfoViewModel();

            m_SendMsgViewModel = new MessageSendViewModel();
            
            m_MsgItemViewModel = new MessageItemCollection();
            
            HelperContacts.InitContacts();

            // Push registration runs last, after the contacts and every view model exist.
            PushNotify.RegisterPushNotifyServer();

        }

        /// <summary>
        /// Each folder is created only when DirectoryExists reports it missing, so repeated calls
        /// leave existing folders and their files in place.
        /// </summary>
        public static void CreateDirectoryStruct()
        {
            if (!m_IsolatedStorage.DirectoryExists(m_LogFileDir))
            {
                m_IsolatedStorage.CreateDirectory(m_LogFileDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_DatabaseDir))
            {
                m_IsolatedStorage.CreateDirectory(m_DatabaseDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_TempDownloadDir))
            {
                m_IsolatedStorage.CreateDirectory(m_TempDownloadDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_ReceiveThumbDir))
            {
                m_IsolatedStorage.CreateDirectory(m_ReceiveThumbDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_FacesThumbDir))
            {
                m_IsolatedStorage.CreateDirectory(m_FacesThumbDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_ClubThumbDir))
            {
                m_IsolatedStorage.CreateDirectory(m_ClubThumbDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_SendImageDir))
            {
                m_IsolatedStorage.CreateDirectory(m_SendImageDir);
            }
            if (!m_IsolatedStorage.DirectoryExists(m_HeadIcon))
            {
                m_IsolatedStorage.CreateDirectory(m_HeadIcon);
            }
        }
    }
}
