using System;
using System.Windows;
using System.Windows.Resources;
using QuickTransferLibV2.PingYin;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Language;

namespace QuickTransferLibV2.Protocol
{
    public delegate void ProtocolResponseCallback<T>(T protocolContent, Exception ex, string svrResponse = "");
}
