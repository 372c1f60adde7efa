/*
 * Reads and updates the local message table for sent and received messages, wrapping each query or
 * write in BeginInteraction/EndInteraction from SyncInteraction. Status changes happen in two
 * phases: matching rows are loaded in one interaction, then SetStatus edits them and submits in
 * another. MessageItemCollection makes the same kind of status and progress updates on the
 * in-memory list shown by a page, without touching the database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Protocol;

namespace QuickTransferLibV2.Database
{
    /// <summary>
    /// 本地消息数据库(tab_SendMsgContent)的操作
    /// </summary>
    public class MessageSendViewModel : SyncInteraction
    {
        /// <summary>
        /// Read once, when the view model is created.
        /// </summary>
        private DatabaseContent m_DatabaseContent = GlobalConfigInstance.m_DatabaseContent;

        // 重复推送的消息已经存在
        public bool IsItemsExists(MessageContent item)
        {
            BeginInteraction();
            // A message counts as a duplicate when its image id, send index, direction and logon
            // user all match.
            bool exists = (from msg in m_DatabaseContent.tab_SendMsgContent
                           where msg.ImageId == item.ImageId && msg.SendIndex == item.SendIndex
                                 && msg.SendOrReceive == item.SendOrReceive && msg.LogonUser == item.LogonUser
                           select msg).Any();
            EndInteraction();
            return exists;
        }

        // 立即保存，保存之后AutoId有效
        public void AddSendMsgContent(MessageContent item)
        {
            BeginInteraction();
            DatabaseContent.Insert<MessageContent>(item, m_DatabaseContent.tab_SendMsgContent, true);
            EndInteraction();
        }

        // 发送的消息被接收者收到或阅读
        public void SetMesssageStatus(ReceiveInfo info, MessageStatus status)
        {
            BeginInteraction();
            // Only sent messages match, and there is no logon-user filter, so rows of any user
            // with that picture id and send index are updated.
            List<MessageContent> items = (from msg in m_DatabaseContent.tab_SendMsgContent
                                          where msg.SendOrReceive && msg.ImageId == info._pictureID && msg.SendIndex == info._sendIndex
                                          select msg).ToList();
            EndInteraction();
            SetStatus(items, status);
        }

        public void SetMesssageStatus(int autoId, MessageStatus status)
        {
            BeginInteraction();
            List<MessageContent> items = (from msg in m_DatabaseContent.tab_SendMsgContent where msg.AutoId == autoId select msg).ToList();
            EndInteraction();
            SetStatus(items, status);
        }

        private void SetStatus(List<MessageContent> items, MessageStatus status)
        {
            // When nothing matched, SubmitChanges is skipped.
            if (!items.Any())
            {
                return;
            }
            foreach (MessageContent item in items)
            {
                item.CurrentStatus = status;
            }
            BeginInteraction();
            DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            EndInteraction();
        }

        // 服务器拒绝了图片(审核未通过)
        public void DeleteMessageByImageId(long pictureId, string description)
        {
            BeginInteraction();
            // Every row with this picture id is removed, whatever its direction or user.
            List<MessageContent> items = (from msg in m_DatabaseContent.tab_SendMsgContent
                                          where msg.ImageId == pictureId
                                          select msg).ToList();
            EndInteraction();

            // The entry is logged before the deletion, even when no rows match.
            Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, "Picture {0} refused: {1}", pictureId, description);
            BeginInteraction();
            DatabaseContent.DeleteCollectionFromStore<MessageContent>(items, m_DatabaseContent.tab_SendMsgContent, true);
            EndInteraction();
        }
    }

    /// <summary>
    /// 页面上显示的消息列表
    /// </summary>
    public class MessageItemCollection : ObservableCollection<MessageContent>
    {
        public void SetMessageStatus(ReceiveInfo info, MessageStatus status)
        {
            // Matches on picture id and send index only. Unlike the database version, received
            // items match as well.
            foreach (MessageContent item in this.Where(msg => msg.ImageId == info._pictureID && msg.SendIndex == info._sendIndex))
            {
                item.CurrentStatus = status;
            }
        }

        // 下载进度(百分比)放在不存入数据库的ReservedContent中
        public void SetMessageProgress(int autoId, int percent)
        {
            // AutoId is set only after the message has been saved through AddSendMsgContent.
            foreach (MessageContent item in this.Where(msg => msg.AutoId == autoId))
            {
                item.ReservedContent = percent;
            }
        }
    }
}
