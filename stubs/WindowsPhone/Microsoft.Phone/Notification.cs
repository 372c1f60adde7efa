// Stand-in of the Windows Phone platform (not the real platform): the push notification channel. There is no
// push service: a channel opens, is found again by its name in this process, and reports its URI
// asynchronously, as the phone does after Open().
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Phone.Notification
{
    public class NotificationChannelUriEventArgs : EventArgs
    {
        public Uri ChannelUri { get; internal set; }
    }

    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public string Message { get; internal set; }
    }

    public class NotificationEventArgs : EventArgs
    {
        public IDictionary<string, string> Collection { get; internal set; }
    }

    public class HttpNotification
    {
        public Stream Body { get; internal set; }
    }

    public class HttpNotificationEventArgs : EventArgs
    {
        public HttpNotification Notification { get; internal set; }
    }

    public class HttpNotificationChannel
    {
        static readonly ConcurrentDictionary<string, HttpNotificationChannel> m_OpenChannels = new ConcurrentDictionary<string, HttpNotificationChannel>();

        readonly string m_ChannelName;

        public HttpNotificationChannel(string channelName)
        {
            m_ChannelName = channelName;
        }

        public static HttpNotificationChannel Find(string channelName)
        {
            HttpNotificationChannel channel;
            return m_OpenChannels.TryGetValue(channelName, out channel) ? channel : null;
        }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;
        public event EventHandler<NotificationEventArgs> ShellToastNotificationReceived;
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;

        public Uri ChannelUri { get; private set; }

        public bool IsShellTileBound { get; private set; }

        public bool IsShellToastBound { get; private set; }

        public void Open()
        {
            // The channel URI here is built from the channel name alone, whereas on the phone the
            // push notification service assigns it; this stub never raises ErrorOccurred,
            // ShellToastNotificationReceived or HttpNotificationReceived.
            ChannelUri = new Uri("http://localhost/push/" + Uri.EscapeDataString(m_ChannelName));
            m_OpenChannels[m_ChannelName] = this;
            Task.Run(() =>
            {
                EventHandler<NotificationChannelUriEventArgs> handler = ChannelUriUpdated;
                if (handler != null)
                {
                    handler(this, new NotificationChannelUriEventArgs { ChannelUri = ChannelUri });
                }
            });
        }

        public void BindToShellToast()
        {
            // This only records a flag, whereas on the phone binding makes the shell show toasts
            // sent to the channel.
            IsShellToastBound = true;
        }

        public void BindToShellTile()
        {
            IsShellTileBound = true;
        }

        public void UnbindToShellToast()
        {
            IsShellToastBound = false;
        }

        public void UnbindToShellTile()
        {
            IsShellTileBound = false;
        }
    }
}
