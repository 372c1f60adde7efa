/*
 * Maps one HTTP file transfer record to the HttpTransferInfo table of the local database, keyed by
 * server URL so each URL has at most one row. Rows carry a TransferContextId (indexed for lookup),
 * the isolated storage path, the creation time, an optional finish time, a transfer type and a
 * status. Every setter raises PropertyChanging before and PropertyChanged after a real change.
 * This lets the LINQ to SQL data context track the edits HttpTransferViewModel makes before it
 * calls SubmitChanges.
 */
using System;
using System.Windows;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using Microsoft.Phone.Data.Linq.Mapping;
using System.ComponentModel;
using QuickTransferLibV2.Internet;

namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// The index on TransferContextId serves queries that filter by context. It is not declared
    /// unique, so many rows may share one context id.
    /// </summary>
    [Index(Columns = "TransferContextId")]
    [Table(Name =  "HttpTransferInfo")]
    public class HttpFileTransfer : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private int m_AutoId;
        /// <summary>
        /// Generated by the database and synced back on insert, but not part of the key.
        /// HttpTransferViewModel locates rows by it, so it only means something once the item has
        /// been inserted.
        /// </summary>
        [Column(IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int AutoId
        {
            get
            {
                return this.m_AutoId;
            }
            set
            {
                if (this.m_AutoId != value)
                {
                    this.NotifyPropertyChanging("AutoId");
                    this.m_AutoId = value;
                    this.NotifyPropertyChanged("AutoId");
                }
            }
        }

        /// <summary>
        /// Row version that LINQ to SQL checks for optimistic concurrency when SubmitChanges
        /// updates this row.
        /// </summary>
        [Column(IsVersion = true)]
        private Binary _version;

        private Binary VersionInfo
        {
            get
            {
                return this._version;
            }
            set
            {
                this._version = value;
            }
        }

        private long m_TransferContextId;
        /// <summary>
        /// Plain column with no nullability declared. A long left unset is stored as 0.
        /// </summary>
        [Column]
        public long TransferContextId
        {
            get
            {
                return this.m_TransferContextId;
            }
            set
            {
                if (this.m_TransferContextId != value)
                {
                    this.NotifyPropertyChanging("TransferContextId");
                    this.m_TransferContextId = value;
                    this.NotifyPropertyChanged("TransferContextId");
                }
            }
        }

        private string m_ServerURL;
        /// <summary>
        /// The only primary key, so a second row with the same URL would violate it.
        /// AddTransferItem checks for an existing URL before inserting.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false, DbType = "NVarChar(512)")]
        public string ServerURL
        {
            get
            {
                return this.m_ServerURL;
            }
            set
            {
                if (this.m_ServerURL != value)
                {
                    this.NotifyPropertyChanging("ServerURL");
                    this.m_ServerURL = value;
                    this.NotifyPropertyChanged("ServerURL");
                }
            }
        }

        private string m_IsolatedPath;
        /// <summary>
        /// Local storage path of up to 256 characters, half the width allowed for ServerURL.
        /// </summary>
        [Column(CanBeNull = false, DbType = "NVarChar(256)")]
        public string IsolatedPath
        {
            get
            {
                return this.m_IsolatedPath;
            }
            set
            {
                if (this.m_IsolatedPath != value)
                {
                    this.NotifyPropertyChanging("IsolatedPath");
                    this.m_IsolatedPath = value;
                    this.NotifyPropertyChanged("IsolatedPath");
                }
            }
        }

        private DateTime m_CreateTime;
        /// <summary>
        /// Required column. A DateTime that is never assigned stays at DateTime.MinValue.
        /// </summary>
        [Column(CanBeNull = false)]
        public DateTime CreateTime
        {
            get
            {
                return this.m_CreateTime;
            }
            set
            {
                if (this.m_CreateTime != value)
                {
                    this.NotifyPropertyChanging("CreateTime");
                    this.m_CreateTime = value;
                    this.NotifyPropertyChanged("CreateTime");
                }
            }
        }

        private DateTime? m_FinishTime;
        /// <summary>
        /// Nullable, and stays null until FinishTransfer stamps it. The lifted != in the setter
        /// handles null on either side, so going from null to a value counts as a change.
        /// </summary>
        [Column]
        public DateTime? FinishTime
        {
            get
            {
                return this.m_FinishTime;
            }
            set
            {
                if (this.m_FinishTime != value)
                {
                    this.NotifyPropertyChanging("FinishTime");
                    this.m_FinishTime = value;
                    this.NotifyPropertyChanged("FinishTime");
                }
            }
        }

        private TransferType m_TransferType;
        /// <summary>
        /// The enum is stored as its integer value in an Int column.
        /// </summary>
        [Column(DbType = "Int")]
        public TransferType TransferType
        {
            get
            {
                return this.m_TransferType;
            }
            set
            {
                if (this.m_TransferType != value)
                {
                    this.NotifyPropertyChanging("TransferType");
                    this.m_TransferType = value;
                    this.NotifyPropertyChanged("TransferType");
                }
            }
        }

        private TransferStatus m_TransferState;
        /// <summary>
        /// HttpTransferViewModel casts this to int and compares it with TaskStatusFinish to
        /// separate finished transfers from the rest.
        /// </summary>
        [Column(DbType = "Int")]
        public TransferStatus TransferState
        {
            get
            {
                return this.m_TransferState;
            }
            set
            {
                if (this.m_TransferState != value)
                {
                    this.NotifyPropertyChanging("TransferState");
                    this.m_TransferState = value;
                    this.NotifyPropertyChanged("TransferState");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reads the event into a local so the null check and the invocation see the same delegate.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        // Used to notify that a property is about to change
        public event PropertyChangingEventHandler PropertyChanging;

        // Used to notify that a property is about to change        
        private void NotifyPropertyChanging(string propertyName)
        {
            PropertyChangingEventHandler propertyChanging = this.PropertyChanging;
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
