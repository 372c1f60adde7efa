// Replacement of the app's backend (not the real server): starts it for a manual run.
using System;
using System.Threading;

namespace TransferServer
{
    class Program
    {
        static void Main()
        {
            ServerSettings settings = ServerSettings.FromEnvironment(8888, 8899);
            using (var server = new TransferServer(settings))
            {
                Console.WriteLine("Transfer server: proxy " + server.ProxyUrl + ", long link " + server.LongLink.Address);
                Console.WriteLine("Point the app at it:");
                Console.WriteLine("  export http_proxy=" + server.ProxyUrl + " https_proxy=" + server.ProxyUrl + " SSL_CERT_FILE=" + server.CertificateFile);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
