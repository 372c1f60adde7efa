/*
 * Maps one phone number row of the phone's local LINQ to SQL database, keyed by PhoneNumber with
 * an index on that column and a database-generated AutoId. Each public setter does nothing when
 * the value is unchanged; otherwise it raises PropertyChanging before and PropertyChanged after
 * storing the new value, which lets the data context track edits. The private version column lets
 * updates identify the row's version.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Linq;
using System.Data.Linq.Mapping;

using Microsoft.Phone.Data.Linq.Mapping;

namespace QuickTransferLibV2.Database
{
    [Table(Name = "FriendContacts")]
    [Index(Columns = "PhoneNumber")]
    public class FriendContacts : INotifyPropertyChanged, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event PropertyChangingEventHandler PropertyChanging;

        // Used to notify that a property is about to change
        private void NotifyPropertyChanging(string propertyName)
        {
            if (PropertyChanging != null)
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Identity value filled in by the database. AutoSync.OnInsert reads it back into the
        /// object after an insert, so it holds the int default of 0 until the row has been
        /// inserted.
        /// </summary>
        private int m_AutoId;
        [Column(IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int AutoId
        {
            get
            {
                return m_AutoId;
            }
            set
            {
                if (m_AutoId != value)
                {
                    NotifyPropertyChanging("AutoId");
                    m_AutoId = value;
                    NotifyPropertyChanged("AutoId");
                }
            }
        }

        // Version column aids update performance.
        [Column(IsVersion = true)]
        private Binary _version;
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

        private string m_PhoneNumber;
        /// <summary>
        /// Primary key, so each phone number can be stored only once; NVarChar(32) limits it to 32
        /// characters.
        /// </summary>
        [Column(IsPrimaryKey = true, DbType = "NVarChar(32)")]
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
                    NotifyPropertyChanging("PhoneNumber");
                    m_PhoneNumber = value;
                    NotifyPropertyChanged("PhoneNumber");
                }
            }
        }

    }
}
