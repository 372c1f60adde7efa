/*
 * Checks QuickTransferLibV2 behaviour that needs no server, on the static state the shared fixture
 * set up. The tests cover what app initialisation leaves behind; message, friend and user storage
 * read back through a separate DatabaseContent; contact names and pinyin; pushed long-link
 * messages; push channel binding; waiting on the database lock; the socket client joining split
 * UTF-8 text; and phone number, date, cryptology, image and JSON helpers. Random ids and phone
 * numbers keep rows apart in the store that every test in the collection shares.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Phone.Notification;
using System.Windows.Media.Imaging;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Cryptology;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Procedure;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Push;
using SkiaSharp;
using Xunit;

namespace Tests
{
    // QuickTransferLibV2's jobs that need no server.
    [Collection("QuickTransferLibV2")]
    public class QuickTransferLocalTests
    {
        /// <summary>
        /// One generator for all tests, so ids and numbers differ between calls within a run.
        /// </summary>
        static readonly Random Rnd = new Random();

        /// <summary>
        /// Opens another context on the same database file, so checks read what was written to the
        /// store rather than the objects the test passed in.
        /// </summary>
        static DatabaseContent Reopened()
        {
            return new DatabaseContent(QuickTransferFixture.ConnectionString);
        }

        /// <summary>
        /// ImageId ranges from 1 to int.MaxValue - 1 and SendIndex from 1 to 999; sent chooses the
        /// direction.
        /// </summary>
        static MessageContent NewMessage(bool sent)
        {
            return new MessageContent
            {
                ImageId = Rnd.Next(1, int.MaxValue), SendIndex = (uint)Rnd.Next(1, 1000), SendOrReceive = sent,
                LogonUser = "13800000001", PhoneNumber = "13900000003", CurrentStatus = MessageStatus.NewMessage,
                ImagePath = "/ReceiveImage/a.jpg", ImageURL = "http://server.example/a.jpg", ThumbPath = "/ReceiveImage/Thumb/a.jpg",
                ThumbURL = "http://server.example/a_t.jpg", SendTime = DateTime.Now, TextMessage = "你好",
            };
        }

        [Fact]
        public void AppInitilitionPreparesTheLibrary()
        {
            var store = GlobalConfigInstance.m_IsolatedStorage;
            Assert.NotEmpty(store.GetFileNames("Logs/*"));
            Assert.True(store.FileExists("/Database/QuickTransferV2.sdf"));
            AdminConfigInfo config = GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo;
            // Default admin config after first start: a 5000 ms HTTP timeout and 3 retries.
            Assert.Equal(5000, config.HttpTimeOutOfMS);
            Assert.Equal(3, config.HttpRetryTimes);
            Assert.NotNull(GlobalConfigInstance.HttpTransferViewModel);
            Assert.NotNull(GlobalConfigInstance.FaceViewModel.FaceItems);
            Assert.NotNull(GlobalConfigInstance.FriendViewModel.FriendItems);
            Assert.Contains(HelperContacts.m_ContactsInfoList, c => c.PhoneNumber == "13800000001" && c.Name == "张三");
            // The push address is filled in after initialisation returns, so it is polled.
            QuickTransferFixture.WaitFor(() => VariableParam.m_PushNotifyAddress.Length > 0);

            // the next start finds the database and its admin config
            AdminConfigInfo stored = Reopened().tab_ConfigInfo.Single();
            Assert.Equal(config.SecurityKey, stored.SecurityKey);
        }

        [Fact]
        public void MessagesAreStoredOnceChangeStatusAndAreDeletedByPictureId()
        {
            MessageSendViewModel messages = GlobalConfigInstance.SendMsgViewModel;
            MessageContent received = NewMessage(false);
            MessageContent repeated = NewMessage(false);
            // The repeat shares only the image id and send index of the first message, and
            // IsItemsExists must still find it.
            repeated.ImageId = received.ImageId;
            repeated.SendIndex = received.SendIndex;

            Assert.False(messages.IsItemsExists(received));
            messages.AddSendMsgContent(received);
            // Adding assigns AutoId, which the later status change and lookups use.
            Assert.True(received.AutoId > 0);
            Assert.True(messages.IsItemsExists(repeated));

            messages.SetMesssageStatus(received.AutoId, MessageStatus.ReadedMessage);
            Assert.Equal(MessageStatus.ReadedMessage, Reopened().tab_SendMsgContent.Single(m => m.AutoId == received.AutoId).CurrentStatus);

            // Deletion goes by image id, with a description passed along.
            messages.DeleteMessageByImageId(received.ImageId, "refused");
            Assert.DoesNotContain(Reopened().tab_SendMsgContent, m => m.ImageId == received.ImageId);
        }

        [Fact]
        public void FriendsUsersAndTheLastLogonAreKept()
        {
            string phone = "139" + Rnd.Next(10000000, 99999999);
            GlobalConfigInstance.FriendViewModel.AddFriendItem(new FriendContacts { PhoneNumber = phone });
            // Adding the same number twice must leave one row.
            GlobalConfigInstance.FriendViewModel.AddFriendItem(new FriendContacts { PhoneNumber = phone });
            Assert.Single(Reopened().tab_FriendContacts, f => f.PhoneNumber == phone);

            GlobalConfigInstance.AccountHistoryViewModel.AddContent(phone, "secret1");
            GlobalConfigInstance.LogonUserInfo.SetUserAutoLogo(phone, true);
            // Records the last logged-on user in app settings, which is read back below.
            GlobalConfigInstance.AdminConfigViewModel.UpdateCurrentLogoned(phone);

            UserInfo user = Reopened().tab_UserInfo.Single(u => u.UserName == phone);
            Assert.Equal("secret1", user.Password);
            Assert.True(user.AutoLogon);
            Assert.Equal(phone, HelperAppSetting.GetSetting<string>(AppSettingKeys.Key_LastLogonUser));
            Assert.Equal(phone, LogonProcedure.GetAutoLogonUser().UserName);
        }

        [Fact]
        public void ContactsHaveNamesAndPinyinAndNameANumber()
        {
            ContactsInfo zhang = HelperContacts.m_ContactsInfoList.First(c => c.PhoneNumber == "+8613800000002");
            Assert.Equal("张三 zhangsan", zhang.Description);
            // A +86 prefix still matches the stored 13800000001; comma-separated numbers give
            // comma-separated names in the same order.
            Assert.Equal("张三,Li Si", HelperContacts.GetUserNameByPhone("+8613800000001,13900000003"));
            Assert.Equal("zs", QuickTransferLibV2.PingYin.ChinesePingYin.GetPinYin("张三", QuickTransferLibV2.PingYin.PinYinOptions.FirstLetterOnly));
            Assert.Equal(string.Empty, HelperContacts.GetUserNameByPhone(""));
        }

        [Fact]
        public void PushedReceiptsAndRefusalsChangeTheSentMessage()
        {
            MessageContent sent = NewMessage(true);
            GlobalConfigInstance.SendMsgViewModel.AddSendMsgContent(sent);

            // Each pushed message ends with a NUL character, so one call can carry several; here a
            // receipt (FID 20) for the sent message is followed by one with FID 99.
            LongLinkProcedure.ProcessServerResponse("{\"FID\":20,\"MI\":5,\"Data\":[{\"SSN\":" + sent.SendIndex + ",\"PID\":" + sent.ImageId
                + ",\"PN\":\"13900000003\"}]}\0{\"FID\":99,\"PID\":" + sent.ImageId + "}\0");
            Assert.Equal(MessageStatus.ReadedMessage, Reopened().tab_SendMsgContent.Single(m => m.AutoId == sent.AutoId).CurrentStatus);

            // A refusal (FID 34) for the picture removes the sent message from the store.
            LongLinkProcedure.ProcessServerResponse("{\"FID\":34,\"MI\":6,\"PID\":" + sent.ImageId + ",\"DES\":\"refused\"}\0");
            Assert.DoesNotContain(Reopened().tab_SendMsgContent, m => m.AutoId == sent.AutoId);

            Assert.Equal("logged on elsewhere", new PushLogoutProtocol().GetResponseValue("{\"FID\":22,\"MI\":7,\"DES\":\"logged on elsewhere\"}")._descriptInfo);
            Assert.Equal("http://server.example/a.jpg", new PushLoadImageProtocol().GetResponseValue("{\"FID\":21,\"MI\":8,\"URL\":\"http://server.example/a.jpg\"}")._imageURL);
        }

        [Fact]
        public void PushChannelIsBoundAsTheUserSwitchedIt()
        {
            string phone = "139" + Rnd.Next(10000000, 99999999);
            GlobalConfigInstance.AccountHistoryViewModel.AddContent(phone, "secret2");
            GlobalConfigInstance.LogonUserInfo.SetUserAutoLogo(phone, true);
            GlobalConfigInstance.AdminConfigViewModel.UpdateCurrentLogoned(phone);
            // Tiles only, saved to the database before the channel is re-registered.
            GlobalConfigInstance.LogonUserInfo.GetUserInfo(phone).PushNotifySwitch = PushNotifyStatus.Tile_Enable;
            GlobalConfigInstance.LogonUserInfo.SaveDataBaseConfig();

            // switched off, then on again: the channel is found, and bound for tiles only
            PushNotify.UnRegisterPushNotify();
            PushNotify.RegisterPushNotifyServer();
            // The channel is looked up by the device GUID.
            HttpNotificationChannel channel = HttpNotificationChannel.Find(HelperDevice.GetDeviceGUID());
            Assert.True(channel.IsShellTileBound);
            Assert.False(channel.IsShellToastBound);
        }

        /// <summary>
        /// Exposes SyncInteraction's BeginInteraction and EndInteraction to the test.
        /// </summary>
        class Interaction : SyncInteraction
        {
            public void Begin() { BeginInteraction(); }
            public void End() { EndInteraction(); }
        }

        [Fact]
        public void DatabaseInteractionsWaitForEachOther()
        {
            // While the holder is inside, a lookup on another thread must not finish within four
            // seconds; after End it must finish within five, so the test takes at least four
            // seconds.
            var holder = new Interaction();
            holder.Begin();
            Task<UserInfo> lookup = Task.Run(() => GlobalConfigInstance.LogonUserInfo.GetUserInfo("13700000000"));
            bool ranMeanwhile = lookup.Wait(4000);
            holder.End();
            Assert.False(ranMeanwhile);
            Assert.True(lookup.Wait(5000));
        }

        [Fact]
        public void SocketClientReportsErrorsAndJoinsSplitCharacters()
        {
            // Port 70000 exceeds 65535; Connect reports SocketError.SocketError instead of
            // throwing.
            Assert.Equal(SocketError.SocketError, new SocketClient().Connect("127.0.0.1", 70000));

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new SocketClient();
            Assert.Equal(SocketError.Success, client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port));
            using (TcpClient server = listener.AcceptTcpClient())
            {
                byte[] text = Encoding.UTF8.GetBytes("你好");
                // "你好" is six UTF-8 bytes, three per character; sending four splits the second
                // character, whose missing two bytes come in the next write.
                server.GetStream().Write(text, 0, 4);
                string first = null, second = null;
                Assert.Equal(SocketError.Success, client.Receive(ref first, default(TimeSpan), true));
                server.GetStream().Write(text, 4, 2);
                Assert.Equal(SocketError.Success, client.Receive(ref second, default(TimeSpan), true));
                // Only the joined text is checked: the split character must decode whole across
                // the two Receive calls.
                Assert.Equal("你好", first + second);
            }
            client.Close();
            listener.Stop();
        }

        [Fact]
        public void PhoneNumberHelpers()
        {
            // "+852" becomes "00852" and a leading "86" becomes "0086"; a number without a country
            // code gives an empty string.
            Assert.Equal("00852", HelperPhoneNumber.GetLocationCode("+852 1234 5678"));
            Assert.Equal("0086", HelperPhoneNumber.GetLocationCode("8613800000001"));
            Assert.Equal(string.Empty, HelperPhoneNumber.GetLocationCode("13800000001"));
            Assert.Equal("13800000001", HelperPhoneNumber.RemoveLocationNumber("+86 138-0000-0001"));
            Assert.Equal("+8613800000001", HelperPhoneNumber.GetChinesePhoneNumber("13800000001"));
            Assert.Equal(string.Empty, HelperPhoneNumber.RemoveLocationNumber(""));
            Assert.Equal("+8613800000001", HelperPhoneNumber.GetChinesePhoneNumber("+86 138-0000-0001"));
            Assert.Equal("+44 20 7946 0958", HelperPhoneNumber.GetChinesePhoneNumber("+44 20 7946 0958"));
            Assert.True(RegexFormat.IsChinesePhoneNumber("13800000001"));
            Assert.False(RegexFormat.IsChinesePhoneNumber("12345"));
            // Twelve digits and a comma inside the number are both rejected.
            Assert.False(RegexFormat.IsChinesePhoneNumber("113800000001"));
            Assert.False(RegexFormat.IsChinesePhoneNumber("1,3800000001"));
            Assert.True(RegexFormat.IsVerifyCode("1234"));
            Assert.False(RegexFormat.IsVauledPassword("12345"));
        }

        [Fact]
        public void DateTimeAndCryptologyHelpers()
        {
            // Formats as year, month, day, hour and minute; seconds are dropped, so parsing back
            // is compared with the seconds removed.
            Assert.Equal("201203040506", HelperDateTime.GetFormatDateTime(new DateTime(2012, 3, 4, 5, 6, 7)));
            DateTime parsed = HelperDateTime.GetDateTimeFormString("201203040506");
            Assert.Equal(new DateTime(2012, 3, 4, 5, 6, 0), parsed.AddSeconds(-parsed.Second));

            string cipher = AESCryptology.Encrypt("快传数据", "password");
            Assert.NotEqual("快传数据", cipher);
            Assert.Equal("快传数据", AESCryptology.Decrypt(cipher, "password"));
            // The known MD5 and SHA-1 digests of "abc", in uppercase hex.
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", MD5Cryptology.CalcMD5HashCode("abc"));
            Assert.Equal("A9993E364706816ABA3E25717850C26C9CD0D89D", SHA1Cryptology.CalcSHA1HashCode("abc"));
        }

        [Fact]
        public void ImagesAreZoomedAsJpegAndRotated()
        {
            // A 200×100 red PNG with one blue pixel at (0, 0), so rotation can be traced.
            var source = new BitmapImage();
            using (var bitmap = new SKBitmap(200, 100))
            {
                bitmap.Erase(SKColors.Red);
                bitmap.SetPixel(0, 0, SKColors.Blue);
                source.SetSource(new MemoryStream(bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray()));
            }

            // With 50, the 200×100 image comes back as 100×50, both as BitmapImage and as
            // WriteableBitmap; the fixed-width variant gives a width of 50.
            BitmapImage zoomed = HelperImage.GetZoomImage(source, 50);
            Assert.Equal(100, zoomed.PixelWidth);
            Assert.Equal(50, zoomed.PixelHeight);
            WriteableBitmap zoomedWritable = HelperImage.GetZoomWritableImage(source, 50);
            Assert.Equal(100, zoomedWritable.PixelWidth);
            Assert.Equal(50, zoomedWritable.PixelHeight);
            Assert.Equal(50, HelperImage.GetFixWidthZoomImage(source, 50).PixelWidth);

            WriteableBitmap rotated = HelperImage.GetRotatedWriteableBitmap(new WriteableBitmap(source), HelperImage.ROTATE_ANGLE.ROTATE_90);
            Assert.Equal(100, rotated.PixelWidth);
            Assert.Equal(200, rotated.PixelHeight);
            int[] pixels = new WriteableBitmap(source).Pixels;
            // The blue corner differs from its neighbour, so the check below can only pass if that
            // corner moved.
            Assert.NotEqual(pixels[1], pixels[0]);
            // Pixels is row-major, so index PixelWidth - 1 is the top-right corner: the top-left
            // pixel ends there, consistent with a clockwise turn.
            Assert.Equal(pixels[0], rotated.Pixels[rotated.PixelWidth - 1]);
            Assert.False(HelperImage.IsSupportedImageType("/SendImage/notes.txt"));
        }

        [Fact]
        public void BadJsonGivesNull()
        {
            // Truncated JSON, a complete object lacking the expected content and an empty string
            // each give null rather than an exception.
            Assert.Null(ProtocolBase_Serialize.Deserialize<Logon_Response>("{\"FID\":4,"));
            Assert.Null(ProtocolBase_Serialize.Deserialize<Logon_Response>("{\"FID\":4}"));
            Assert.Null(ProtocolBase_Serialize.Deserialize<Logon_Response>(""));
            int fid;
            // A value that isn't JSON yields false for the FID lookup.
            Assert.False(ProtocolBase_Serialize.GetIntItemValue("FID", "\v", out fid));
        }
    }
}
