using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Internet
{
    public class SocketClient
    {
        private const int MAX_BUFFER_SIZE = 8192;
        private readonly int TIMEOUT_MILLISECONDS = 5000;
        private Socket _socket;
        private ManualResetEvent m_ReceiveClient = new ManualResetEvent(false);
        // 一个字符的UTF-8字节可能分在两次接收中
        private Decoder m_ReceiveDecoder = Encoding.UTF8.GetDecoder();

        public SocketError Connect(string ipAddress, int port)
        {
            ManualResetEvent _clientDone = new ManualResetEvent(false);
            SocketError socketError = SocketError.TimedOut;

            try
            {
                // Create DnsEndPoint. The hostName and port are passed in to this method.
                DnsEndPoint hostEntry = new DnsEndPoint(ipAddress, port);

                // Close the socket of an earlier connect before creating a new one
                if (_socket != null)
                {
                    _socket.Close();
                }
                m_ReceiveDecoder.Reset();

                // Create a stream-based, TCP socket using the InterNetwork Address Family. 
                _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // Create a SocketAsyncEventArgs object to be used in the connection request
                SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                socketEventArg.RemoteEndPoint = hostEntry;
                socketEventArg.UserToken = null;

                // Inline event handler for the Completed event.
                // Note: This event handler was implemented inline in order to make this method self-contained.
                EventHandler<SocketAsyncEventArgs> onCompleted = (s, e) =>
                {
                    _socket.NoDelay = true;
                    socketError = e.SocketError;

                    // Signal that the request is complete, unblocking the UI thread
                    _clientDone.Set();
                };
                socketEventArg.Completed += onCompleted;

                // Make an asynchronous Connect request over the socket
                if (!_socket.ConnectAsync(socketEventArg)) onCompleted(_socket, socketEventArg);

                // Block the UI thread for a maximum of TIMEOUT_MILLISECONDS milliseconds.
                // If no response comes back within this time then proceed
                _clientDone.WaitOne(TIMEOUT_MILLISECONDS);
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
                socketError = SocketError.SocketError;
            }

            return socketError;
        }

        public SocketError Send(byte[] data)
        {
            ManualResetEvent _clientDone = new ManualResetEvent(false);
            SocketError socketError = SocketError.TimedOut;

            try
            {
                if (_socket != null)
                {
                    if (_socket.Connected)
                    {
                        // Create a SocketAsyncEventArgs object to be used to send data over the socket
                        SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();
                        socketEventArg.RemoteEndPoint = _socket.RemoteEndPoint;
                        socketEventArg.UserToken = null;

                        // Inline event handler for the Completed event.
                        // Note: This event handler was implemented inline in order to make this method self-contained.
                        EventHandler<SocketAsyncEventArgs> onCompleted = (s, e) =>
                        {
                            socketError = e.SocketError;

                            // Signal that the request is complete, unblocking the UI thread
                            _clientDone.Set();
                        };
                        socketEventArg.Completed += onCompleted;

                        // Sets the state of the event to nonsignaled, causing threads to block
                        _clientDone.Reset();

                        // Sets the buffer to send with the SocketAsyncEventArgs object
                        socketEventArg.SetBuffer(data, 0, data.Length);

                        // Sends the data asynchronously to the host using the SendAsync method
                        if (!_socket.SendAsync(socketEventArg)) onCompleted(_socket, socketEventArg);

                        // Block the UI thread for a maximum of TIMEOUT_MILLISECONDS milliseconds.
                        // If no response comes back within this time then proceed.
                        _clientDone.WaitOne(TIMEOUT_MILLISECONDS);
                    }
                    else
                    {
                        socketError = SocketError.NotConnected;
                    }
                }
                else
                {
                    socketError = SocketError.NotInitialized;
                }
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
                socketError = SocketError.SocketError;
            }

            return socketError;
        }

        public SocketError Receive(ref string recvData, TimeSpan timeOut = default(TimeSpan), bool bWaitForever = false)
        {
            SocketError socketError = SocketError.TimedOut;

            try
            {
                string receive = "";

                if (_socket != null)
                {
                    if (_socket.Connected)
                    {
                        // Create a SocketAsyncEventArgs object to be used to receive data over the socket
                        SocketAsyncEventArgs socketEventArg = new SocketAsyncEventArgs();

                        // Sets the RemoteEndPoint property to the remote host and port
                        socketEventArg.RemoteEndPoint = _socket.RemoteEndPoint;

                        // Sets the buffer to receive with the SocketAsyncEventArgs object
                        socketEventArg.SetBuffer(new byte[MAX_BUFFER_SIZE], 0, MAX_BUFFER_SIZE);

                        // Inline event handler for the Completed event.
                        // Note: This event handler was implemented inline in order to make this method self-contained.
                        // each receive signals its own event: one still pending on a closed socket must not end the next
                        ManualResetEvent received = new ManualResetEvent(false);
                        EventHandler<SocketAsyncEventArgs> onCompleted = (s, e) =>
                        {
                            if (e.SocketError == SocketError.Success)
                            {
                                // Retrieve the data from the buffer and remove the tail '\0' character
                                if (e.Buffer.Length > 0)
                                {
                                    char[] chars = new char[Encoding.UTF8.GetMaxCharCount(e.BytesTransferred)];
                                    receive = new string(chars, 0, m_ReceiveDecoder.GetChars(e.Buffer, e.Offset, e.BytesTransferred, chars, 0));
                                    receive = receive.Trim(new char[] { '\0' });
                                }
                                else
                                {
                                    receive = "";
                                }
                            }

                            socketError = e.SocketError;

                            // Signal that the request is complete, unblocking the UI thread
                            received.Set();
                        };
                        socketEventArg.Completed += onCompleted;

                        // Sets the state of the event to nonsignaled, causing threads to block
                        m_ReceiveClient = received;

                        // Receives data asynchronously from a remote host using the ReceiveAsync method
                        if (!_socket.ReceiveAsync(socketEventArg)) onCompleted(_socket, socketEventArg);

                        if (bWaitForever == true)
                        {
                            // Block the UI thread until received
                            m_ReceiveClient.WaitOne();
                        }
                        else if (timeOut == default(TimeSpan))
                        {
                            // Block the UI thread for a maximum of TIMEOUT_MILLISECONDS milliseconds.
                            // If no response comes back within this time then proceed.
                            m_ReceiveClient.WaitOne(TIMEOUT_MILLISECONDS);
                        }
                        else
                        {
                            // Block the UI thread for a maximum of time.
                            // If no response comes back within this time then proceed.
                            m_ReceiveClient.WaitOne(timeOut);
                        }
                    }
                    else
                    {
                        socketError = SocketError.NotConnected;
                    }
                }
                else
                {
                    socketError = SocketError.NotInitialized;
                }

                recvData = receive;
            }
            catch (Exception e)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
                socketError = SocketError.SocketError;
                recvData = "";
            }

            return socketError;
        }

        public void Close()
        {
            Logger.LoggerToConsol("Close Socket..........................");

            try
            {
                if (_socket != null)
                {
                    // Let unblock the thread ...
                    m_ReceiveClient.Set();
                    System.Threading.Thread.Sleep(100);
                    
                    if (_socket.Connected == true)
                    {
                        _socket.Shutdown(SocketShutdown.Both);
                    }
                    _socket.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public bool IsConnected()
        {
            try
            {
                if (_socket != null)
                {
                    return _socket.Connected;
                }
            }
            catch (Exception)
            {
            }

            return false;

        }
    }
}
