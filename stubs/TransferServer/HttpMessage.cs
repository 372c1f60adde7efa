// Replacement of the app's backend (not the real server): one HTTP request or response as it crosses the proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TransferServer
{
    public class HttpRequest
    {
        public string Method;
        public string Target;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        // The path of an absolute-form ("http://host/path") or origin-form ("/path") target.
        public string Path
        {
            get
            {
                string target = Target;
                int scheme = target.IndexOf("://", StringComparison.Ordinal);
                if (scheme >= 0)
                {
                    int slash = target.IndexOf('/', scheme + 3);
                    target = slash < 0 ? "/" : target.Substring(slash);
                }
                int query = target.IndexOf('?');
                return query < 0 ? target : target.Substring(0, query);
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    line.Append((char)b);
                }
            }
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        // Reads one request; null when the client has closed the connection.
        public static HttpRequest Read(Stream stream)
        {
            string requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine))
            {
                return null;
            }
            string[] parts = requestLine.Split(' ');
            var request = new HttpRequest { Method = parts[0], Target = parts[1] };
            string line;
            // A header name that comes twice keeps only its last value here. HTTP lets repeated
            // fields be joined into one comma-separated value.
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            // Only a body announced by Content-Length is read here. HTTP/1.1 also lets a client
            // send its body chunked (Transfer-Encoding: chunked). Such a request comes back with
            // an empty Body, and its chunks stay unread in the stream.
            string length;
            if (request.Headers.TryGetValue("Content-Length", out length))
            {
                string expect;
                if (request.Headers.TryGetValue("Expect", out expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
                {
                    byte[] proceed = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(proceed, 0, proceed.Length);
                }
                request.Body = new byte[long.Parse(length)];
                int read = 0;
                while (read < request.Body.Length)
                {
                    int n = stream.Read(request.Body, read, request.Body.Length - read);
                    if (n <= 0)
                    {
                        throw new EndOfStreamException();
                    }
                    read += n;
                }
            }
            return request;
        }
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string Reason = "OK";
        public string ContentType = "application/json; charset=utf-8";
        public Dictionary<string, string> Headers = new Dictionary<string, string>();
        public byte[] Body = new byte[0];

        public static HttpResponse Json(string json)
        {
            return new HttpResponse { Body = Encoding.UTF8.GetBytes(json) };
        }

        public static HttpResponse NotFound()
        {
            return new HttpResponse { Status = 404, Reason = "Not Found", ContentType = "text/plain" };
        }

        public void Write(Stream stream)
        {
            var head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(Status).Append(' ').Append(Reason).Append("\r\n");
            head.Append("Content-Type: ").Append(ContentType).Append("\r\n");
            head.Append("Content-Length: ").Append(Body.Length).Append("\r\n");
            foreach (KeyValuePair<string, string> header in Headers)
            {
                head.Append(header.Key).Append(": ").Append(header.Value).Append("\r\n");
            }
            head.Append("\r\n");
            byte[] headBytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(Body, 0, Body.Length);
            stream.Flush();
        }
    }
}
