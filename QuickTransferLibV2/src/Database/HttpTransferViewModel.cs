/*
 * Reads and updates HttpFileTransfer rows through the shared DatabaseContent taken from
 * GlobalConfigInstance. Every database access is wrapped in BeginInteraction and EndInteraction
 * from the SyncInteraction base. EndInteraction sits in a finally block, so it runs even if a
 * query or submit throws. Methods that modify a row first load it in one interaction, change it in
 * memory, and then submit in a second interaction. AddTransferItem and ChangeTransferItemStatus
 * log exceptions and swallow them, while CheckIfDownloaded and FinishTransfer let them propagate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.Linq;
using System.ComponentModel;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Database
{
    public class HttpTransferViewModel : SyncInteraction, INotifyPropertyChanged
    {
        /// <summary>
        /// The reference is captured once at construction, so this instance does not see later
        /// reassignments of GlobalConfigInstance.m_DatabaseContent.
        /// </summary>
        private DatabaseContent m_DatabaseContent = GlobalConfigInstance.m_DatabaseContent;

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void LoadHttpTransferFromDatabase()
        {
            BeginInteraction();
            try
            {
                // Selects every transfer whose state is not TaskStatusFinish. ToList forces the
                // query to run inside the interaction.
                var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where (int)transfer.TransferState != (int)TransferStatus.TaskStatusFinish select transfer;
                m_HttpFileTransferQuery.ToList();
            }
            finally
            {
                EndInteraction();
            }
        }

        public void AddTransferItem(HttpFileTransfer item)
        {
            try
            {
                List<HttpFileTransfer> m_HttpFileTransferList;
                BeginInteraction();
                try
                {
                    // Checks for an existing row by ServerURL, the table's primary key. A match
                    // means the item is already recorded and nothing is inserted.
                    var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.ServerURL == item.ServerURL select transfer;
                    m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
                }
                finally
                {
                    EndInteraction();
                }

                if (m_HttpFileTransferList.Any())
                {
                    return;
                }

                BeginInteraction();
                try
                {
                    DatabaseContent.Insert<HttpFileTransfer>(item, GlobalConfigInstance.m_DatabaseContent.tab_HttpFileTransfer,
                                                        true);
                }
                finally
                {
                    EndInteraction();
                }
            }
            catch (Exception ex)
            {
                // Logs only the exception message and returns normally, so the caller cannot tell
                // whether the item was stored.
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }

        public void ChangeTransferItemStatus(HttpFileTransfer item, TransferStatus transferStatus)
        {
            try
            {
                List<HttpFileTransfer> m_HttpFileTransferList;
                BeginInteraction();
                try
                {
                    // Reloads the row by AutoId. The loaded entity is the one changed, not the
                    // caller's object.
                    var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.AutoId == item.AutoId select transfer;
                    m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
                }
                finally
                {
                    EndInteraction();
                }

                if (m_HttpFileTransferList.Any())
                {
                    // AutoId is an identity value, so at most one row matches. If none exists, the
                    // status change is skipped without notice.
                    m_HttpFileTransferList.First().TransferState = transferStatus;
                    BeginInteraction();
                    try
                    {
                        DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                    }
                    finally
                    {
                        EndInteraction();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }

        public bool CheckIfDownloaded(string serverURL)
        {
            List<HttpFileTransfer> m_HttpFileTransferList;
            BeginInteraction();
            try
            {
                // Matches only a record for this URL that is not yet in TaskStatusFinish. A
                // finished record, or no record at all, makes the method return false.
                var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.ServerURL == serverURL && (int)transfer.TransferState != (int)TransferStatus.TaskStatusFinish select transfer;
                m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
            }
            finally
            {
                EndInteraction();
            }

            if (m_HttpFileTransferList.Any())
            {
                return true;
            }

            return false;
        }

        public void FinishTransfer(HttpFileTransfer item)
        {
            List<HttpFileTransfer> m_HttpFileTransferList;
            BeginInteraction();
            try
            {
                var m_HttpFileTransferQuery = from HttpFileTransfer transfer 
                                              in this.m_DatabaseContent.tab_HttpFileTransfer 
                                              where transfer.AutoId == item.AutoId select transfer;
                m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
            }
            finally
            {
                EndInteraction();
            }

            if (m_HttpFileTransferList.Any())
            {
                // Only FinishTime is stamped here. TransferState changes separately through
                // ChangeTransferItemStatus.
                m_HttpFileTransferList.First().FinishTime = DateTime.Now.ToLocalTime();
                BeginInteraction();
                try
                {
                    DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                }
                finally
                {
                    EndInteraction();
                }
            }
        }
    }
}
