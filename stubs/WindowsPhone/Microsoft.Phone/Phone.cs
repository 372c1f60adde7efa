// Stand-in of the Windows Phone platform (not the real platform): the frame, device information, network
// information and the toast prompt of Coding4Fun. The frame keeps the page it was navigated to; the device id
// is derived from this machine's id; the network is reported available; a toast prints its text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : UIElement
    {
        public Uri Source { get; private set; }

        public bool Navigate(Uri source)
        {
            Console.WriteLine("[Frame] navigate to " + source);
            Source = source;
            return true;
        }
    }
}

namespace Microsoft.Phone.Info
{
    public static class DeviceExtendedProperties
    {
        // "DeviceUniqueId": 20 bytes that stay the same for one machine and one application data folder
        // (where the isolated store lives), so that two app installs on one machine are two phones.
        public static object GetValue(string propertyName)
        {
            if (propertyName != "DeviceUniqueId")
            {
                throw new ArgumentOutOfRangeException("propertyName");
            }
            string machineId = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
            return SHA1.HashData(Encoding.UTF8.GetBytes(machineId + Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)));
        }
    }

    public static class DeviceStatus
    {
        public static string DeviceManufacturer
        {
            get { return Environment.OSVersion.Platform.ToString(); }
        }

        public static string DeviceName
        {
            get { return Environment.MachineName; }
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public enum NetworkNotificationType
    {
        InterfaceConnected = 0,
        InterfaceDisconnected = 1,
        CharacteristicUpdate = 2,
    }

    public class NetworkInterfaceInfo
    {
        internal NetworkInterfaceInfo(System.Net.NetworkInformation.NetworkInterface networkInterface)
        {
            InterfaceName = networkInterface.Name;
            InterfaceType = networkInterface.NetworkInterfaceType;
        }

        public string InterfaceName { get; private set; }

        public System.Net.NetworkInformation.NetworkInterfaceType InterfaceType { get; private set; }
    }

    public class NetworkNotificationEventArgs : EventArgs
    {
        public NetworkNotificationType NotificationType { get; internal set; }

        public NetworkInterfaceInfo NetworkInterface { get; internal set; }
    }

    public class NetworkInterfaceList : IEnumerable<NetworkInterfaceInfo>
    {
        public IEnumerator<NetworkInterfaceInfo> GetEnumerator()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                .Select(n => new NetworkInterfaceInfo(n)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public static class DeviceNetworkInformation
    {
        // This machine has no cellular or Wi-Fi radio; its network is reported available.
        public static event EventHandler<NetworkNotificationEventArgs> NetworkAvailabilityChanged;

        public static bool IsCellularDataEnabled
        {
            get { return false; }
        }

        public static bool IsWiFiEnabled
        {
            get { return false; }
        }

        public static bool IsNetworkAvailable
        {
            get { return true; }
        }
    }
}

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt : UIElement
    {
        public string Message { get; set; }

        public TextWrapping TextWrapping { get; set; }

        public event EventHandler<GestureEventArgs> Tap;

        public void Show()
        {
            Console.WriteLine("[Toast] " + Message);
        }
    }
}

namespace System.Security.Cryptography
{
    // MD5Managed was shipped as source on the phone: here a thin class over .NET's MD5.
    public class MD5Managed
    {
        public byte[] ComputeHash(byte[] buffer)
        {
            return MD5.HashData(buffer);
        }
    }
}
