/*
 * Stores a host and port and initializes the socket API on construction. Connect throws on a
 * nonzero native result and otherwise hands the new handle to the base class.
 */
using System;

namespace NetworkApi
{
    public class SocketClient : Socket
    {
        string m_host;
        int m_port;
        
        public SocketClient(string host, int port)
        {
            m_port = port;
            m_host = host;
            api.Initialize();
        }


        public void Connect()
        {
            IntPtr sock;
            
            int sockRes =  api.Connect(m_host, m_port, out sock);

            if (sockRes != 0) throw new Exception("Could not connect");

            InteralSocket = sock;

        }
    }
}
