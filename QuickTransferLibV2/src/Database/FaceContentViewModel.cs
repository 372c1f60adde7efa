/*
 * Keeps the set of face images. It loads the newest face version from the database, merges face
 * lists sent by the server into the database, downloads thumbnails in the background, and
 * downloads full images on request. The public UpdataFaces converts each server item into a
 * FaceContent row. The private overload then inserts only the rows the database does not already
 * hold, and AutoDownloadFaces fetches missing thumbnails one at a time on a BackgroundWorker. Each
 * download sets a bit in FaceStatus, and listeners are told through the two completion events. The
 * public m_IsCancelDownload flag is shared with CancelDownload and stops the thumbnail loop.
 * Database reads and writes are wrapped in BeginInteraction/EndInteraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.ComponentModel;
using System.Data.Linq.Mapping;
using System.Collections.ObjectModel;
using System.Collections;

using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Protocol;


namespace QuickTransferLibV2.Database
{
    public class FaceContentViewModel : SyncInteraction, INotifyPropertyChanged
    {
        #region 委托时间的定义
        /// <summary>
        /// Both events use this delegate, which receives the FaceContent whose download has
        /// finished.
        /// </summary>
        public delegate void FaceImageDownloadCompleted(FaceContent sender);
        public event FaceImageDownloadCompleted OnFaceThumbDownloadCompleted;
        public event FaceImageDownloadCompleted OnFaceImageDownloadCompleted;
        #endregion

        /// <summary>
        /// Read by the thumbnail loop after each download. It is reset to false when the loop sees
        /// it, and again at the start of the public UpdataFaces.
        /// </summary>
        public bool m_IsCancelDownload = false;

        private DatabaseContent m_DatabaseContent = GlobalConfigInstance.m_DatabaseContent;
        
        #region 定义属性通知

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ObservableCollection<FaceContent> m_FaceItems;
        public ObservableCollection<FaceContent> FaceItems
        {
            get { return m_FaceItems; }
            set
            {
                m_FaceItems = value;
                NotifyPropertyChanged("FaceItems");
            }
        }
        #endregion

        /// <summary>
        /// 加载表情列表从数据库中
        /// </summary>
        public void LoadFaceListFromDatabase()
        {
            #region 获取所有的项目
            this.BeginInteraction();
            var allFaces = from FaceContent face in this.m_DatabaseContent.tab_FaceList select face;
            List<FaceContent> allShareItems = allFaces.ToList();
            this.EndInteraction();
            #endregion

            // A new collection replaces FaceItems on every load and raises PropertyChanged, even
            // when the table is empty.
            FaceItems = new ObservableCollection<FaceContent>();
            if (!allShareItems.Any())
            {
                return;
            }

            #region 过滤出符合条件的内容
            // Only rows at the highest FaceVersion whose ThumbPath passes IsVaildImagePath are
            // listed. For example, with rows at versions 1, 1 and 2, only the version-2 row is
            // shown, and only if its thumbnail path is valid.
            int maxVersion = allShareItems.Max(v => v.FaceVersion);
            
            foreach (var team in allShareItems) 
                if (RegexFormat.IsVaildImagePath(team.ThumbPath) && (team.FaceVersion == maxVersion))
                {
                    FaceItems.Add(team);
                }
            #endregion
        }

        /// <summary>
        /// 将集合添加到数据库中
        /// </summary>
        private void AddFaceItemCollection(IEnumerable<FaceContent> items)
        {
            this.BeginInteraction();
            DatabaseContent.InsertCollectionIntoStore<FaceContent>(items,
                GlobalConfigInstance.m_DatabaseContent.tab_FaceList, true);
            this.EndInteraction();
        }

        /// <summary>
        /// 将分享存储设备上去
        /// </summary>
        private void UpdataFaces(IEnumerable<FaceContent> faceCollection)
        {
            #region 获取所有的项目
            this.BeginInteraction();
            var allFaces = from FaceContent face in this.m_DatabaseContent.tab_FaceList select face;
            List<FaceContent> allShareItems = allFaces.ToList();
            this.EndInteraction();
            #endregion

            #region 筛选出不在数据库中的表情
            //转变到可访问的集合
            ObservableCollection<FaceContent> allFaceItemCollection = new ObservableCollection<FaceContent>(allShareItems);
            //将原来的内容筛选出
            var resultItemCollection = faceCollection.Where(faceInCollection =>
                                                                    !allFaceItemCollection.Contains(faceInCollection, new FaceContentComparer()));
            #endregion

            // Insertion has to come first, because AutoDownloadFaces builds its work list from the
            // database rather than from the incoming items.
            AddFaceItemCollection(resultItemCollection);
            AutoDownloadFaces();
        }

        /// <summary>
        /// 添加一项表情内容
        /// </summary>
        public void AddFaceItem(FaceContent item)
        {
            BeginInteraction();
            // Items that share an AutoId with an existing entry are skipped. FaceItems must
            // already be set, for example by LoadFaceListFromDatabase.
            var faceItems = from F in this.FaceItems where F.AutoId == item.AutoId select F;
            if (!faceItems.Any())
            {
                this.FaceItems.Add(item);
            }
            EndInteraction();
        }

        /// <summary>
        /// 根据表情的主键来获取表情的内容
        /// </summary>
        /// <param name="autoId">表情的自动主键</param>
        /// <returns>找到这个表情的内容</returns>
        public FaceContent GetFaceContentById(Int32 autoId)
        {
            // Searches only the in-memory FaceItems, not the database, and returns null when no
            // entry matches.
            var faceItems = from F in FaceItems where F.AutoId == autoId select F;
            if (faceItems.Any())
            {
                return faceItems.First();
            }
            return null;
        }

        #region 获取表情的下载列表
        /// <summary>
        /// 更新表情包并开始下载所有的表情
        /// </summary>
        public void UpdataFaces(FaceList_Response svrFaces)
        {
            // If any of these parts is null, the call does nothing and the cancel flag is left
            // unchanged.
            if (svrFaces != null 
                && svrFaces._faceListValue != null 
                && svrFaces._faceListValue._faceListInfo != null)
            {
                // Clearing the flag here stops a cancel request from an earlier run from ending
                // the new thumbnail pass.
                m_IsCancelDownload = false;

                ObservableCollection<FaceContent> allItems = new ObservableCollection<FaceContent>();
                foreach (FaceListItem faceItemInSvr in svrFaces._faceListValue._faceListInfo._faceListValue)
                {
                    FaceContent item = new FaceContent();
                    // Every item gets the list's version number. When a new list has a higher
                    // version, its rows become the ones that LoadFaceListFromDatabase and
                    // AutoDownloadFaces select.
                    item.FaceVersion = svrFaces._faceListValue._faceListInfo._faceVersion;
                    item.FaceName = faceItemInSvr._faceName;
                    item.FacePictureId = faceItemInSvr._faceId;
                    item.FaceStatus = FaceDownloadStatus.UnDownload;
                    item.ImageURL = faceItemInSvr._faceURL;
                    // Local paths are derived from the URLs through HelperFile, with false for the
                    // full image and true for the thumbnail.
                    item.ImagePath = HelperFile.GetFaceImagePath(faceItemInSvr._faceURL, false);
                    item.ThumbURL = faceItemInSvr._thumbURL;
                    item.ThumbPath = HelperFile.GetFaceImagePath(faceItemInSvr._thumbURL, true);
                    allItems.Add(item);
                }

                UpdataFaces(allItems);
            }
        }

        /// <summary>
        /// 自动下载表情包
        /// </summary>
        private void AutoDownloadFaces()
        {
            #region 对表情列表进行筛选，筛选出最新版本的表情，并且交给后台去执行
            this.BeginInteraction();
            // Casting to Int32? lets Max return null on an empty table, so ?? 0 applies instead of
            // an exception, and the filter that follows returns an empty list.
            Int32 maxValue = m_DatabaseContent.tab_FaceList.Select(face => (Int32?)face.FaceVersion).Max() ?? 0;
            // ToList takes a snapshot inside the interaction, so the worker loops over these
            // objects rather than re-running the query.
            List<FaceContent> faceItemsInDB = m_DatabaseContent.tab_FaceList.Where(face => face.FaceVersion == maxValue).ToList();
            this.EndInteraction();
            #endregion


            #region 开启后台线程来下载表情
            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                                 {
                                     //开始下载表情的缩略图
                                     foreach (var item in faceItemsInDB)
                                     {
                                         // When a valid thumbnail path already exists, the event
                                         // is raised at once with no download, so listeners are
                                         // notified for every face either way.
                                         if (!RegexFormat.IsVaildImagePath(item.ThumbPath))
                                         {
                                             // The AutoResetEvent makes the loop wait until the
                                             // transfer callback calls Set, so thumbnails download
                                             // strictly one after another.
                                             AutoResetEvent taskEvent = new AutoResetEvent(false);
                                             HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeDownloadTask,
                                             item.ThumbURL, item.ThumbPath, item.AutoId, null,
                                             (senderx, ex) =>
                                             {
                                                 if (ex.Cancelled)
                                                 {
                                                     Logger.LoggerToFile(LOGGER_LEVEL.WARRING, "{0} tastk Cancle", item.ThumbURL);
                                                 }
                                                 else if (ex.Error != null)
                                                 {
                                                     Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, "{0} tastk  Error: {1} ", item.ThumbURL, ex.Error.Message);
                                                 }
                                                 else
                                                 {
                                                     // The bit is OR-ed in so an existing ImageDownloaded
                                                     // bit is kept. The change stays in memory until the
                                                     // SubmitChanges after the loop.
                                                     item.FaceStatus |= FaceDownloadStatus.ThumbDownloaded;
                                                     if (OnFaceThumbDownloadCompleted != null)
                                                     {
                                                         OnFaceThumbDownloadCompleted(item);
                                                     }
                                                 }

                                                 // Set is called on cancel, error and success alike,
                                                 // so WaitOne returns once the callback runs,
                                                 // whatever the outcome.
                                                 taskEvent.Set();
                                             });

                                             taskEvent.WaitOne();
                                             taskEvent.Close();

                                             // Cancellation is checked only after a download
                                             // finishes. Returning here skips the SubmitChanges
                                             // below, so this worker does not submit status bits
                                             // set earlier in the pass.
                                             if (m_IsCancelDownload)
                                             {
                                                 m_IsCancelDownload = false;
                                                 return;
                                             }
                                         }
                                         else
                                         {
                                             if (OnFaceThumbDownloadCompleted != null)
                                             {
                                                 OnFaceThumbDownloadCompleted(item);
                                             }
                                         }
                                     }


                                     // Submits the pending changes through
                                     // DatabaseContent.GlobalDatabaseInstance once the whole loop
                                     // has finished.
                                     this.BeginInteraction();
                                     DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                                     this.EndInteraction();
                                 };
            worker.RunWorkerAsync();
            #endregion
        }
        #endregion

        /// <summary>
        /// Passing true asks the thumbnail loop to stop after its current download.
        /// DownloadFaceImage does not read this flag.
        /// </summary>
        public void CancelDownload(bool bCancel)
        {
            m_IsCancelDownload = bCancel;
        }

        /// <summary>
        /// 下载离线表情的图片
        /// </summary>
        public void DownloadFaceImage(int faceId)
        {
            // Exceptions from the query or from creating the task are logged rather than passed to
            // the caller.
            try
            {
                #region 根据主键筛选出表情
                this.BeginInteraction();
                var faceItemsQuery = this.m_DatabaseContent.tab_FaceList.Where(face => face.AutoId == faceId);
                List<FaceContent> faceItem = faceItemsQuery.ToList();
                this.EndInteraction();
                #endregion

                // An unknown faceId finds no row, so nothing is downloaded and no event is raised.
                if (faceItem.Any())
                {

                    #region 开始下载表情的图片
                    FaceContent faceContent = faceItem.First();
                    // The task is not waited on: this method returns immediately and the callback
                    // runs when the transfer ends.
                    HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeDownloadTask,
                    faceContent.ImageURL, faceContent.ImagePath, faceContent.AutoId, null,
                    (senderx, ex) =>
                    {
                        if (ex.Cancelled)
                        {
                            Logger.LoggerToFile(LOGGER_LEVEL.WARRING, "{0} tastk Cancle", faceContent.ImageURL);
                        }
                        else if (ex.Error != null)
                        {
                            Logger.LoggerToFile(LOGGER_LEVEL.ERROR, "{0} tastk  Error: {1} ", faceContent.ImageURL, ex.Error.Message);
                        }
                        else
                        {
                            // Unlike thumbnails, the image bit is submitted to the database as
                            // soon as the download succeeds.
                            faceContent.FaceStatus |= FaceDownloadStatus.ImageDownloaded;
                            this.BeginInteraction();
                            this.m_DatabaseContent.SubmitChanges();
                            this.EndInteraction();
                        }

                        // The event is raised after cancel and error as well, so listeners should
                        // check FaceStatus for ImageDownloaded to see whether the image arrived.
                        if (OnFaceImageDownloadCompleted != null)
                        {
                            OnFaceImageDownloadCompleted(faceContent);
                        }
                    });
                    #endregion
                }
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }
        }
    }
}
