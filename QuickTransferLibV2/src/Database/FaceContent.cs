/*
 * Defines the LINQ to SQL mapping for a locally stored face record, and a comparer that treats two
 * records as the same face when their picture id and version match. Each mapped property writes
 * through NotifyPropertyChanging and then NotifyPropertyChanged, so the data context can record
 * the old value before a change and bindings can refresh after it. FaceContentComparer can be
 * passed to LINQ set operations such as Distinct, so rows that differ only in AutoId, names, URLs,
 * paths or status collapse to one.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Data.Linq.Mapping;
using System.Data.Linq;
using Microsoft.Phone.Data.Linq.Mapping;
using System.ComponentModel;

namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// Identity for comparison is the pair (FacePictureId, FaceVersion), and every other column is
    /// ignored, so two rows with different AutoId but id 42 and version 3 compare equal.
    /// </summary>
    internal class FaceContentComparer : IEqualityComparer<FaceContent>
    {
        #region IEqualityComparer<Face> 成员

        /// <summary>
        /// 判断两个face是否相等
        /// </summary>
        public bool Equals(FaceContent x, FaceContent y)
        {
            // Covers the same instance and also the case where both arguments are null.
            if (Object.ReferenceEquals(x, y)) return true;
            // At this point exactly one argument is null, and null is never equal to a non-null
            // face.
            if (Object.ReferenceEquals(x, null) || Object.ReferenceEquals(y, null))
            {
                return false;
            }
            return x.FacePictureId == y.FacePictureId && x.FaceVersion == y.FaceVersion;
        }

        /// <summary>
        /// 获取Hash值，用于相等比较时先进行Hash运算
        /// </summary>
        public int GetHashCode(FaceContent face)
        {
            // Null hashes to 0, which agrees with Equals treating two nulls as equal.
            if (Object.ReferenceEquals(face, null)) return 0;
            // The two field hashes are combined with XOR. For version 3 and id 42 both hashes
            // equal the values themselves, giving 3 ^ 42 = 41. Equal faces share both fields, so
            // they always share this hash. Swapped values collide, but Equals still tells them
            // apart.
            int faceVersionHashCode = face.FaceVersion.GetHashCode();
            int facePictureIdHashCode = face.FacePictureId.GetHashCode();
            return faceVersionHashCode ^ facePictureIdHashCode;
        }

        #endregion
    }


    /// <summary>
    /// Maps to the FaceContent table, and the Index attribute adds a local database index on
    /// FacePictureId for lookups by picture id.
    /// </summary>
    [Table(Name = "FaceContent")]
    [Index(Columns = "FacePictureId")]
    public class FaceContent : INotifyPropertyChanged, INotifyPropertyChanging
    {
        private int m_AutoId;
        /// <summary>
        /// Together with FacePictureId this forms a composite primary key. The database generates
        /// the value and it is read back into the object on insert, so it is 0 before the row is
        /// submitted.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int AutoId
        {
            get
            {
                return this.m_AutoId;
            }
            set
            {
                // Notifications fire only on a real change. NotifyPropertyChanging must come
                // before the assignment so that change tracking still sees the old value.
                if (this.m_AutoId != value)
                {
                    this.NotifyPropertyChanging("AutoId");
                    this.m_AutoId = value;
                    this.NotifyPropertyChanged("AutoId");
                }
            }
        }

        /// <summary>
        /// LINQ to SQL reads this row version column and compares it on update and delete. If the
        /// row changed in the database after it was loaded, SubmitChanges raises a
        /// ChangeConflictException.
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

        private long m_FacePictureId;
        /// <summary>
        /// Second part of the composite key. It is not generated, so callers must set it before
        /// insert.
        /// </summary>
        [Column(IsPrimaryKey = true, CanBeNull = false)]
        public long FacePictureId
        {
            get
            {
                return this.m_FacePictureId;
            }
            set
            {
                if (this.m_FacePictureId != value)
                {
                    this.NotifyPropertyChanging("FacePictureId");
                    this.m_FacePictureId = value;
                    this.NotifyPropertyChanged("FacePictureId");
                }
            }
        }

        private string m_FaceName;
        /// <summary>
        /// Up to 32 characters, and the only text column not declared CanBeNull = false.
        /// </summary>
        [Column(DbType = "NVarChar(32)")]
        public string FaceName
        {
            get
            {
                return this.m_FaceName;
            }
            set
            {
                if (this.m_FaceName != value)
                {
                    this.NotifyPropertyChanging("FaceName");
                    this.m_FaceName = value;
                    this.NotifyPropertyChanged("FaceName");
                }
            }
        }
        private string m_ImageURL;
        /// <summary>
        /// Declared non-nullable and up to 512 characters. The two path columns below are limited
        /// to 256.
        /// </summary>
        [Column(DbType = "NVarChar(512)", CanBeNull = false)]
        public string ImageURL
        {
            get
            {
                return this.m_ImageURL;
            }
            set
            {
                if (this.m_ImageURL != value)
                {
                    this.NotifyPropertyChanging("ImageURL");
                    this.m_ImageURL = value;
                    this.NotifyPropertyChanged("ImageURL");
                }
            }
        }
        private string m_ImagePath;
        [Column(DbType = "NVarChar(256)", CanBeNull = false)]
        public string ImagePath
        {
            get
            {
                return this.m_ImagePath;
            }
            set
            {
                if (this.m_ImagePath != value)
                {
                    this.NotifyPropertyChanging("ImagePath");
                    this.m_ImagePath = value;
                    this.NotifyPropertyChanged("ImagePath");
                }
            }
        }
        private string m_ThumbURL;
        [Column(DbType = "NVarChar(512)", CanBeNull = false)]
        public string ThumbURL
        {
            get
            {
                return this.m_ThumbURL;
            }
            set
            {
                if (this.m_ThumbURL != value)
                {
                    this.NotifyPropertyChanging("ThumbURL");
                    this.m_ThumbURL = value;
                    this.NotifyPropertyChanged("ThumbURL");
                }
            }
        }

        private string m_ThumbPath;
        [Column(DbType = "NVarChar(256)", CanBeNull = false)]
        public string ThumbPath
        {
            get
            {
                return this.m_ThumbPath;
            }
            set
            {
                if (this.m_ThumbPath != value)
                {
                    this.NotifyPropertyChanging("ThumbPath");
                    this.m_ThumbPath = value;
                    this.NotifyPropertyChanged("ThumbPath");
                }
            }
        }

        private int m_FaceVersion;
        /// <summary>
        /// Second half of the comparer's identity, so a new version of the same picture id counts
        /// as a different face.
        /// </summary>
        [Column(CanBeNull = false)]
        public int FaceVersion
        {
            get
            {
                return this.m_FaceVersion;
            }
            set
            {
                if (this.m_FaceVersion != value)
                {
                    this.NotifyPropertyChanging("FaceVersion");
                    this.m_FaceVersion = value;
                    this.NotifyPropertyChanged("FaceVersion");
                }
            }
        }

        private FaceDownloadStatus m_FaceStatus;
        /// <summary>
        /// The enum is stored as its integer value in an Int column.
        /// </summary>
        [Column(CanBeNull = false, DbType = "Int")]
        public FaceDownloadStatus FaceStatus
        {
            get
            {
                return this.m_FaceStatus;
            }
            set
            {
                if (this.m_FaceStatus != value)
                {
                    this.NotifyPropertyChanging("FaceStatus");
                    this.m_FaceStatus = value;
                    this.NotifyPropertyChanged("FaceStatus");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler into a local before the null check, so an unsubscribe between the
        /// check and the call cannot lead to invoking null.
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
            // Raised before each field write. LINQ to SQL listens to this event to mark the entity
            // as modified.
            PropertyChangingEventHandler propertyChanging = this.PropertyChanging;
            if (propertyChanging != null)
            {
                propertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
