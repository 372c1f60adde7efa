/*
 * Lists download states with the values 0, 2 and 4. UnDownload is 0, which is the default for an
 * enum field that was never set.
 */
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using Microsoft.Phone.Data.Linq;
using Microsoft.Phone.Data.Linq.Mapping;
using System.Data.Linq;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Internet;
using System.Windows.Threading;
using System.Windows;
using System.IO.IsolatedStorage;

namespace QuickTransferLibV2.Database
{
    public enum FaceDownloadStatus
    {
        UnDownload=0,
        ThumbDownloaded=2,
        ImageDownloaded=4
    }
}
