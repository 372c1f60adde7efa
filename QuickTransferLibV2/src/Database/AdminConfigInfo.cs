/*
 * Defines a LINQ to SQL row of administrator settings, a bindable view model that holds one such
 * row, and a helper that builds a default row. LoadAdminConfigInfoFromDatabase reads the
 * tab_ConfigInfo table and uses the first row it returns. If the table is empty, it calls
 * HelperAdminConfigInfo.CreateAdminConfigInfo, which fills in fixed defaults and inserts the new
 * row before returning it. UpdateCurrentLogoned is separate from this flow: it records the user
 * name both in a static field and in application settings.
 */
using System;
using System.Linq;
using System.Data.Linq.Mapping;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.IsolatedStorage;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// 管理员的控制设定项目
    /// </summary>
    [Table(Name = "AdminConfigInfo")]
    public class AdminConfigInfo
    {
        /// <summary>
        /// The database generates the identity value, and AutoSync.OnInsert copies it back after
        /// the insert, so a newly built row has AutoId 0 until it has been inserted.
        /// </summary>
        [Column(DbType = "INT NOT NULL Identity",
            IsPrimaryKey = true,
            IsDbGenerated = true,
            CanBeNull = false,
            AutoSync = AutoSync.OnInsert)]
        public int AutoId { get; set; }
        /// <summary>
        /// IsVersion marks this as the row-version column that LINQ to SQL checks during updates to
        /// detect concurrent changes.
        /// </summary>
        [Column(IsVersion = true)]
        public System.Data.Linq.Binary VersionInfo { get; set; }


        /// <summary>
        /// Http连接超时毫秒数
        /// </summary>
        [Column(CanBeNull = false)]
        public Int32 HttpTimeOutOfMS { get; set; }

        /// <summary>
        /// Http重试次数
        /// </summary>
        [Column(CanBeNull = false)]
        public Int32 HttpRetryTimes { get; set; }

        /// <summary>
        /// 最大的同时下载上传线程
        /// </summary>
        [Column(CanBeNull = false)]
        public Int32 MaxTransferThread { get; set; }

        /// <summary>
        /// 更新这个数据库所在的版本
        /// </summary>
        [Column(DbType = "NVarChar(64)", CanBeNull = false)]
        public string CreateVersion { get; set; }

        /// <summary>
        /// 验证码的长度
        /// </summary>
        [Column(CanBeNull = false)]
        public Int32 VerifyCodeLength { get; set; }

        /// <summary>
        /// 验证码的有效周期
        /// </summary>
        [Column(CanBeNull = false)]
        public Int32 VerifyCodePeriod { get; set; }

        /// <summary>
        /// 国家的语言
        /// </summary>
        [Column(DbType = "Int", CanBeNull = false)]
        public LanguageLocation CountryLanguage { get; set; }

        /// <summary>
        /// 安全密钥
        /// </summary>
        [Column(DbType = "NVarChar(64)", CanBeNull = false)]
        public string SecurityKey { get; set; }
    }


    /// <summary>
    /// Exposes the settings row to data binding, and the AllAdminConfigInfo setter raises
    /// PropertyChanged so bound views refresh whenever a row is loaded or created.
    /// </summary>
    public class AdminConfigInfoViewModel : SyncInteraction, INotifyPropertyChanged
    {
        #region 委托时间的定义
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// The database context is taken from DatabaseContent.GlobalDatabaseInstance when the view
        /// model is constructed.
        /// </summary>
        private DatabaseContent m_DatabaseContent = DatabaseContent.GlobalDatabaseInstance;

        #region 定义属性通知

        #region 定义全局性配置
        private AdminConfigInfo m_AllAdminConfigInfo;
        public AdminConfigInfo AllAdminConfigInfo
        {
            get { return m_AllAdminConfigInfo; }
            set
            {
                m_AllAdminConfigInfo = value;
                NotifyPropertyChanged("AllAdminConfigInfo");
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// 从数据库中读取管理员配置
        /// </summary>
        public void LoadAdminConfigInfoFromDatabase()
        {
            #region 获取所有的项目
            this.BeginInteraction();
            var allConfigItems = from AdminConfigInfo config in this.m_DatabaseContent.tab_ConfigInfo select config;
            // ToList runs the deferred query here, so the database is read between
            // BeginInteraction and EndInteraction rather than later.
            List<AdminConfigInfo> allShareItems = allConfigItems.ToList();
            this.EndInteraction();
            #endregion

            #region 如果数据库中没有管理员的配置的话，那么久常见一个默认的配置
            // When no settings row exists, the helper both builds the defaults and inserts them,
            // so the caller gets a usable object in either case.
            if (allShareItems.Count <= 0)
            {
                AllAdminConfigInfo = HelperAdminConfigInfo.CreateAdminConfigInfo();
            }
            else
            {
                // If several rows exist, only the first one returned is used, and the query
                // specifies no ordering.
                AllAdminConfigInfo = allShareItems.First();
            }
            #endregion
        }

        /// <summary>
        /// Sets the static VariableParam.m_LogonUser for the running session and saves the same
        /// name under the LastLogonUser settings key so it can be read again later.
        /// </summary>
        public void UpdateCurrentLogoned(string userName)
        {
            VariableParam.m_LogonUser = userName;
            HelperAppSetting.SaveSetting<string>(AppSettingKeys.Key_LastLogonUser, userName);
        }
    }


    #region 关于管理员信息的帮助类
    public class HelperAdminConfigInfo
    {
        /// <summary>
        /// 创建管理员Admin帮助类
        /// </summary>
        /// <returns>返回创建之后的管理员类</returns>
        internal static AdminConfigInfo CreateAdminConfigInfo()
        {
            #region 对管理员信息进行初始化

            // Fills in defaults: a 5000 ms HTTP timeout, 3 retries, 10 transfer threads, a
            // 4-character verify code that lasts 60, and the application's current version.
            AdminConfigInfo adminConfig = new AdminConfigInfo();
            #region 更新这个数据库所在的版本
            adminConfig.CreateVersion = HelperDevice.GetApplicationVersion();
            #endregion

            #region Http连接超时毫秒数
            adminConfig.HttpTimeOutOfMS = 5000;
            #endregion

            #region Http重试次数
            adminConfig.HttpRetryTimes = 3;
            #endregion

            #region Http同步下载上传操作最大线程数
            adminConfig.MaxTransferThread = 10;
            #endregion

            #region 验证码的长度
            adminConfig.VerifyCodeLength = 4;
            #endregion

            #region 验证码的有效周期
            adminConfig.VerifyCodePeriod = 60;
            #endregion

            #region 安全密钥
            adminConfig.SecurityKey = "{SECURITY-KEY-PLACEHOLDER}";
            #endregion

            #region 向数据库中插入记录
            // The row is inserted through GlobalConfigInstance.m_DatabaseContent, and the same
            // instance is returned to the caller.
            DatabaseContent.Insert(adminConfig,
                GlobalConfigInstance.m_DatabaseContent.tab_ConfigInfo, true);
            #endregion

            #endregion

            return adminConfig;
        }
    }
    #endregion
}
