// Replacement of the app's backend (not the real server): the long link. Each message is JSON ended by \0.
// A client first sends its session id (FID 25) and is answered; the server keeps each verified connection by
// session, to push messages to it, and never closes a connection itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

        public Accounts Accounts;
        public Pictures Pictures;

        // pushes waiting for their MI to come back, by MI: the phone they are for and the message
        readonly Dictionary<int, (string Phone, JsonObject Message)> m_Unacknowledged = new Dictionary<int, (string Phone, JsonObject Message)>();
        int m_LastMessageId;

        public LongLink(string ip, int port)
        {
            m_Ip = ip;
            m_Listener = new TcpListener(IPAddress.Parse(ip), port);
            m_Listener.Start();
            new Thread(() => TransferServer.AcceptLoop(m_Listener, Serve)) { IsBackground = true, Name = "longlink" }.Start();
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
            int? fid = (int?)json["FID"];
            if (fid == null && json["MI"] != null)
            {
                lock (m_Unacknowledged)
                {
                    m_Unacknowledged.Remove((int)json["MI"]);
                }
                return null;
            }
            if (fid == 25)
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
                ResendUnacknowledged(Accounts.SessionPhone(sid));
                return sid;
            }

            string phone = SessionOf(stream);
            if (phone == null)
            {
                return null;
            }
            if (fid == 13)
            {
                Picture picture = Pictures.Find((long)json["PID"]);
                if (picture == null || picture.Sender != phone)
                {
                    return null;
                }
                if (!Pictures.Complete(picture))
                {
                    PushToPhone(phone, new JsonObject { ["FID"] = 34, ["PID"] = picture.Id, ["URL"] = Pictures.ImageUrl(picture.Id), ["DES"] = "not an image" });
                    return null;
                }
                foreach (string receiver in picture.Receivers)
                {
                    if (Accounts.Find(receiver)?.Password != null)
                    {
                        PushToPhone(receiver, Pictures.NewMessage(picture));
                    }
                }
            }
            else if (fid == 17 || fid == 19)
            {
                // a receiver got (17) or read (19) pictures: their senders are told (18, 20)
                foreach (JsonNode item in json["Data"]?.AsArray() ?? new JsonArray())
                {
                    Picture picture = Pictures.Find((long)item["PID"]);
                    if (picture != null && picture.Receivers.Contains(phone))
                    {
                        var receipt = new JsonObject { ["SSN"] = picture.SendIndex, ["PID"] = picture.Id, ["PN"] = phone };
                        PushToPhone(picture.Sender, new JsonObject { ["FID"] = fid + 1, ["Data"] = new JsonArray(receipt) });
                    }
                }
            }
            return null;
        }

        // The phone whose verified session this connection is, or null.
        string SessionOf(NetworkStream stream)
        {
            lock (m_Connections)
            {
                foreach (KeyValuePair<string, NetworkStream> connection in m_Connections)
                {
                    if (connection.Value == stream)
                    {
                        return Accounts.SessionPhone(connection.Key);
                    }
                }
            }
            return null;
        }

        // Pushes a message with a new MI to every connected session of the phone; it is sent again when the
        // phone connects, until its MI comes back.
        void PushToPhone(string phone, JsonObject message)
        {
            lock (m_Unacknowledged)
            {
                message["MI"] = ++m_LastMessageId;
                m_Unacknowledged[m_LastMessageId] = (phone, message);
            }
            SendToPhone(phone, message);
        }

        void SendToPhone(string phone, JsonObject message)
        {
            List<string> sessions;
            lock (m_Connections)
            {
                sessions = new List<string>(m_Connections.Keys);
            }
            foreach (string sid in sessions)
            {
                if (Accounts.SessionPhone(sid) == phone)
                {
                    Push(sid, message);
                }
            }
        }

        void ResendUnacknowledged(string phone)
        {
            List<JsonObject> waiting = new List<JsonObject>();
            lock (m_Unacknowledged)
            {
                foreach ((string Phone, JsonObject Message) item in m_Unacknowledged.Values)
                {
                    if (item.Phone == phone)
                    {
                        waiting.Add(item.Message);
                    }
                }
            }
            foreach (JsonObject message in waiting)
            {
                SendToPhone(phone, message);
            }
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
            byte[] bytes;
            lock (message)
            {
                bytes = Encoding.UTF8.GetBytes(message.ToJsonString() + "\0");
            }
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
            m_Listener.Stop();
        }
    }
}
