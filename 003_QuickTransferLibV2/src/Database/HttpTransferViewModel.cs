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
            var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where (int)transfer.TransferState != (int)TransferStatus.TaskStatusFinish select transfer;
            m_HttpFileTransferQuery.ToList();
            EndInteraction();
        }

        public void AddTransferItem(HttpFileTransfer item)
        {
            try
            {
                BeginInteraction();
                var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.ServerURL == item.ServerURL select transfer;
                List<HttpFileTransfer> m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
                EndInteraction();

                if (m_HttpFileTransferList.Any())
                {
                    return;
                }

                BeginInteraction();
                DatabaseContent.Insert<HttpFileTransfer>(item, GlobalConfigInstance.m_DatabaseContent.tab_HttpFileTransfer,
                                                    true);
                EndInteraction();
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }

        public void ChangeTransferItemStatus(HttpFileTransfer item, TransferStatus transferStatus)
        {
            try
            {
                BeginInteraction();
                var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.AutoId == item.AutoId select transfer;
                List<HttpFileTransfer> m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
                EndInteraction();

                if (m_HttpFileTransferList.Any())
                {
                    m_HttpFileTransferList.First().TransferState = transferStatus;
                    BeginInteraction();
                    DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                    EndInteraction();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool CheckIfDownloaded(string serverURL)
        {
            BeginInteraction();
            var m_HttpFileTransferQuery = from HttpFileTransfer transfer in this.m_DatabaseContent.tab_HttpFileTransfer where transfer.ServerURL == serverURL && (int)transfer.TransferState != (int)TransferStatus.TaskStatusFinish select transfer;
            List<HttpFileTransfer> m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
            EndInteraction();

            if (m_HttpFileTransferList.Any())
            {
                return true;
            }

            return false;
        }

        public void FinishTransfer(HttpFileTransfer item)
        {
            BeginInteraction();
            var m_HttpFileTransferQuery = from HttpFileTransfer transfer 
                                          in this.m_DatabaseContent.tab_HttpFileTransfer 
                                          where transfer.AutoId == item.AutoId select transfer;
            List<HttpFileTransfer> m_HttpFileTransferList = m_HttpFileTransferQuery.ToList();
            EndInteraction();

            if (m_HttpFileTransferList.Any())
            {
                m_HttpFileTransferList.First().FinishTime = DateTime.Now.ToLocalTime();
                BeginInteraction();
                DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                EndInteraction();
            }
        }
    }
}
