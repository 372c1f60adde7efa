/*
 * Wraps one long-lived socket connection to the push server for a logged-on user. Connecting sends
 * a verification message carrying the certifier ID right after the TCP connect. Send and receive
 * connect on demand when the socket is not open, report success as a bool, and pass text back
 * through a ref string that starts with a NUL-separated prefix. Socket errors and exceptions are
 * logged rather than thrown.
 */
using System;

using System.Net.Sockets;
using System.Text;
using System.Windows;

using Newtonsoft.Json;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Protocol;

namespace QuickTransferLibV2.Procedure
{
    public class SocketProcedure
    {
        private SocketClient m_SocketClient = new SocketClient();

        public bool ConnectToServr(ref string svrResponse)
        {
            // Starts as a failure code, so a caller who is not logged on gets false.
            SocketError sktError = SocketError.HostUnreachable;
            if (LogonProcedure.IsLogoned())
            {
                try
                {
                    if (m_SocketClient.IsConnected())
                    {
                        // An already open connection is reused without sending the verification
                        // again.
                        return true;
                    }

                    sktError = m_SocketClient.Connect(VariableParam.m_LongLinkServer.Address.ToString(), VariableParam.m_LongLinkServer.Port);
                    if (sktError == SocketError.Success)
                    {
                        // Only a successful send of the verification message counts as connected.
                        sktError = m_SocketClient.Send(Encoding.UTF8.GetBytes(Protocol.PushVerifyProtocol.GetFormatData(VariableParam.m_CertigierID)));
                        if ( sktError == SocketError.Success)
                        {
                            return true;
                        }
                    }

                    Logger.LoggerToFile(LOGGER_LEVEL.ERROR, sktError.ToString());
                }
                catch (Exception ex)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                }
            }

            return (sktError == SocketError.Success);
        }

        public void Close()
        {
            try
            {
                if (m_SocketClient.IsConnected())
                {
                    m_SocketClient.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
        }

        public bool SendToServer(byte[] sendContent, ref string svrResponse, bool bGetResponse)
        {
            SocketError sktError = SocketError.HostUnreachable;

            string errMsg = string.Empty;
            // Connects lazily; because ConnectToServr requires a logged-on user, a logged-out
            // caller gets false and nothing is sent.
            if (!m_SocketClient.IsConnected() && !ConnectToServr(ref errMsg))
            {
                return false;
            }

            try
            {
                sktError = m_SocketClient.Send(sendContent);
                if (sktError == SocketError.Success)
                {
                    bGetResponse = false;
                    if (bGetResponse)
                    {
                        sktError = m_SocketClient.Receive(ref svrResponse, default(TimeSpan), false);
                        if (sktError == SocketError.Success)
                        {
                            svrResponse = errMsg + "\0" + svrResponse;

                            return true;
                        }
                    }
                    else
                    {
                        // On success the reply always starts with errMsg followed by a NUL
                        // character, here with nothing after it.
                        svrResponse = errMsg + "\0";

                        return true;
                    }
                }

                Logger.LoggerToFile(LOGGER_LEVEL.ERROR, sktError.ToString());
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }

            return false;
        }

        public bool ReceiveFromServer(ref string svrResponse)
        {
            SocketError sktError = SocketError.HostUnreachable;

            string errMsg = string.Empty;
            try 
            {
                // A connect attempt that throws is only logged, and the read below is still
                // attempted.
                if (!m_SocketClient.IsConnected() && !ConnectToServr(ref errMsg))
                {
                    return false;
                }
            } 
            catch (Exception ex) 
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }

            try
            {
                // A read here may wait up to one hour for the server to push data.
                TimeSpan readTimeOut=TimeSpan.FromHours(1);
                sktError = m_SocketClient.Receive(ref svrResponse, readTimeOut, true);
                if (sktError == SocketError.Success)
                {
                    // Same layout as SendToServer: errMsg, a NUL character, then the received
                    // text.
                    svrResponse = errMsg + "\0" + svrResponse;
                    
                    return true;
                }

                Logger.LoggerToFile(LOGGER_LEVEL.ERROR, sktError.ToString());
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }

            return false;
        }

        public bool IsConnected()
        {
            try
            {
                // Exceptions from the connection check are swallowed and reported as not
                // connected.
                return m_SocketClient.IsConnected();
            }
            catch (Exception)
            {

            }

            return false;
        }
    }
}
