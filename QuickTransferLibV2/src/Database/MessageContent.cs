/*
 * Defines a LINQ to SQL entity for rows of the SendMessage table, a comparer for comma-separated
 * phone number lists, and a factory that builds an outgoing message row.
 * CreateMessageSendCollection reads the receivers of a PreSendImage_Response and joins their phone
 * numbers with commas into PhoneNumber. MessageReceiverComparer splits strings of that same format
 * and compares them regardless of order. Every mapped property setter raises PropertyChanging,
 * writes the field, then raises PropertyChanged, and does nothing when the value is unchanged.
 */
using System;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using Microsoft.Phone.Data.Linq.Mapping;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Configs;


namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// Treats two comma-separated strings as equal when they hold the same number of non-empty
    /// entries and each entry of the first also appears in the second. Entries are compared as
    /// exact strings with no trimming, so " 138" and "138" differ.
    /// </summary>
    class MessageReceiverComparer : IEqualityComparer<string>
    {
        #region IEqualityComparer<string> 成员

        //判断2个字符串中的手机号码是否完全一致
        public bool Equals(string x, string y)
        {
            // Also covers both arguments being null, which counts as equal.
            if (object.ReferenceEquals(x, y))
                return true;

            if (object.ReferenceEquals(x, null) || object.ReferenceEquals(y, null))
                return false;

            // RemoveEmptyEntries drops empty pieces, so "138,,139," yields two entries, the same
            // as "138,139".
            string[] xs = x.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            string[] ys = y.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            // Lists of different lengths can never match, so they are rejected before any
            // searching.
            if (xs.Length != ys.Length)
                return false;

            foreach (var item in xs)
            {
                // Array.IndexOf uses ordinal string equality; for "138,139" against "139,138" both
                // entries are found, so the result is true.
                if (Array.IndexOf(ys, item) < 0) return false;
            }

            return true;
        }

        //使用所有电话号码的字符串相加之和生成hash编码，防止乱序。
        public int GetHashCode(string value)
        {
            // A null list hashes to 0, consistent with Equals treating null as equal only to null.
            if (object.ReferenceEquals(value, null))
                return 0;

            string[] vs = value.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // Sorting makes the hash independent of order: "139,138" and "138,139" both become
            // "138139". Joining without a separator lets "1,23" and "12,3" share a hash, but
            // Equals still tells them apart.
            Array.Sort(vs);
            var v = string.Join("", vs);

            return v.GetHashCode();
        }

        #endregion
    }

    /// <summary>
    /// Maps the entity to the SendMessage table with a database index on LogonUser, so lookups by
    /// user can use it.
    /// </summary>
    [Table(Name = "SendMessage")]
    [Index(Columns = "LogonUser")]
    public class MessageContent
         : INotifyPropertyChanging, INotifyPropertyChanged
    {
        //查询无法返回的成员属性。
        public object ReservedContent { get; set; }

        #region INotifyPropertyChanging和INotifyPropertyChanged

        // Version column aids in update concurrency
        [Column(IsVersion = true)]
        private System.Data.Linq.Binary _version;

        // Define ID: private field, public property and database column.
        private int m_AutoId;
        /// <summary>
        /// The database assigns the identity value, and AutoSync.OnInsert copies it back into this
        /// property after the insert is submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true,
            DbType = "INT NOT NULL Identity", CanBeNull = false,
            AutoSync = AutoSync.OnInsert)]
        public int AutoId
        {
            get
            {
                return m_AutoId;
            }
            set
            {
                // An unchanged value raises no events, so assigning the same value leaves change
                // tracking untouched.
                if (m_AutoId != value)
                {
                    this.NotifyPropertyChanging("AutoId");
                    m_AutoId = value;
                    this.NotifyPropertyChanged("AutoId");
                }
            }
        }

        //只是springboard需要使用的版本校验数据
        //做版本问题是的解决方法
        private System.Data.Linq.Binary VersionInfo
        {
            // Exposes the IsVersion column field that LINQ to SQL checks for concurrent updates;
            // the setter writes the field directly and raises no notifications.
            get
            {
                return _version;
            }
            set
            {
                _version = value;
            }
        }

        // Define image pictureid
        private long m_ImageId;
        [Column(CanBeNull = false)]
        public long ImageId
        {
            get
            {
                return m_ImageId;
            }
            set
            {
                if (m_ImageId != value)
                {
                    this.NotifyPropertyChanging("ImageId");
                    m_ImageId = value;
                    this.NotifyPropertyChanged("ImageId");
                }
            }
        }

        // Define bool for mesime source
        private bool m_SendOrReceive;
        [Column(CanBeNull = false)]
        public bool SendOrReceive
        {
            get
            {
                return m_SendOrReceive;
            }
            set
            {
                if (m_SendOrReceive != value)
                {
                    this.NotifyPropertyChanging("SendOrReceive");
                    m_SendOrReceive = value;
                    this.NotifyPropertyChanged("SendOrReceive");
                }
            }
        }

        // Define the user name of the message is belong to
        private string m_LogonUser;
        /// <summary>
        /// The column holds at most 24 characters and cannot be null.
        /// </summary>
        [Column(DbType = "NVarChar(24)", CanBeNull = false)]
        public string LogonUser
        {
            get
            {
                return m_LogonUser;
            }
            set
            {
                if (m_LogonUser != value)
                {
                    this.NotifyPropertyChanging("LogonUser");
                    m_LogonUser = value;
                    this.NotifyPropertyChanged("LogonUser");
                }
            }
        }

        // If the message is send to multipul person
        private bool m_IsGroupSender;
        [Column(CanBeNull = false)]
        public bool IsGroupSender
        {
            get
            {
                return m_IsGroupSender;
            }
            set
            {
                if (m_IsGroupSender != value)
                {
                    this.NotifyPropertyChanging("IsGroupSender");
                    m_IsGroupSender = value;
                    this.NotifyPropertyChanged("IsGroupSender");
                }
            }
        }

        // Define the target phone number, if it's a group message, the number are separate by ","
        private string m_PhoneNumber;
        /// <summary>
        /// The 480-character column must hold every receiver number plus the separating commas
        /// produced by CreateMessageSendCollection.
        /// </summary>
        [Column(DbType = "NVarChar(480)", CanBeNull = false)]
        public string PhoneNumber
        {
            get
            {
                return m_PhoneNumber;
            }
            set
            {
                if (m_PhoneNumber != value)
                {
                    this.NotifyPropertyChanging("PhoneNumber");
                    m_PhoneNumber = value;
                    this.NotifyPropertyChanged("PhoneNumber");
                }
            }
        }

        // Define local image file path // max 256
        private string m_ImagePath;
        [Column(DbType = "NVarChar(256)", CanBeNull = false)]
        public string ImagePath
        {
            get
            {
                return m_ImagePath;
            }
            set
            {
                if (m_ImagePath != value)
                {
                    this.NotifyPropertyChanging("ImagePath");
                    m_ImagePath = value;
                    this.NotifyPropertyChanged("ImagePath");
                }
            }
        }

        // Define the image file url
        private string m_ImageURL;
        [Column(DbType = "NVarChar(512)", CanBeNull = false)]
        public string ImageURL
        {
            get
            {
                return m_ImageURL;
            }
            set
            {
                if (m_ImageURL != value)
                {
                    this.NotifyPropertyChanging("ImageURL");
                    m_ImageURL = value;
                    this.NotifyPropertyChanged("ImageURL");
                }
            }
        }

        // Define local thumb file path // max 256
        private string m_ThumbPath;
        [Column(DbType = "NVarChar(256)", CanBeNull = false)]
        public string ThumbPath
        {
            get
            {
                return m_ThumbPath;
            }
            set
            {
                if (m_ThumbPath != value)
                {
                    this.NotifyPropertyChanging("ThumbPath");
                    m_ThumbPath = value;
                    this.NotifyPropertyChanged("ThumbPath");
                }
            }
        }

        // Define the thumb file url
        private string m_ThumbURL;
        [Column(DbType = "NVarChar(512)", CanBeNull = false)]
        public string ThumbURL
        {
            get
            {
                return m_ThumbURL;
            }
            set
            {
                if (m_ThumbURL != value)
                {
                    this.NotifyPropertyChanging("ThumbURL");
                    m_ThumbURL = value;
                    this.NotifyPropertyChanged("ThumbURL");
                }
            }
        }

        // Define the time when the message sent
        private DateTime m_SendTime;
        [Column(CanBeNull = false)]
        public DateTime SendTime
        {
            get
            {
                return m_SendTime;
            }
            set
            {
                if (m_SendTime != value)
                {
                    this.NotifyPropertyChanging("SendTime");
                    m_SendTime = value;
                    this.NotifyPropertyChanged("SendTime");
                }
            }
        }

        // Define the message text
        private string m_TextMessage;
        /// <summary>
        /// TextMessage is the only mapped column here without CanBeNull = false, so a null text is
        /// allowed; the column is limited to 80 characters.
        /// </summary>
        [Column(DbType = "NVarChar(80)")]
        public string TextMessage
        {
            get
            {
                return m_TextMessage;
            }
            set
            {
                if (m_TextMessage != value)
                {
                    this.NotifyPropertyChanging("TextMessage");
                    m_TextMessage = value;
                    this.NotifyPropertyChanged("TextMessage");
                }
            }
        }

        // Define the index of one send, for the partial asynchronous transmission
        private uint m_SendIndex;
        /// <summary>
        /// uint is stored through the mapping like the other non-nullable columns; the value comes
        /// from the sendIndex argument of the factory.
        /// </summary>
        [Column(CanBeNull = false)]
        public uint SendIndex
        {
            get
            {
                return m_SendIndex;
            }
            set
            {
                if (m_SendIndex != value)
                {
                    this.NotifyPropertyChanging("SendIndex");
                    m_SendIndex = value;
                    this.NotifyPropertyChanged("SendIndex");
                }
            }
        }

        // Define the status
        private MessageStatus m_CurrentStatus;
        /// <summary>
        /// The enum is stored as its integer value, so renumbering MessageStatus members changes
        /// the meaning of rows already saved.
        /// </summary>
        [Column(DbType = "Int", CanBeNull = false)]
        public MessageStatus CurrentStatus
        {
            get
            {
                return m_CurrentStatus;
            }
            set
            {
                if (m_CurrentStatus != value)
                {
                    this.NotifyPropertyChanging("CurrentStatus");
                    m_CurrentStatus = value;
                    this.NotifyPropertyChanged("CurrentStatus");
                }
            }
        }

        // Define the delete sigh
        private bool m_IsDeleted;
        [Column(CanBeNull = false)]
        public bool IsDeleted
        {
            get
            {
                return m_IsDeleted;
            }
            set
            {
                if (m_IsDeleted != value)
                {
                    this.NotifyPropertyChanging("IsDeleted");
                    m_IsDeleted = value;
                    this.NotifyPropertyChanged("IsDeleted");
                }
            }
        }

        /// <summary>
        /// Raised after a field changes; subscribers read the new value through the property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the delegate to a local first means a subscriber removed between the null check
        /// and the call cannot cause a null invocation.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Raised before the field changes, so a listener such as a DataContext can still record
        /// the old value.
        /// </summary>
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// Uses the same local-copy pattern as NotifyPropertyChanged.
        /// </summary>
        private void NotifyPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler handler = this.PropertyChanging;
            if (null != handler)
            {
                handler(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        #endregion

        /// <summary>
        /// Returns null when the response, its receiver list, or every receiver is missing;
        /// otherwise it returns a new unsaved row with status NewMessage that must still be
        /// inserted by the caller.
        /// </summary>
        public static MessageContent CreateMessageSendCollection(
            PreSendImage_Response receInfo,
            uint sendIndex, string isolatedPath,
                    string txtMessage)
        {
            if (receInfo != null && receInfo.receiverInfo != null
                    && receInfo.receiverInfo.Count() > 0)
            {
                // Count() enumerates the receivers; with 3 receivers the row is marked as a group
                // send, and with exactly 1 it is not.
                bool groupSend = receInfo.receiverInfo.Count() > 1;

                MessageContent content = new MessageContent();
                content.ImageId = receInfo._pictureID;
                content.ImagePath = isolatedPath;
                content.ImageURL = receInfo._imageURL;
                content.IsGroupSender = groupSend;
                content.SendOrReceive = true;
                // Reads the current user from global configuration, so a user must be logged on
                // before this is called or the chain can throw.
                content.LogonUser = GlobalConfigInstance
                                    .LogonUserInfo.CurrentUserInfo.UserName;
                // Each new row starts as NewMessage and not deleted.
                content.CurrentStatus = MessageStatus.NewMessage;
                content.IsDeleted = false;
                content.SendIndex = sendIndex;
                // DateTime.Now already has Local kind, so ToLocalTime returns the same value.
                content.SendTime = DateTime.Now.ToLocalTime();
                content.TextMessage = txtMessage;
                string phoneNumbers = string.Empty;
                // Each number is followed by a comma: receivers "138" and "139" give "138,139,".
                foreach (var item in receInfo.receiverInfo)
                {
                    phoneNumbers += item._phoneNumber + ",";
                }
                // TrimEnd removes the trailing comma, leaving "138,139", the format
                // MessageReceiverComparer splits.
                phoneNumbers = phoneNumbers.TrimEnd(',');

                content.PhoneNumber = phoneNumbers;

                return content;
            }

            // Callers must handle null here rather than an empty row.
            return null;
        }
    }
}
