/*
 * Runs end-to-end picture messaging between two phones. This process logs on as one account, and a
 * second process runs the example in receive mode as another account, reaching the fixture's
 * server through its proxy and certificate. Send repeats the send page's steps: write the file,
 * pre-send, store the row, upload, report finished and mark the row sent. The tests then follow
 * the receiver's stdout lines and the stored row's status. Polling goes through Stored, which
 * opens a new DatabaseContent on each call.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Procedure;
using QuickTransferLibV2.Protocol;
using SkiaSharp;
using Xunit;

namespace Tests
{
    // Sending and receiving pictures: this process is one phone, the QuickTransferLibV2 example started as a process is the other.
    [Collection("QuickTransferLibV2")]
    public class QuickTransferMessagingTests
    {
        /// <summary>
        /// Climbs four levels from the test output directory and reuses its configuration folder
        /// name. For example, with BaseDirectory ending in bin/Debug/net10.0/, the Parent.Name is
        /// Debug, giving examples/QuickTransferExample/bin/Debug/net10.0.
        /// </summary>
        static readonly string Example = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "examples", "QuickTransferExample", "bin",
            new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)).Parent.Name, "net10.0", "QuickTransferExample.dll");

        readonly QuickTransferFixture m_Fixture;

        public QuickTransferMessagingTests(QuickTransferFixture fixture)
        {
            m_Fixture = fixture;
        }

        /// <summary>
        /// Returns null once the row has been deleted, which
        /// RefusedPictureIsDeletedAndDownloadsResume waits for.
        /// </summary>
        static MessageContent Stored(int autoId)
        {
            return new DatabaseContent(QuickTransferFixture.ConnectionString).tab_SendMsgContent.SingleOrDefault(m => m.AutoId == autoId);
        }

        /// <summary>
        /// A small valid 64x48 JPEG whose byte length is later compared with what the other phone
        /// reports.
        /// </summary>
        static byte[] Jpeg()
        {
            using (var bitmap = new SKBitmap(64, 48))
            {
                bitmap.Erase(SKColors.Green);
                return bitmap.Encode(SKEncodedImageFormat.Jpeg, 90).ToArray();
            }
        }

        // Another phone: the example's receive mode, with an isolated store of its own.
        Process StartOtherPhone(string phone, string password)
        {
            var start = new ProcessStartInfo("dotnet", "\"" + Example + "\" receive " + phone + " " + password)
            {
                RedirectStandardOutput = true, RedirectStandardInput = true, UseShellExecute = false,
            };
            // Each start gets a new temp directory, so two started phones never share stored data.
            start.Environment["XDG_DATA_HOME"] = Directory.CreateTempSubdirectory("otherphone").FullName;
            // Sends the other phone's HTTP and HTTPS through the fixture's proxy, and the next
            // line makes it accept the fixture's certificate.
            start.Environment["http_proxy"] = start.Environment["https_proxy"] = m_Fixture.Server.ProxyUrl;
            start.Environment["SSL_CERT_FILE"] = m_Fixture.Server.CertificateFile;
            return Process.Start(start);
        }

        /// <summary>
        /// Skips lines until one starts with the prefix, and returns null if output ends first.
        /// Skipped lines are consumed, so successive calls must ask for lines in the order the
        /// process prints them. The reading runs on a task so the wait can be capped at 30 seconds.
        /// </summary>
        static string ReadLineStartingWith(Process process, string start)
        {
            Task<string> line = Task.Run(() =>
            {
                string read;
                while ((read = process.StandardOutput.ReadLine()) != null && !read.StartsWith(start))
                {
                }
                return read;
            });
            Assert.True(line.Wait(30000), "no line " + start);
            return line.Result;
        }

        /// <summary>
        /// Opens the long link only after IsLogoned reports true.
        /// </summary>
        void LogOnHere(string phone, string password)
        {
            LogonProcedure.LogonToQuickTransfer(phone, password);
            QuickTransferFixture.WaitFor(() => LogonProcedure.IsLogoned());
            m_Fixture.OpenLongLink();
        }

        // What the send page does: pre-send, store, upload, report sent.
        static MessageContent Send(string to, byte[] picture)
        {
            // Next's upper bound is exclusive, so ssn is 1 to 99999. It names both the file and
            // the message; 4711 gives /SendImage/4711.jpg.
            uint ssn = (uint)Random.Shared.Next(1, 100000);
            string path = "/SendImage/" + ssn + ".jpg";
            using (var file = GlobalConfigInstance.m_IsolatedStorage.CreateFile(path))
            {
                file.Write(picture, 0, picture.Length);
            }
            // Run turns the callback-based protocol into a blocking call, and .resp is the
            // server's answer.
            PreSendImage_Response pre = QuickTransferFixture.Run<PreSendImage_Response>(cb =>
                new PreSendImageProtocol(VariableParam.m_CertigierID, 0, to, "看看这张", ssn + ".jpg", ssn, cb).ProtocolRun()).resp;
            MessageContent content = MessageContent.CreateMessageSendCollection(pre, ssn, path, "看看这张");
            GlobalConfigInstance.SendMsgViewModel.AddSendMsgContent(content);

            // Receives the transfer's error, where null means success. TrySetResult tolerates a
            // second callback.
            var uploaded = new TaskCompletionSource<Exception>();
            HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeUploadTask, pre._imageURL, path, content.AutoId, null, (s, e) => uploaded.TrySetResult(e.Error));
            Assert.True(uploaded.Task.Wait(30000), "upload did not end");
            Assert.Null(uploaded.Task.Result);
            // Reports the picture finished and marks the row sent only after the upload returned
            // no error.
            LongLinkProcedure.ResportSendImageFinished(ssn, pre._pictureID);
            GlobalConfigInstance.SendMsgViewModel.SetMesssageStatus(content.AutoId, MessageStatus.SendedMessage);
            return content;
        }

        /// <summary>
        /// Passes -1 as the id, because a download here has no message row. It returns the
        /// transfer's error, or null.
        /// </summary>
        static Exception Download(string url, string path)
        {
            var done = new TaskCompletionSource<Exception>();
            HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeDownloadTask, url, path, -1, null, (s, e) => done.TrySetResult(e.Error));
            Assert.True(done.Task.Wait(30000), "download did not end");
            return done.Task.Result;
        }

        [Fact]
        public void SentPictureIsReceivedAndReadBack()
        {
            string sender = m_Fixture.NewAccount("pw-send"), receiver = m_Fixture.NewAccount("pw-recv");
            using (Process other = StartOtherPhone(receiver, "pw-recv"))
            {
                try
                {
                    // Waits until the receiver reports its logon before the sender logs on and
                    // sends.
                    ReadLineStartingWith(other, "logged on as");
                    LogOnHere(sender, "pw-send");
                    byte[] jpeg = Jpeg();

                    MessageContent sent = Send(receiver, jpeg);
                    Assert.Equal(MessageStatus.SendedMessage, Stored(sent.AutoId).CurrentStatus);

                    Assert.Equal("received from " + sender + ": 看看这张", ReadLineStartingWith(other, "received from"));
                    // The thumbnail size must equal the server's stored thumbnail, and the image
                    // size the original JPEG length.
                    Assert.EndsWith("_t.jpg, " + m_Fixture.Server.Pictures.Find(sent.ImageId).Thumbnail.Length + " bytes", ReadLineStartingWith(other, "thumbnail /ReceiveImage/Thumb/"));
                    Assert.Equal("image /ReceiveImage/" + sent.ImageId + ".jpg, " + jpeg.Length + " bytes", ReadLineStartingWith(other, "image "));
                    QuickTransferFixture.WaitFor(() => Stored(sent.AutoId).CurrentStatus == MessageStatus.ReceivedMessage, 10);

                    // An empty line on the other phone's input is expected to move the stored
                    // status on to ReadedMessage.
                    other.StandardInput.WriteLine();
                    QuickTransferFixture.WaitFor(() => Stored(sent.AutoId).CurrentStatus == MessageStatus.ReadedMessage, 10);
                }
                finally
                {
                    // Killing the process in finally keeps a failed assertion from leaving the
                    // other phone running.
                    other.Kill();
                }
            }
        }

        [Fact]
        public void LogonOnAnotherPhoneLogsThisOneOut()
        {
            string phone = m_Fixture.NewAccount("pw-twice");
            LogOnHere(phone, "pw-twice");
            using (Process other = StartOtherPhone(phone, "pw-twice"))
            {
                try
                {
                    // The second logon of the same account must end this process's logon.
                    QuickTransferFixture.WaitFor(() => !LogonProcedure.IsLogoned(), 30);
                }
                finally
                {
                    other.Kill();
                }
            }
        }

        [Fact]
        public void RefusedPictureIsDeletedAndDownloadsResume()
        {
            string sender = m_Fixture.NewAccount("pw-refused"), receiver = m_Fixture.NewAccount("pw-nobody");
            LogOnHere(sender, "pw-refused");

            // Sends bytes that are not a picture to an account nobody is logged on as, then waits
            // for its row to disappear.
            MessageContent refused = Send(receiver, System.Text.Encoding.UTF8.GetBytes("no picture at all"));
            QuickTransferFixture.WaitFor(() => Stored(refused.AutoId) == null, 10);

            byte[] jpeg = Jpeg();
            MessageContent sent = Send(receiver, jpeg);
            string name = sent.ImageId + ".jpg";
            // Leaves the first half of the JPEG as a partial .dl file. The download must still
            // yield exactly the original bytes.
            using (var partial = GlobalConfigInstance.m_IsolatedStorage.CreateFile("/Download\\" + name + ".dl"))
            {
                partial.Write(jpeg, 0, jpeg.Length / 2);
            }
            Assert.Null(Download(sent.ImageURL, "/Faces/" + name));
            using (var stream = GlobalConfigInstance.m_IsolatedStorage.OpenFile("/Faces/" + name, FileMode.Open))
            {
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                Assert.Equal(jpeg, copy.ToArray());
            }
        }

        [Fact]
        public void TransferAndPushErrors()
        {
            // A download from this URL must end with an error.
            Assert.NotNull(Download("http://api.quicktransfer.example/pic/0.jpg", "/ReceiveImage/missing.jpg"));
            using (var file = GlobalConfigInstance.m_IsolatedStorage.CreateFile("/SendImage/elsewhere.jpg"))
            {
                file.Write(new byte[] { 1, 2, 3 }, 0, 3);
            }
            var uploaded = new TaskCompletionSource<Exception>();
            HttpTaskPool.CreateHttpTransferTask(TransferType.TaskTypeUploadTask, "http://api.quicktransfer.example/api/pic/attaching", "/SendImage/elsewhere.jpg", -1, null, (s, e) => uploaded.TrySetResult(e.Error));
            Assert.True(uploaded.Task.Wait(30000), "upload did not end");
            // The upload to this URL must also end with an error.
            Assert.NotNull(uploaded.Task.Result);

            PreSendImage_Response toNobody = QuickTransferFixture.Run<PreSendImage_Response>(cb =>
                new PreSendImageProtocol(VariableParam.m_CertigierID, 0, "", "", "x.jpg", 1, cb).ProtocolRun()).resp;
            // A pre-send with an empty recipient returns a non-zero result code, and
            // CreateMessageSendCollection yields null for that response.
            Assert.NotEqual(0, toNobody._ResualtCode);
            Assert.Null(MessageContent.CreateMessageSendCollection(toNobody, 1, "/SendImage/x.jpg", ""));

            // Gives the push a current user even when no earlier test logged on.
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo == null)
            {
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo = new UserInfo { UserName = "13700000000" };
            }
            // A random PID keeps rows from earlier runs from matching. The same push is processed
            // twice, and Assert.Single then requires exactly one stored row for it.
            long pid = Random.Shared.Next(1000000, int.MaxValue);
            string push = "{\"FID\":16,\"MI\":77,\"Data\":[{\"SSN\":3,\"PID\":" + pid + ",\"PN\":\"13900000003\",\"TM\":\"201201010101\",\"PC\":\"hi\","
                + "\"URL\":\"http://api.quicktransfer.example/pic/0.jpg\",\"LURL\":\"http://api.quicktransfer.example/pic/0_t.jpg\"}]}\0";
            LongLinkProcedure.ProcessServerResponse(push);
            LongLinkProcedure.ProcessServerResponse(push);
            Assert.Single(new DatabaseContent(QuickTransferFixture.ConnectionString).tab_SendMsgContent, m => m.ImageId == pid);
        }
    }
}
