/*
 * Wraps a native socket handle in send, receive, timeout and close calls, and forwards each call
 * to a SocketsApi instance created for each object. A subclass gets the handle and assigns it
 * through the protected property, whose setter pushes the stored timeouts onto the new handle.
 * Disposal closes the handle and then runs the API's cleanup.
 */
using System;
namespace NetworkApi
{
    public abstract class Socket : IDisposable
    {
        IntPtr m_socket;

        protected IntPtr InteralSocket
        {
            get { return m_socket; }
            // Both timeouts are reapplied here, so values set before a handle exists still reach
            // the socket once it is assigned.
            set { m_socket = value; SendTimeout = m_sendTimeout; RecieveTimeout = m_recieveTimeout; }
        }

        int m_sendTimeout = 5000;
        public int SendTimeout
        {
            get { return m_sendTimeout; }
            set { m_sendTimeout = value; api.SetSendTimeout(InteralSocket, m_sendTimeout); }
        }

        int m_recieveTimeout = 5000;
        public int RecieveTimeout
        {
            get { return m_recieveTimeout; }
            set { m_recieveTimeout = value; api.SetRecieveTimeout(InteralSocket, m_recieveTimeout); }
        }

        protected SocketsApi api = new SocketsApi();

        public int Send(byte[] buffer, int offset, int byteCount)
        {
            // For a 10-byte buffer, offset 4 with byteCount 6 passes while byteCount 7 throws; the
            // native send result is returned unchanged.
            if (byteCount + offset > buffer.Length) throw new ArgumentException("Length cannot be larger than the buffer", "byteCount");
            return api.SendBytes(InteralSocket, buffer, offset, byteCount, 0);
        }

        public void SendEof()
        {
            api.SendEof(m_socket);
        }

        public int Recieve(byte[] buffer, int offset, int readByteCount)
        {
            if (readByteCount + offset > buffer.Length) throw new ArgumentException("Length cannot be larger than the buffer", "readByteCount");
            return api.ReadBytes(InteralSocket, buffer, offset, readByteCount);
        }

        public int Recieve(byte[] buffer)
        {
            return Recieve(buffer, 0, buffer.Length);
        }

        public void Close()
        {
            api.Close(InteralSocket);
        }

        public void Dispose()
        {
            Close();
            // Cleanup pairs with the Initialize call that SocketClient makes in its constructor,
            // so it runs after the handle is closed.
            api.Cleanup();
        }
    }
}
