/*
 * Counts the current user's unread incoming messages in the local message table, through one
 * shared static instance.
 */
using System.Linq;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;

namespace QuickTransferLibV2.Backup
{
    /// <summary>
    /// 接收页面上未读消息的数量
    /// </summary>
    public class NewMessageCount : SyncInteraction
    {
        public static NewMessageCount m_NewMsgCount = new NewMessageCount();

        public int GetNewMsgCount()
        {
            string logonUser = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserName;
            BeginInteraction();
            // Matches rows whose SendOrReceive flag is false, that are not deleted, that belong to
            // the logged-on user and that are still in NewMessage status.
            int count = (from msg in GlobalConfigInstance.m_DatabaseContent.tab_SendMsgContent
                         where !msg.SendOrReceive && !msg.IsDeleted && msg.LogonUser == logonUser
                               && msg.CurrentStatus == MessageStatus.NewMessage
                         select msg).Count();
            EndInteraction();
            return count;
        }
    }
}
