/*
 * Exposes C-style TCP client calls over System.Net.Sockets. Connect opens a socket and hands back
 * a numeric handle, and SendBytes, ReadBytes, the timeout setters and Close look that handle up in
 * a static table that every instance shares. Data moves between caller-owned unmanaged memory and
 * managed arrays through Marshal.Copy. Results are 0 or a byte count on success, -1 for an unknown
 * handle or a failed transfer, and a SocketError code when connecting fails. HttpPost uses no
 * handle: it opens its own connection for a single request.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace NetworkApi
{
    /// <summary>
    /// The NetworkClass of Network.dll, written over System.Net.Sockets: a socket handle is a number
    /// that stands for an open TCP socket; the calls return 0 (or a byte count) on success.
    /// </summary>
    public class NetworkClass : INetSockets
    {
        /// <summary>
        /// Maps handles to open sockets. It is a concurrent dictionary so that calls on different
        /// threads can add, look up and remove entries.
        /// </summary>
        static readonly ConcurrentDictionary<long, System.Net.Sockets.Socket> m_sockets = new ConcurrentDictionary<long, System.Net.Sockets.Socket>();
        /// <summary>
        /// Holds the last handle issued. Interlocked.Increment makes the first handle 1, so
        /// IntPtr.Zero never names a socket.
        /// </summary>
        static long m_lastHandle;

        const int SOCKET_ERROR = -1;

        /// <summary>
        /// There is nothing to set up or release here, so Initialize and Cleanup both return 0.
        /// </summary>
        public int Initialize()
        {
            return 0;
        }

        public int Cleanup()
        {
            return 0;
        }

        public int Connect(string name, int port, out IntPtr socket)
        {
            // Stays IntPtr.Zero when the connection fails.
            socket = IntPtr.Zero;
            var client = new System.Net.Sockets.Socket(SocketType.Stream, ProtocolType.Tcp);
            try
            {
                client.Connect(name, port);
            }
            catch (SocketException ex)
            {
                client.Dispose();
                // Only a SocketException becomes a return code. The unconnected socket is disposed
                // and its SocketError value is returned in place of a handle.
                return (int)ex.SocketErrorCode;
            }
            // A handle is registered only after the connect has succeeded.
            long handle = Interlocked.Increment(ref m_lastHandle);
            m_sockets[handle] = client;
            socket = new IntPtr(handle);
            return 0;
        }

        public int SendBytes(IntPtr socket, IntPtr buffer, int length, int flags)
        {
            System.Net.Sockets.Socket s;
            if (!m_sockets.TryGetValue(socket.ToInt64(), out s)) return SOCKET_ERROR;
            byte[] bytes = new byte[length];
            // Exactly length bytes are copied from the caller's buffer before sending, so that
            // buffer must hold at least that many.
            Marshal.Copy(buffer, bytes, 0, length);
            try
            {
                // Returns the byte count that Socket.Send reports. The flags are cast straight to
                // SocketFlags.
                return s.Send(bytes, 0, length, (SocketFlags)flags);
            }
            catch (SocketException)
            {
                return SOCKET_ERROR;
            }
        }

        public int ReadBytes(IntPtr socket, IntPtr buffer, int length)
        {
            System.Net.Sockets.Socket s;
            if (!m_sockets.TryGetValue(socket.ToInt64(), out s)) return SOCKET_ERROR;
            byte[] bytes = new byte[length];
            try
            {
                // Receive returns 0 when the peer has closed the connection. If ReceiveTimeout
                // expires, a SocketException is raised and the method returns -1.
                int read = s.Receive(bytes, 0, length, SocketFlags.None);
                // Only the bytes actually read are copied back, so the rest of the caller's buffer
                // is left as it was.
                Marshal.Copy(bytes, 0, buffer, read);
                return read;
            }
            catch (SocketException)
            {
                return SOCKET_ERROR;
            }
        }

        public int Close(IntPtr socket)
        {
            System.Net.Sockets.Socket s;
            // Because TryRemove takes the entry out, a second Close on the same handle returns -1
            // and does not dispose the socket again.
            if (!m_sockets.TryRemove(socket.ToInt64(), out s)) return SOCKET_ERROR;
            s.Dispose();
            return 0;
        }

        public int SetRecieveTimeout(IntPtr socket, int timeout)
        {
            System.Net.Sockets.Socket s;
            if (!m_sockets.TryGetValue(socket.ToInt64(), out s)) return SOCKET_ERROR;
            // The timeout is in milliseconds, as Socket.ReceiveTimeout takes it; 0 or -1 means no
            // timeout.
            s.ReceiveTimeout = timeout;
            return 0;
        }

        public int SetSendTimeout(IntPtr socket, int timeout)
        {
            System.Net.Sockets.Socket s;
            if (!m_sockets.TryGetValue(socket.ToInt64(), out s)) return SOCKET_ERROR;
            s.SendTimeout = timeout;
            return 0;
        }

        /// <summary>Posts the buffer to http://remoteServer:remotePort/path; returns the answer's HTTP status code, or the socket error code when the server cannot be reached.</summary>
        public int HttpPost(string remoteServer, int remotePort, string path, IntPtr buffer, int len)
        {
            byte[] body = new byte[len];
            Marshal.Copy(buffer, body, 0, len);
            try
            {
                using (var client = new TcpClient(remoteServer, remotePort))
                using (NetworkStream stream = client.GetStream())
                {
                    // The path is inserted exactly as given. Connection: close asks the server to
                    // end the connection after it answers.
                    string head = "POST " + path + " HTTP/1.1\r\nHost: " + remoteServer + ":" + remotePort
                        + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + len + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, len);
                    // Only the status line is read. For "HTTP/1.1 200 OK" the split puts "200" at
                    // index 1, and 200 is returned.
                    string statusLine = new StreamReader(stream, Encoding.ASCII).ReadLine();
                    string[] parts = statusLine == null ? new string[0] : statusLine.Split(' ');
                    int status;
                    // If the stream closed before a line arrived (null) or the second field is not
                    // a number, the result is -1.
                    return parts.Length > 1 && int.TryParse(parts[1], out status) ? status : SOCKET_ERROR;
                }
            }
            catch (SocketException ex)
            {
                return (int)ex.SocketErrorCode;
            }
        }
    }
}
