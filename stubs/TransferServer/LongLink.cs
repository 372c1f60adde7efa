// Replacement of the app's backend (not the real server): the long link. Each message is JSON ended by \0.
// A client first sends its session id (FID 25) and is answered; the server keeps each verified connection by
// session, to push messages to it, and never closes a connection itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace TransferServer
{
    public class LongLink : IDisposable
    {
        readonly TcpListener m_Listener;
        readonly string m_Ip;
        readonly Dictionary<string, NetworkStream> m_Connections = new Dictionary<string, NetworkStream>();
        volatile bool m_Stopped;

        public Accounts Accounts;

        public LongLink(string ip, int port)
        {
            m_Ip = ip;
            m_Listener = new TcpListener(IPAddress.Parse(ip), port);
            m_Listener.Start();
            new Thread(AcceptLoop) { IsBackground = true, Name = "longlink" }.Start();
        }

        // ip:port, as the logon answers it (CIP)
        public string Address
        {
            get { return m_Ip + ":" + ((IPEndPoint)m_Listener.LocalEndpoint).Port; }
        }

        // Whether the session's long link is connected and verified.
        public bool IsConnected(string sid)
        {
            lock (m_Connections)
            {
                return m_Connections.ContainsKey(sid);
            }
        }

        void AcceptLoop()
        {
            while (!m_Stopped)
            {
                TcpClient client;
                try
                {
                    client = m_Listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            string sid = null;
            using (client)
            {
                NetworkStream stream = client.GetStream();
                var pending = new MemoryStream();
                var buffer = new byte[8192];
                try
                {
                    int read;
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        for (int i = 0; i < read; i++)
                        {
                            if (buffer[i] != 0)
                            {
                                pending.WriteByte(buffer[i]);
                                continue;
                            }
                            string message = Encoding.UTF8.GetString(pending.ToArray()).Trim();
                            pending.SetLength(0);
                            sid = Handle(message, stream) ?? sid;
                        }
                    }
                }
                catch (IOException)
                {
                }
                finally
                {
                    if (sid != null)
                    {
                        lock (m_Connections)
                        {
                            if (m_Connections.TryGetValue(sid, out NetworkStream kept) && kept == stream)
                            {
                                m_Connections.Remove(sid);
                            }
                        }
                    }
                }
            }
        }

        // Handles one message; returns the session id when the message verified one.
        string Handle(string message, NetworkStream stream)
        {
            JsonObject json;
            try
            {
                json = JsonNode.Parse(message).AsObject();
            }
            catch (Exception)
            {
                return null;    // the heartbeat (0x0B) and anything else that is not JSON
            }
            if ((int?)json["FID"] == 25)
            {
                string sid = (string)json["SID"];
                bool known = Accounts.SessionPhone(sid) != null;
                Send(stream, new JsonObject { ["FID"] = 25, ["RC"] = known ? 0 : 1 });
                if (!known)
                {
                    return null;
                }
                lock (m_Connections)
                {
                    m_Connections[sid] = stream;
                }
                return sid;
            }
            return null;
        }

        // Pushes a message to the session's long link; false when it is not connected.
        public bool Push(string sid, JsonObject message)
        {
            NetworkStream stream;
            lock (m_Connections)
            {
                if (!m_Connections.TryGetValue(sid, out stream))
                {
                    return false;
                }
            }
            return Send(stream, message);
        }

        static bool Send(NetworkStream stream, JsonObject message)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(message.ToJsonString() + "\0");
            try
            {
                lock (stream)
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        // A logon of the same account on another device: the earlier sessions' devices are told (PushLogonOut).
        public void LoggedOnElsewhere(List<string> earlierSessions)
        {
            foreach (string sid in earlierSessions)
            {
                Push(sid, new JsonObject { ["FID"] = 22, ["DES"] = "logged on elsewhere" });
            }
        }

        public void Dispose()
        {
            m_Stopped = true;
            m_Listener.Stop();
        }
    }
}
