// Replacement of the app's backend (not the real server). It listens on a loopback port as an HTTP proxy:
// absolute-form requests (POST http://api.quicktransfer.example/...) are answered here, and for
// CONNECT ca.transfer.example:443 it answers 200 and speaks TLS with a self-signed certificate for that name,
// whose PEM it writes to a file (the client trusts it through SSL_CERT_FILE). The long link is a plain TCP port
// whose ip:port the logon answers. All state is in memory and every answer is computed from what clients sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace TransferServer
{
    public class ServerSettings
    {
        public int ProxyPort;
        public int LongLinkPort;
        public string LongLinkIp = "127.0.0.1";
        public string SecurityKey = "{SECURITY-KEY-PLACEHOLDER}";
        public string CertificateFile = Path.Combine(Path.GetTempPath(), "transfer-server.pem");
        public string TlsHost = "ca.transfer.example";

        // TRANSFER_PROXY_PORT, TRANSFER_LONGLINK_PORT, TRANSFER_LONGLINK_IP, TRANSFER_SECURITY_KEY, TRANSFER_CERT_FILE
        public static ServerSettings FromEnvironment(int defaultProxyPort, int defaultLongLinkPort)
        {
            var settings = new ServerSettings();
            settings.ProxyPort = int.Parse(Environment.GetEnvironmentVariable("TRANSFER_PROXY_PORT") ?? defaultProxyPort.ToString());
            settings.LongLinkPort = int.Parse(Environment.GetEnvironmentVariable("TRANSFER_LONGLINK_PORT") ?? defaultLongLinkPort.ToString());
            settings.LongLinkIp = Environment.GetEnvironmentVariable("TRANSFER_LONGLINK_IP") ?? settings.LongLinkIp;
            settings.SecurityKey = Environment.GetEnvironmentVariable("TRANSFER_SECURITY_KEY") ?? settings.SecurityKey;
            settings.CertificateFile = Environment.GetEnvironmentVariable("TRANSFER_CERT_FILE") ?? settings.CertificateFile;
            return settings;
        }
    }

    public class TransferServer : IDisposable
    {
        readonly ServerSettings m_Settings;
        readonly TcpListener m_Proxy;
        readonly X509Certificate2 m_Certificate;
        readonly Dictionary<string, Func<JsonObject, HttpRequest, JsonObject>> m_Routes = new Dictionary<string, Func<JsonObject, HttpRequest, JsonObject>>();

        public readonly Accounts Accounts;
        public readonly Pictures Pictures;
        public readonly Club Club;
        public readonly LongLink LongLink;

        public TransferServer(ServerSettings settings)
        {
            m_Settings = settings;
            m_Certificate = CreateCertificate(settings.TlsHost, settings.CertificateFile);
            m_Proxy = new TcpListener(IPAddress.Loopback, settings.ProxyPort);
            m_Proxy.Start();
            LongLink = new LongLink(settings.LongLinkIp, settings.LongLinkPort);
            Accounts = new Accounts(settings, LongLink);
            Accounts.AddRoutes(m_Routes);
            Pictures = new Pictures(Accounts);
            Pictures.AddRoutes(m_Routes);
            Club = new Club(Accounts, Path.Combine(AppContext.BaseDirectory, "data"));
            Club.AddRoutes(m_Routes);
            LongLink.Accounts = Accounts;
            LongLink.Pictures = Pictures;
            new Thread(() => AcceptLoop(m_Proxy, Serve)) { IsBackground = true, Name = "proxy" }.Start();
        }

        public int ProxyPort
        {
            get { return ((IPEndPoint)m_Proxy.LocalEndpoint).Port; }
        }

        public string ProxyUrl
        {
            get { return "http://127.0.0.1:" + ProxyPort; }
        }

        public string CertificateFile
        {
            get { return m_Settings.CertificateFile; }
        }

        static X509Certificate2 CreateCertificate(string host, string pemFile)
        {
            using (RSA key = RSA.Create(2048))
            {
                var request = new CertificateRequest("CN=" + host, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                using (X509Certificate2 certificate = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)))
                {
                    File.WriteAllText(pemFile, certificate.ExportCertificatePem());
                    return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
                }
            }
        }

        // Serves each connection of the listener on a thread of its own, until the listener is stopped.
        internal static void AcceptLoop(TcpListener listener, Action<TcpClient> serve)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                new Thread(() => serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    Stream stream = client.GetStream();
                    HttpRequest request;
                    while ((request = HttpRequest.Read(stream)) != null)
                    {
                        if (request.Method == "CONNECT")
                        {
                            byte[] ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n");
                            stream.Write(ok, 0, ok.Length);
                            var tls = new SslStream(stream);
                            tls.AuthenticateAsServer(m_Certificate);
                            stream = tls;
                            continue;
                        }
                        Answer(request).Write(stream);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is System.Security.Authentication.AuthenticationException)
                {
                }
            }
        }

        HttpResponse Answer(HttpRequest request)
        {
            Func<JsonObject, HttpRequest, JsonObject> handler;
            if (request.Method == "POST" && m_Routes.TryGetValue(request.Path, out handler))
            {
                JsonObject body;
                try
                {
                    body = Accounts.RequestJson(request);
                }
                catch (Exception)
                {
                    return HttpResponse.Json("{\"RC\":400,\"MSG\":\"bad request\"}");
                }
                return HttpResponse.Json(handler(body, request).ToJsonString());
            }
            byte[] file;
            if (request.Method == "GET" && Accounts.Files.TryGetValue(request.Path, out file))
            {
                return Pictures.Content(file, request);
            }
            return Pictures.Transfer(request) ?? Club.Transfer(request) ?? HttpResponse.NotFound();
        }

        public void Dispose()
        {
            m_Proxy.Stop();
            LongLink.Dispose();
        }
    }
}
