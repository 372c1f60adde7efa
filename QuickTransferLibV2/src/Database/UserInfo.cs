/*
 * Maps one row of the UserInfo table for LINQ to SQL, with UserName as the primary key and an
 * extra index on it. Each mapped setter raises PropertyChanging before and PropertyChanged after
 * storing a value that differs from the current one, which lets a DataContext track edits.
 * Properties without a Column attribute live only in memory, and CertifierId reads and writes a
 * static field that every instance shares.
 */
using System;
using System.ComponentModel;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using Microsoft.Phone.Data.Linq.Mapping;

using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Database
{
    [Table(Name = "UserInfo")]
    [Index(Columns = "UserName")]
    public class UserInfo: INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the null check and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler) handler(this, new PropertyChangedEventArgs(propertyName));
        }//end of NotifyPropertyChanged

        public event PropertyChangingEventHandler PropertyChanging;
        private void NotifyPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler handler = PropertyChanging;
            if (null != handler) handler(this, new PropertyChangingEventArgs(propertyName));
        }//end of NotifyPropertyChanging

        /// <summary>
        /// Auto-generated identity column
        /// </summary>
        private int m_AutoId;

        /// <summary>
        /// The database assigns this identity, and AutoSync.OnInsert reads the generated number
        /// back into the object after the insert is submitted.
        /// </summary>
        [Column(IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int AutoId { get { return m_AutoId; } set { if (m_AutoId != value) { NotifyPropertyChanging("AutoId"); m_AutoId = value; NotifyPropertyChanged("AutoId"); } } }

        /// <summary>
        /// Version column aids update performance.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        /// <summary>
        /// This is a private wrapper over the version column. LINQ to SQL maps the field directly
        /// and compares its value on update, so a row changed elsewhere since it was loaded makes
        /// the submit report a change conflict.
        /// </summary>
        private Binary VersionInfo
        {
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        private string m_UserName;

        /// <summary>
        /// Primary key, capped at 32 characters and never null. LINQ to SQL rejects changing it
        /// once the entity is tracked, so set it before inserting.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "NVarChar(32)", CanBeNull = false)]
        public string UserName { get { return m_UserName; } set { if (m_UserName != value) { NotifyPropertyChanging("UserName"); m_UserName = value; NotifyPropertyChanged("UserName"); } } }

        private string m_Password;

        [Column(DbType = "NVarChar(256)")]
        public string Password { get { return m_Password; } set { if (m_Password != value) { NotifyPropertyChanging("Password"); m_Password = value; NotifyPropertyChanged("Password"); } } }

        private bool m_AutoLogon;

        /// <summary>
        /// The bool is stored in a non-null int column, so false and true are written as 0 and 1.
        /// </summary>
        [Column(DbType = "int", CanBeNull = false)]
        public bool AutoLogon { get { return m_AutoLogon; } set { if (m_AutoLogon != value) { NotifyPropertyChanging("AutoLogon"); m_AutoLogon = value; NotifyPropertyChanged("AutoLogon"); } } }

        private GuidSpritsStatus m_GuidSprits;

        /// <summary>
        /// No DbType is given, so LINQ to SQL infers the column type from the GuidSpritsStatus CLR
        /// type.
        /// </summary>
        [Column]
        public GuidSpritsStatus GuidSprits { get { return m_GuidSprits; } set { if (m_GuidSprits != value) { NotifyPropertyChanging("GuidSprits"); m_GuidSprits = value; NotifyPropertyChanged("GuidSprits"); } } }

        private string m_NikeName;

        [Column(DbType = "NVarChar(32)")]
        public string NikeName { get { return m_NikeName; } set { if (m_NikeName != value) { NotifyPropertyChanging("NikeName"); m_NikeName = value; NotifyPropertyChanged("NikeName"); } } }

        private string m_Location;

        [Column(DbType = "NVarChar(32)")]
        public string Location { get { return m_Location; } set { if (m_Location != value) { NotifyPropertyChanging("Location"); m_Location = value; NotifyPropertyChanged("Location"); } } }

        private string m_CustomIcon;

        /// <summary>
        /// Customer icon is actually a file path for user icon
        /// </summary>
        [Column(DbType = "NVarChar(256)")]
        public string CustomIcon { get { return m_CustomIcon; } set { if (m_CustomIcon != value) { NotifyPropertyChanging("CustomIcon"); m_CustomIcon = value; NotifyPropertyChanged("CustomIcon"); } } }

        private WeiBoBindStatus m_UserWeiboBindStatus;

        [Column(DbType = "Int")]
        public WeiBoBindStatus UserWeiboBindStatus { get { return m_UserWeiboBindStatus; } set { if (m_UserWeiboBindStatus != value) { NotifyPropertyChanging("UserWeiboBindStatus"); m_UserWeiboBindStatus = value; NotifyPropertyChanged("UserWeiboBindStatus"); } } }

        private PushNotifyStatus? m_PushNotifySwitch;

        /// <summary>
        /// Nullable, so the column can hold NULL, and the lifted != counts a switch between null
        /// and a value as a change.
        /// </summary>
        [Column(DbType = "Int")]
        public PushNotifyStatus? PushNotifySwitch { get { return m_PushNotifySwitch; } set { if (m_PushNotifySwitch != value) { NotifyPropertyChanging("PushNotifySwitch"); m_PushNotifySwitch = value; NotifyPropertyChanged("PushNotifySwitch"); } } }

        private string m_SinaKey;

        /// <summary>
        /// Each of these four key columns holds up to 128 characters and may be null.
        /// </summary>
        [Column(DbType = "NVarChar(128)")]
        public string SinaKey { get { return m_SinaKey; } set { if (m_SinaKey != value) { NotifyPropertyChanging("SinaKey"); m_SinaKey = value; NotifyPropertyChanged("SinaKey"); } } }

        private string m_TencentKey;

        [Column(DbType = "NVarChar(128)")]
        public string TencentKey { get { return m_TencentKey; } set { if (m_TencentKey != value) { NotifyPropertyChanging("TencentKey"); m_TencentKey = value; NotifyPropertyChanged("TencentKey"); } } }

        private string m_RenRenKey;

        [Column(DbType = "NVarChar(128)")]
        public string RenRenKey { get { return m_RenRenKey; } set { if (m_RenRenKey != value) { NotifyPropertyChanging("RenRenKey"); m_RenRenKey = value; NotifyPropertyChanged("RenRenKey"); } } }

        private string m_FacebookKey;
        [Column(DbType = "NVarChar(128)")]
        public string FacebookKey { get { return m_FacebookKey; } set { if (m_FacebookKey != value) { NotifyPropertyChanging("FacebookKey"); m_FacebookKey = value; NotifyPropertyChanged("FacebookKey"); } } }

        /// <summary>
        /// Dynamic
        /// </summary>
        public bool LogonStatus { get; set; }

        /// <summary>
        /// Like LogonStatus above, this, VerifyCode and UserIsRegister have no Column attribute, so
        /// they are never stored and raise no change events.
        /// </summary>
        public DateTime ExpireTime { get; set; }

        /// <summary>
        /// Forwards to a static field in VariableParam, so setting it on one UserInfo changes it
        /// for all instances. It raises no change event.
        /// </summary>
        public string CertifierId { get { return VariableParam.m_CertigierID; } set { VariableParam.m_CertigierID = value; } }

        public string VerifyCode { get; set; }

        /// <summary>
        /// Alias of Password: writes go through that setter, so notifications name "Password" and
        /// the value is persisted in the Password column.
        /// </summary>
        public string UserPassword { get { return Password; } set { Password = value; } }

        public bool UserIsRegister { get; set; }
    }
}
