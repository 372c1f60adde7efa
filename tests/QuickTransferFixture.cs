using System;
using System.IO;
using System.Threading;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Procedure;
using QuickTransferLibV2.Protocol;
using Xunit;

namespace Tests
{
    // QuickTransferLibV2 keeps its state in statics, as the phone app does: it is started once, as the app starts it,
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

        // Runs a protocol and waits for its callback.
        public static (S resp, Exception ex) Run<S>(Action<QuickTransferLibV2.Protocol.ProtocolResponseCallback<S>> start)
        {
            var done = new System.Threading.Tasks.TaskCompletionSource<(S, Exception)>();
            start((resp, ex, raw) => done.TrySetResult((resp, ex)));
            Assert.True(done.Task.Wait(30000), "no callback");
            return done.Task.Result;
        }

        // A new account through the four protocols; returns its phone number.
        public string NewAccount(string password)
        {
            string phone = "137" + Random.Shared.Next(10000000, 99999999);
            Assert.Equal(0, Run<Register_Response>(cb => new RegisterProtocol(phone, 1, cb).ProtocolRun()).resp._RegisterInfo);
            Assert.Equal(0, Run<GetVerifyCode_Response>(cb => new GetVerifyCodeProtocol(phone, 1, cb).ProtocolRun()).resp._ResualtCode);
            string code = Server.Accounts.LastVerifyCode(phone);
            Assert.Equal(0, Run<VerifyCode_Response>(cb => new VerifyCodeProtocol(phone, code, cb).ProtocolRun()).resp._ResualtCode);
            Assert.Equal(0, Run<SetPassword_Response>(cb => new SetPasswordProtocol(phone, password, cb).ProtocolRun()).resp._ResualtCode);
            return phone;
        }

        // The session id of a logon, or null when it is refused.
        public static string LogonSid(string phone, string password)
        {
            Logon_Response logon = Run<Logon_Response>(cb => new LogonProtocol(phone, password, 1, cb).ProtocolRun()).resp;
            return logon._ResualtCode == 0 ? logon._logonValue._registerInfo._certigierID : null;
        }

        // What the push channel's URI does: logon again and open the long link. The long link of an earlier user
        // in this process is verified again for this one.
        public void OpenLongLink()
        {
            string first = VariableParam.m_CertigierID;
            LogonProcedure.LogonToServer();
            WaitFor(() => VariableParam.m_CertigierID != first);
            LongLinkProcedure.CloseReceiveConnect();
            WaitFor(() => Server.LongLink.IsConnected(VariableParam.m_CertigierID), 10);
        }

        public static void WaitFor(Func<bool> condition, int seconds = 5)
        {
            for (int i = 0; i < seconds * 20 && !condition(); i++)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }
    }

    [CollectionDefinition("QuickTransferLibV2")]
    public class QuickTransferCollection : ICollectionFixture<QuickTransferFixture>
    {
    }
}
