/*
 * Enumerates the lifecycle states of a transfer task and whether it downloads or uploads.
 */
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using System.Windows.Threading;
using System.IO.IsolatedStorage;
using QuickTransferLibV2.Database;
using System.Runtime.Serialization.Json;

namespace QuickTransferLibV2.Internet
{
    public enum TransferStatus
    {
        TaskStatusNew,
        TaskStatusRunning,
        TaskStatusPause,
        TaskStatusStop,
        TaskStatusFinish,
        TaskStatusError,
        TaskStatusCancel
    }

    public enum TransferType
    {
        /// <summary>
        /// LongLinkProcedure passes TaskTypeDownloadTask for both the thumbnail and the full-image
        /// download.
        /// </summary>
        TaskTypeDownloadTask,
        TaskTypeUploadTask
    }
}
