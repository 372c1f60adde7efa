/*
 * Runs account flows through QuickTransferLibV2's protocol classes against the server held by the
 * shared fixture: registration and logon, the logon procedure with its page navigation, long link
 * and logout, stored users per phone number, password change and reset, profile and feedback,
 * refused inputs, and requests with no reachable server. Each protocol call goes through
 * QuickTransferFixture.Run, which blocks until the protocol's callback fires and returns its
 * response and exception. Accounts come from NewAccount with random numbers, so tests sharing the
 * collection's static library state don't reuse each other's users.
 */
using System;
using System.Linq;
using System.Net;
using Microsoft.Phone.Controls;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Procedure;
using QuickTransferLibV2.Protocol;
using Xunit;

namespace Tests
{
    // QuickTransferLibV2's account, logon and profile jobs against the replacement server.
    [Collection("QuickTransferLibV2")]
    public class QuickTransferAccountTests
    {
        /// <summary>
        /// Given by xUnit from the collection, so every test class in the collection works with the
        /// same server and started library.
        /// </summary>
        readonly QuickTransferFixture m_Fixture;

        public QuickTransferAccountTests(QuickTransferFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void NewAccountRegistersAndLogsOn()
        {
            string phone = m_Fixture.NewAccount("secret1");

            // Run returns a (resp, ex) pair; only the response is kept, so a missing response
            // surfaces as a null dereference.
            Logon_Response logon = QuickTransferFixture.Run<Logon_Response>(cb => new LogonProtocol(phone, "secret1", 1, cb).ProtocolRun()).resp;
            Assert.Equal(0, logon._ResualtCode);
            Assert.Equal(m_Fixture.Server.LongLink.Address, logon._logonValue._registerInfo._longLinkAddress);
            Assert.Equal(phone, m_Fixture.Server.Accounts.SessionPhone(logon._logonValue._registerInfo._certigierID));
            // Registering an already registered number answers 1, where NewAccount expects 0 for a
            // fresh one.
            Assert.Equal(1, QuickTransferFixture.Run<Register_Response>(cb => new RegisterProtocol(phone, 1, cb).ProtocolRun()).resp._RegisterInfo);
        }

        [Fact]
        public void LogonProcedureLogsOnStartsTheLongLinkAndLogsOut()
        {
            string phone = m_Fixture.NewAccount("secret2");
            // The root frame's Source shows which page the logon procedure navigated to.
            var frame = (PhoneApplicationFrame)System.Windows.Application.Current.RootVisual;

            LogonProcedure.LogonToQuickTransfer(phone, "secret2");
            // Both conditions are polled together: being logged on comes before the navigation to
            // SendPage.
            QuickTransferFixture.WaitFor(() => LogonProcedure.IsLogoned() && frame.Source.OriginalString == "/Views/SendPage.xaml");
            Assert.Equal(phone, m_Fixture.Server.Accounts.SessionPhone(VariableParam.m_CertigierID));
            Assert.Equal(m_Fixture.Server.LongLink.Address, VariableParam.m_LongLinkServer.ToString());
            Assert.Contains(new QuickTransferLibV2.Database.DatabaseContent(QuickTransferFixture.ConnectionString).tab_UserInfo, u => u.UserName == phone);

            // OpenLongLink logs on again, which replaces the session id, and waits until the
            // server sees the long link for the new id.
            m_Fixture.OpenLongLink();

            // Captured after OpenLongLink, so RefreshCertigierID must yield an id different from
            // the one that logon produced.
            string before = VariableParam.m_CertigierID;
            string changed = null;
            // The handler receives the new id as its sender; changed stays null until it fires.
            GlobalConfigInstance.LogonUserInfo.CertigierIdChanged = (sender, e) => changed = (string)sender;
            LogonProcedure.RefreshCertigierID();
            QuickTransferFixture.WaitFor(() => changed != null);
            Assert.NotEqual(before, changed);
            Assert.Equal(phone, m_Fixture.Server.Accounts.SessionPhone(changed));

            GlobalConfigInstance.LogonUserInfo.SetUserAutoLogo(phone, true);
            Assert.Equal(phone, LogonProcedure.GetAutoLogonUser().UserName);

            // The logout protocol ends the server session first; LogOut then clears local state,
            // and the frame must go back to the logon page.
            Assert.Equal(0, QuickTransferFixture.Run<Logout_Response>(cb => new LogoutProtocol(changed, cb).ProtocolRun()).resp._ResualtCode);
            Assert.Null(m_Fixture.Server.Accounts.SessionPhone(changed));
            LogonProcedure.LogOut();
            Assert.False(LogonProcedure.IsLogoned());
            QuickTransferFixture.WaitFor(() => frame.Source.OriginalString == "/Views/LogonAndregisterPage.xaml");
        }

        [Fact]
        public void AnotherNumberOnThisPhoneGetsItsOwnStoredUser()
        {
            string first = m_Fixture.NewAccount("first-pw");
            string second = m_Fixture.NewAccount("second-pw");
            LogonProcedure.LogonToQuickTransfer(first, "first-pw");
            QuickTransferFixture.WaitFor(() => LogonProcedure.IsLogoned());
            GlobalConfigInstance.LogonUserInfo.SetUserWeiboBinding(first, WeiBoBindStatus.Sian_Binded, true, "sina-key");
            LogonProcedure.LogOut();

            LogonProcedure.LogonToQuickTransfer(second, "second-pw");
            QuickTransferFixture.WaitFor(() => LogonProcedure.IsLogoned());
            var users = new QuickTransferLibV2.Database.DatabaseContent(QuickTransferFixture.ConnectionString).tab_UserInfo.ToList();
            var stored = users.Single(u => u.UserName == first);
            // The first number's password and Sina key must survive the second number's logon, and
            // the second gets a row of its own with no key.
            Assert.Equal(("first-pw", "sina-key"), (stored.Password, stored.SinaKey));
            Assert.Null(users.Single(u => u.UserName == second).SinaKey);
        }

        [Fact]
        public void PasswordsAreChangedAndReset()
        {
            string phone = m_Fixture.NewAccount("secret3");
            string sid = QuickTransferFixture.LogonSid(phone, "secret3");

            // A wrong old password is refused with a non-zero code before the correct one is
            // accepted.
            Assert.NotEqual(0, QuickTransferFixture.Run<ChangePassword_Response>(cb => new ChangePasswordProtocol(sid, "wrong", "secret4", cb).ProtocolRun()).resp._ResualtCode);
            Assert.Equal(0, QuickTransferFixture.Run<ChangePassword_Response>(cb => new ChangePasswordProtocol(sid, "secret3", "secret4", cb).ProtocolRun()).resp._ResualtCode);
            Assert.Null(QuickTransferFixture.LogonSid(phone, "secret3"));
            Assert.NotNull(QuickTransferFixture.LogonSid(phone, "secret4"));

            // Resetting replaces the password on the server: the old one no longer logs on, while
            // the one the server now stores does.
            Assert.Equal(0, QuickTransferFixture.Run<GetPassword_Response>(cb => new GetPasswordProtocol(phone, cb).ProtocolRun()).resp._ResualtCode);
            Assert.Null(QuickTransferFixture.LogonSid(phone, "secret4"));
            Assert.NotNull(QuickTransferFixture.LogonSid(phone, m_Fixture.Server.Accounts.Find(phone).Password));
        }

        [Fact]
        public void ProfileIsSetAndReadAndFeedbackKept()
        {
            string phone = m_Fixture.NewAccount("secret5");
            string sid = QuickTransferFixture.LogonSid(phone, "secret5");

            // Sets a nickname and other fields; no head icon is given, so the profile read back
            // has none.
            Assert.Equal(0, QuickTransferFixture.Run<SetAccount_Response>(cb => new SetAccountProtocol(sid, 0, "小明", null, "上海", "a@b.example", null, null, "1", cb).ProtocolRun()).resp._ResualtCode);
            GetUserInfo_Response info = QuickTransferFixture.Run<GetUserInfo_Response>(cb => new GetUserInfoProtocol(sid, cb).ProtocolRun()).resp;
            Assert.Equal("小明", info._nikename);
            Assert.Equal(phone, info._phoneNumber);
            Assert.Null(info._headIcon);

            // Eight bytes with 0xD8 and 0xD9 markers after 0xFF, and 0x0D and 0x0A in between; the
            // download must return them unchanged.
            byte[] head = { 0xFF, 0xD8, 0x0A, 0x0A, 0x0D, 0x0A, 0xFF, 0xD9 };
            using (var file = GlobalConfigInstance.m_IsolatedStorage.CreateFile("/HeadIcon/head.jpg"))
            {
                file.Write(head, 0, head.Length);
            }
            // This call passes only a head icon path; the nickname set earlier must still be there
            // afterwards.
            Assert.Equal(0, QuickTransferFixture.Run<SetAccount_Response>(cb => new SetAccountProtocol(sid, 0, null, "/HeadIcon/head.jpg", cb).ProtocolRun()).resp._ResualtCode);
            info = QuickTransferFixture.Run<GetUserInfo_Response>(cb => new GetUserInfoProtocol(sid, cb).ProtocolRun()).resp;
            Assert.Equal("小明", info._nikename);
            Assert.Equal(head, new WebClient().DownloadData(info._headIcon));

            Assert.Equal(0, QuickTransferFixture.Run<Feedback_Response>(cb => new FeedbackProtocol(sid, "很好用", cb).ProtocolRun()).resp._ResualtCode);
            Assert.Equal("很好用", m_Fixture.Server.Accounts.Find(phone).Feedback.Single());
        }

        [Fact]
        public void WrongInputsAreRefused()
        {
            string phone = m_Fixture.NewAccount("secret6");
            Assert.Null(QuickTransferFixture.LogonSid(phone, "wrong-password"));
            QuickTransferFixture.Run<GetVerifyCode_Response>(cb => new GetVerifyCodeProtocol(phone, 1, cb).ProtocolRun());
            // Adds one to the last code and wraps at 10000, so it always differs: "9999" gives
            // "0000", "0042" gives "0043".
            string wrongCode = ((int.Parse(m_Fixture.Server.Accounts.LastVerifyCode(phone)) + 1) % 10000).ToString("D4");
            Assert.NotEqual(0, QuickTransferFixture.Run<VerifyCode_Response>(cb => new VerifyCodeProtocol(phone, wrongCode, cb).ProtocolRun()).resp._ResualtCode);
            Assert.NotEqual(0, QuickTransferFixture.Run<GetUserInfo_Response>(cb => new GetUserInfoProtocol("UNKNOWN", cb).ProtocolRun()).resp._ResualtCode);

            var config = GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo;
            string key = config.SecurityKey;
            // The security key lives in shared static config, so the finally block restores it
            // even if the assertion fails; with another key the server refuses the request.
            config.SecurityKey = "another key";
            try
            {
                Assert.NotEqual(0, QuickTransferFixture.Run<Register_Response>(cb => new RegisterProtocol(phone, 1, cb).ProtocolRun()).resp._ResualtCode);
            }
            finally
            {
                config.SecurityKey = key;
            }
        }

        [Fact]
        public void WithoutTheServerTheCallbackGetsNullAndTheException()
        {
            // The proxy is replaced by one on a port that was just freed, so every request fails
            // to connect; the callback must still fire, with a null response and an exception.
            IWebProxy proxy = WebRequest.DefaultWebProxy;
            var listener = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + port);
            try
            {
                var result = QuickTransferFixture.Run<GetUserInfo_Response>(cb => new GetUserInfoProtocol("ANY", cb).ProtocolRun());
                Assert.Null(result.resp);
                Assert.NotNull(result.ex);
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
            }
        }
    }
}
