using System;
using System.IO;
using System.Threading;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Procedure;
using Xunit;

namespace Tests
{
    // 003 keeps its state in statics, as the phone app does: it is started once, as the app starts it,
    // over an isolated store and an address book of its own, with the replacement server on this machine.
    public class QuickTransferFixture : IDisposable
    {
        public const string ConnectionString = "Data Source=isostore:/Database/QuickTransferV2.sdf";

        public readonly TransferServer.TransferServer Server;

        public QuickTransferFixture()
        {
            string dir = Directory.CreateTempSubdirectory("quicktransfer").FullName;
            Server = new TransferServer.TransferServer(new TransferServer.ServerSettings { CertificateFile = Path.Combine(dir, "server.pem") });
            Environment.SetEnvironmentVariable("http_proxy", Server.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", Server.ProxyUrl);
            // .NET on Linux reads the trusted roots' file from the native environment
            setenv("SSL_CERT_FILE", Server.CertificateFile, 1);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            string contacts = Path.Combine(dir, "contacts.json");
            File.WriteAllText(contacts, "[{\"DisplayName\": \"张三\", \"PhoneNumbers\": [\"13800000001\", \"+8613800000002\"]},"
                + " {\"DisplayName\": \"Li Si\", \"PhoneNumbers\": [\"13900000003\"]}]");
            Environment.SetEnvironmentVariable("WP_CONTACTS_FILE", contacts);

            GlobalConfigInstance.CreateDirectoryStruct();
            InitProcedure.AppInitilition();
            WaitFor(() => HelperContacts.m_ContactsInfoList.Count >= 3);
        }

        [System.Runtime.InteropServices.DllImport("libc")]
        static extern int setenv(string name, string value, int overwrite);

        public void Dispose()
        {
            Server.Dispose();
        }

        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }

    [CollectionDefinition("003")]
    public class QuickTransferCollection : ICollectionFixture<QuickTransferFixture>
    {
    }
}
