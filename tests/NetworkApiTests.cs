/*
 * Exercises SocketClient and SocketsApi against TcpListener servers on loopback, each bound to
 * port 0 so the system picks a free port that is then read back from LocalEndpoint. In the round
 * trip, a server task collects the request, answers "pong", then keeps reading until the client
 * closes, and returns every byte it received. The other tests cover connecting to a port that was
 * just freed, offset and count checks made before any socket use, and an HTTP POST whose request
 * line and body are parsed by hand.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NetworkApi;
using Xunit;

namespace Tests
{
    public class NetworkApiTests
    {
        [Fact]
        public void RoundTripThroughSocketClient()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<byte[]> server = Task.Run(() =>
            {
                using (var peer = listener.AcceptTcpClient())
                {
                    var stream = peer.GetStream();
                    var received = new MemoryStream();
                    var buf = new byte[64];
                    int n;
                    while (received.Length < 4 && (n = stream.Read(buf, 0, buf.Length)) > 0) received.Write(buf, 0, n);
                    stream.Write(Encoding.ASCII.GetBytes("pong"));
                    while ((n = stream.Read(buf, 0, buf.Length)) > 0) received.Write(buf, 0, n);
                    return received.ToArray();
                }
            });

            var client = new SocketClient("127.0.0.1", port);
            client.Connect();
            // Offset 2 and count 4 select "ping" out of "xxping"; Send must report the four bytes
            // as sent.
            Assert.Equal(4, client.Send(Encoding.ASCII.GetBytes("xxping"), 2, 4));
            var answer = new byte[8];
            // Receives into the buffer from index 2, with room for at most 6 bytes; the returned
            // count is then used to decode exactly that slice.
            int read = client.Recieve(answer, 2, 6);
            client.SendEof();
            client.Close();

            Assert.Equal("pong", Encoding.ASCII.GetString(answer, 2, read));
            Assert.True(server.Wait(5000));
            Assert.Equal(new byte[] { (byte)'p', (byte)'i', (byte)'n', (byte)'g', 0xFF }, server.Result);
            listener.Stop();
        }

        [Fact]
        public void ConnectingToAPortNobodyListensOnThrows()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener frees the port it got, so nothing is listening there when
            // Connect runs.
            listener.Stop();

            var client = new SocketClient("127.0.0.1", port);
            // Assert.Throws matches the exact type, so Connect must throw System.Exception itself
            // and not a subclass such as SocketException.
            Assert.Throws<Exception>(() => client.Connect());
        }

        [Fact]
        public void SendPastTheBufferThrowsBeforeSending()
        {
            var client = new SocketClient("127.0.0.1", 1);
            // 2 + 3 and 1 + 4 both exceed the 4-byte buffer; port 1 is never connected, so the
            // ArgumentException must be thrown before any network use.
            Assert.Throws<ArgumentException>(() => client.Send(new byte[4], 2, 3));
            Assert.Throws<ArgumentException>(() => client.Recieve(new byte[4], 1, 4));
        }

        [Fact]
        public void HttpPostDeliversPathAndBody()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Task<string> server = Task.Run(() =>
            {
                using (var peer = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(peer.GetStream(), Encoding.ASCII);
                    string requestLine = reader.ReadLine();
                    int length = 0;
                    string line;
                    // Header lines are read until the blank line; "Content-Length:" is 15
                    // characters, so Substring(15) leaves just the number, which sizes the body
                    // read.
                    while ((line = reader.ReadLine()) != "")
                        if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15).Trim());
                    var body = new char[length];
                    reader.ReadBlock(body, 0, length);
                    var answer = Encoding.ASCII.GetBytes("HTTP/1.1 201 Created\r\nContent-Length: 0\r\n\r\n");
                    peer.GetStream().Write(answer, 0, answer.Length);
                    // Request line and body are joined with "|" so one assertion checks both.
                    return requestLine + "|" + new string(body);
                }
            });

            int status = new SocketsApi().HttpPost("127.0.0.1", port, "/upload/a", Encoding.ASCII.GetBytes("hello"));

            Assert.Equal(201, status);
            Assert.Equal("POST /upload/a HTTP/1.1|hello", server.Result);
            listener.Stop();
        }
    }
}
