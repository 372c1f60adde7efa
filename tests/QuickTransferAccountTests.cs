using System;
using System.Threading.Tasks;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Protocol;
using Xunit;

namespace Tests
{
    // 003's account, logon and profile jobs against the replacement server.
    [Collection("003")]
    public class QuickTransferAccountTests
    {
        readonly QuickTransferFixture m_Fixture;
        static readonly Random Rnd = new Random();

        public QuickTransferAccountTests(QuickTransferFixture fixture)
        {
            m_Fixture = fixture;
        }

        // Runs a protocol and waits for its callback.
        static (S resp, Exception ex) Run<S>(Action<ProtocolResponseCallback<S>> start)
        {
            var done = new TaskCompletionSource<(S, Exception)>();
            start((resp, ex, raw) => done.TrySetResult((resp, ex)));
            Assert.True(done.Task.Wait(20000), "no callback");
            return done.Task.Result;
        }

        [Fact]
        public void LogonProtocolOverHttps()
        {
            string phone = "137" + Rnd.Next(10000000, 99999999);
            Run<Register_Response>(cb => new RegisterProtocol(phone, 1, cb).ProtocolRun());
            Run<GetVerifyCode_Response>(cb => new GetVerifyCodeProtocol(phone, 1, cb).ProtocolRun());
            Run<VerifyCode_Response>(cb => new VerifyCodeProtocol(phone, m_Fixture.Server.Accounts.LastVerifyCode(phone), cb).ProtocolRun());
            var set = Run<SetPassword_Response>(cb => new SetPasswordProtocol(phone, "secret1", cb).ProtocolRun());
            Assert.Equal(0, set.resp._ResualtCode);
            var logon = Run<Logon_Response>(cb => new LogonProtocol(phone, "secret1", 1, cb).ProtocolRun());
            Assert.Null(logon.ex);
            Assert.Equal(0, logon.resp._ResualtCode);
            Assert.Equal(m_Fixture.Server.LongLink.Address, logon.resp._logonValue._registerInfo._longLinkAddress);
        }
    }
}
