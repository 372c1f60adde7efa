/*
 * Manages the app's single push notification channel through static state.
 * RegisterPushNotifyServer finds or creates the channel named after the device, hooks its events,
 * and binds toast and tile display according to the auto-logon user's switch; UnRegisterPushNotify
 * unbinds them. The channel URI is kept in VariableParam.m_PushNotifyAddress, and when the
 * platform reports a new URI the handler stores it and calls LogonProcedure.LogonToServer. A toast
 * arrival starts the long link service through LongLinkProcedure, while raw HTTP notifications are
 * only logged.
 */
using System;
using System.Text;
using System.IO;
using System.Net.NetworkInformation;

using Microsoft.Phone.Notification;
using System.Windows.Threading;

using Newtonsoft.Json;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Procedure;
using System.Windows;
using QuickTransferLibV2.Misc;

namespace QuickTransferLibV2.Push
{
    public class PushNotify
    {
        // Holds the push channel that is created or found.
        private static HttpNotificationChannel m_PushChannel = null;

        // The name of our push channel.
        private static string m_ChannelName = HelperDevice.GetDeviceGUID();

        /// <summary>
        /// Stop the Push Notification Service
        /// </summary>
        public static void UnRegisterPushNotify()
        {
            try
            {
                // Cleared first, so the address reads empty even if the unbinding below throws.
                VariableParam.m_PushNotifyAddress = string.Empty;

                // Turn off all push notify knows
                if (m_PushChannel != null)
                {
                    // The channel is only unbound here, not closed. It stays in m_PushChannel, and
                    // a later RegisterPushNotifyServer finds it with no bindings and takes the
                    // branch that rebinds it.
                    if (m_PushChannel.IsShellTileBound)
                        m_PushChannel.UnbindToShellTile();
                    if (m_PushChannel.IsShellToastBound)
                        m_PushChannel.UnbindToShellToast();
                }
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }
        }
        public static void RegisterPushNotifyServer()
        {
            UserInfo autoUserInfo = QuickTransferLibV2.Procedure.LogonProcedure.GetAutoLogonUser();
            if (autoUserInfo != null)
            {
                // An auto-logon user whose PushNotifySwitch is null or at most zero stops
                // registration here, so no channel is found, created or bound.
                if (autoUserInfo.PushNotifySwitch == null || autoUserInfo.PushNotifySwitch <= 0)
                {
                    return;
                }
            }
            // 没有自动登录的用户时，按默认设置只开启Toast
            PushNotifyStatus pushSwitch = (autoUserInfo != null) ? autoUserInfo.PushNotifySwitch.Value : PushNotifyStatus.Toast_Enable;

            try
            {
                // Trying to find the push channel ...
                m_PushChannel = HttpNotificationChannel.Find(m_ChannelName);

                // A new channel reports its URI later through ChannelUriUpdated, so this branch
                // sets no address; the handler does that.
                if (m_PushChannel == null)
                {
                    // Create a new push notification channel ...
                    m_PushChannel = new HttpNotificationChannel(m_ChannelName);

                    // Register for all the push notification events
                    m_PushChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(PushChannel_ChannelUriUpdated);
                    m_PushChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(PushChannel_ErrorOccurred);
                    m_PushChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(PushChannel_ShellToastNotificationReceived);
                    m_PushChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(PushChannel_HttpRawNotificationReceived);

                    // Open new channel ...
                    m_PushChannel.Open();

                    // The switch is a flag set tested bit by bit. A value holding both
                    // Toast_Enable and Tile_Enable binds both displays, while one holding only
                    // Toast_Enable binds just toast.
                    if ((pushSwitch & PushNotifyStatus.Toast_Enable) > 0)
                        m_PushChannel.BindToShellToast();
                    if ((pushSwitch & PushNotifyStatus.Tile_Enable) > 0)
                        m_PushChannel.BindToShellTile();
                }
                else
                {
                    // An existing channel already bound to either display is treated as registered
                    // and left alone, including its event handlers.
                    if (m_PushChannel.IsShellTileBound || m_PushChannel.IsShellToastBound)
                        return;

                    // Register for all the push notification events
                    m_PushChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(PushChannel_ChannelUriUpdated);
                    m_PushChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(PushChannel_ErrorOccurred);
                    m_PushChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(PushChannel_ShellToastNotificationReceived);
                    m_PushChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(PushChannel_HttpRawNotificationReceived);

                    if ((pushSwitch & PushNotifyStatus.Toast_Enable) > 0)
                        m_PushChannel.BindToShellToast();
                    if ((pushSwitch & PushNotifyStatus.Tile_Enable) > 0)
                        m_PushChannel.BindToShellTile();

                    // Display current URI
                    VariableParam.m_PushNotifyAddress = m_PushChannel.ChannelUri.ToString();
                    // Unlike the new-channel path, the stored address is read directly from the
                    // found channel, and LogonToServer is not called from here.
                    Logger.LoggerToFile(LOGGER_LEVEL.RELEASE, "Push Channel URL:[{0}]", m_PushChannel.ChannelUri.ToString());
                }
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }
        }

        /// <summary>
        /// Runs when the platform assigns or changes the channel URI. It stores the new address
        /// first, so the address is already in VariableParam.m_PushNotifyAddress when
        /// LogonProcedure.LogonToServer runs.
        /// </summary>
        private static void PushChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            // Display current URI ...
            Logger.LoggerToFile(LOGGER_LEVEL.RELEASE, "Push Channel URL:[{0}]", e.ChannelUri.ToString());
            VariableParam.m_PushNotifyAddress = e.ChannelUri.ToString();

            // Send Channel URI to ...
            LogonProcedure.LogonToServer();
        }

        private static void PushChannel_ErrorOccurred(object sender, NotificationChannelErrorEventArgs e)
        {
            // Only logs the error message; no channel state is changed here.
            Logger.LoggerToFile(LOGGER_LEVEL.ERROR, "Push Channel URL:[{0}]", e.Message);
        }

        /// <summary>
        /// Gathers every key and value of the toast into one log line and picks out the value under
        /// "wp:Param", matched case-insensitively with invariant culture. It then starts the long
        /// link service whatever the toast carried.
        /// </summary>
        private static void PushChannel_ShellToastNotificationReceived(object sender, NotificationEventArgs e)
        {
            StringBuilder message = new StringBuilder();
            string relativeUri = string.Empty;

            message.AppendFormat("Received Toast {0}:\n", DateTime.Now.ToShortTimeString());

            // Parse out the information that was part of the message.
            foreach (string key in e.Collection.Keys)
            {
                message.AppendFormat("{0}: {1}\n", key, e.Collection[key]);

                if (string.Compare(key, "wp:Param", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.CompareOptions.IgnoreCase) == 0)
                {
                    // parsing special parameter
                    relativeUri = e.Collection[key];
                }
            }

            Logger.LoggerToFile(LOGGER_LEVEL.RELEASE, "Receive Toast Notify:[{0}]", message.ToString());

            // Server has messages
            QuickTransferLibV2.Procedure.LongLinkProcedure.StartLongLinkServerce();
        }

        private static void PushChannel_HttpRawNotificationReceived(object sender, HttpNotificationEventArgs e)
        {
            string message;
            // Disposing the reader also disposes the notification body stream once the whole body
            // has been read as text.
            using (StreamReader sr = new StreamReader(e.Notification.Body))
            {
                message = sr.ReadToEnd();
            }

            Logger.LoggerToFile(LOGGER_LEVEL.RELEASE, string.Format("Received Notification {0}:\n{1}", DateTime.Now.ToShortTimeString(), message));
        }
    }
}
