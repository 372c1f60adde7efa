/*
 * Watches network availability on the phone and writes what it sees to the log. Constructing a
 * NetStatusChangesMonitor subscribes ChangeDetected to the static
 * DeviceNetworkInformation.NetworkAvailabilityChanged event, then records the current interface
 * names and logs the cellular, network and WiFi flags. Each later change event logs a timestamped
 * line and, on a disconnect, shows an error box on the UI thread. It then repeats both refreshes.
 * StartNetStatusMonitor builds an instance, which stays reachable through that static event
 * subscription, and then calls IsNetworkValuable.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Microsoft.Phone.Net.NetworkInformation;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Internet
{
    using System;
    using System.Collections.ObjectModel;

    using Microsoft.Phone.Net.NetworkInformation;
    using QuickTransferLibV2.Logs;
    /// <summary>
    /// 类NetStatusChangesMonitor实现了网络状态的监控
    /// </summary>
    public class NetStatusChangesMonitor
    {
        private static Action cl ;
        private ObservableCollection<string> _Changes { get; set; }

        /// <summary>
        /// Holds interface names from the latest enumeration only; each refresh clears it before
        /// refilling.
        /// </summary>
        private ObservableCollection<string> _NetworkInterfaces { get; set; }
        
        /// <summary>
        /// Ignores the value IsNetworkValuable returns, so calling this only starts monitoring and
        /// logs the checks done in the constructor.
        /// </summary>
        public static void StartNetStatusMonitor()
        {
            NetStatusChangesMonitor netMonitor = new NetStatusChangesMonitor();
            IsNetworkValuable();
        }

        /// <summary>
        /// Subscribes before taking the first snapshot, so the log has a baseline of interface
        /// names and flags before any change line is written.
        /// </summary>
        public NetStatusChangesMonitor()
        {
            this._Changes = new ObservableCollection<string>();
            this._NetworkInterfaces = new ObservableCollection<string>();

            DeviceNetworkInformation.NetworkAvailabilityChanged += this.ChangeDetected;

            this.UpdateNetworkInterfaces();
            this.UpdateNetworkStatus();
        }
        //通过不同事件类型判断网络状态
        private void ChangeDetected(object sender, Microsoft.Phone.Net.NetworkInformation.NetworkNotificationEventArgs e)
        {
            string notification = string.Empty;

            // InterfaceConnected leaves notification empty, so its log line carries only the time,
            // interface name and type.
            switch (e.NotificationType)
            {
                case NetworkNotificationType.InterfaceDisconnected:
                    // MessageBox has to run on the UI thread, so the call is queued on the
                    // deployment dispatcher rather than shown from the event's thread.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        MessageBox.Show(LanguagePackage.Language.MSGBOX_WND_NETERROR, LanguagePackage.Language.MSGBOX_WND_MSGINFO, MessageBoxButton.OK);
                    });
                    notification = "Disconnected from ";
                    break;
                case NetworkNotificationType.CharacteristicUpdate:
                    notification = "Characteristics changed for ";
                    break;
                case NetworkNotificationType.InterfaceConnected:
                    break;              
                default:
                    notification = "Unknown change with ";
                    break;
            }

            // Produces a leading space, the current time, the notification text, the interface
            // name and its type in parentheses.
            string networkInfo = string.Format(" {0} {1} {2} ({3})", DateTime.Now.ToString(),
                notification,
                e.NetworkInterface.InterfaceName,
                e.NetworkInterface.InterfaceType.ToString());

            Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, networkInfo);
            // Status flags are logged before the interface list is rebuilt, so each change entry
            // is followed by the new flags and then one line per interface.
            this.UpdateNetworkStatus();
            this.UpdateNetworkInterfaces();
        }

        private void UpdateNetworkInterfaces()
        {
            this._NetworkInterfaces.Clear();

            // A new NetworkInterfaceList is built on every call, so the names reflect the
            // interfaces present at that moment.
            NetworkInterfaceList interfaceList = new NetworkInterfaceList();

            foreach (NetworkInterfaceInfo info in interfaceList)
            {
                this._NetworkInterfaces.Add(info.InterfaceName);
                Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, info.InterfaceName);
            }
        }

        private void UpdateNetworkStatus()
        {
            // Each flag is logged on its own line as Yes or No.
            Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, "CellularDataEnabled:{0}", DeviceNetworkInformation.IsCellularDataEnabled ? "Yes" : "No");
            Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, "NetworkAvailable:{0}", DeviceNetworkInformation.IsNetworkAvailable ? "Yes" : "No");
            Logger.LoggerToFile(LOGGER_LEVEL.INFORMATION, "WiFiEnabled:{0}", DeviceNetworkInformation.IsWiFiEnabled ? "Yes" : "No");
        }
        /// <summary>
        /// Returns true when any of the three flags is true. For example, WiFi enabled with
        /// IsNetworkAvailable false still gives true, and only all three false gives false.
        /// </summary>
        public static bool IsNetworkValuable()
        {
            bool IsCurrentNetWorkValuable;
            if (DeviceNetworkInformation.IsCellularDataEnabled == true ||
                DeviceNetworkInformation.IsNetworkAvailable == true ||
                DeviceNetworkInformation.IsWiFiEnabled == true)
            {
                IsCurrentNetWorkValuable = true;
            }
            else
            {
                IsCurrentNetWorkValuable = false;
            }

            return IsCurrentNetWorkValuable;
        }
    }
}
