using System;
using System.Linq;
using System.Threading;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Procedure;
using QuickTransferLibV2.Protocol;

namespace QuickTransferExample
{
    // The host's part: what the phone app does at start, then a look at what the library holds.
    //   QuickTransferExample                        starts the library and shows what it holds
    //   QuickTransferExample receive <phone> <pwd>  logs on, waits for a picture, reports it read on Enter
    // WP_CONTACTS_FILE may name a JSON file of contacts (see stubs/WindowsPhone/Microsoft.Phone/UserData.cs); to log
    // on, start stubs/TransferServer and set the variables it prints.
    class Program
    {
        static void Main(string[] args)
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            GlobalConfigInstance.CreateDirectoryStruct();
            InitProcedure.AppInitilition();
            Thread.Sleep(1000); // the address book answers on the dispatcher

            if (args.Length == 3 && args[0] == "receive")
            {
                Receive(args[1], args[2]);
                return;
            }

            Console.WriteLine("admin config: timeout " + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpTimeOutOfMS + " ms, "
                + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpRetryTimes + " tries");
            Console.WriteLine("faces: " + GlobalConfigInstance.FaceViewModel.FaceItems.Count + ", friends: " + GlobalConfigInstance.FriendViewModel.FriendItems.Count);
            foreach (ContactsInfo contact in HelperContacts.m_ContactsInfoList)
            {
                Console.WriteLine("contact: " + contact);
            }
            Console.WriteLine("push channel: " + VariableParam.m_PushNotifyAddress);
        }

        static void Receive(string phone, string password)
        {
            LogonProcedure.LogonToQuickTransfer(phone, password);
            while (!LogonProcedure.IsLogoned())
            {
                Thread.Sleep(100);
            }
            LogonProcedure.LogonToServer();    // as when the push channel reports its URI: opens the long link
            Console.WriteLine("logged on as " + phone);

            MessageContent message = null;
            while (message == null)
            {
                Thread.Sleep(200);
                message = new DatabaseContent("Data Source=isostore:/Database/QuickTransferV2.sdf").tab_SendMsgContent
                    .FirstOrDefault(m => !m.SendOrReceive && m.LogonUser == phone && m.CurrentStatus == MessageStatus.ReceivedMessage);
            }
            Console.WriteLine("received from " + message.PhoneNumber + ": " + message.TextMessage);
            Console.WriteLine("thumbnail " + message.ThumbPath + ", " + HelperFile.GetFileSize(message.ThumbPath) + " bytes");
            Console.WriteLine("image " + message.ImagePath + ", " + HelperFile.GetFileSize(message.ImagePath) + " bytes");
            Console.WriteLine("press Enter to report it read");
            Console.ReadLine();

            LongLinkProcedure.ResportImageReaded(new MsgReaded_Request(new[] { new ReceiveInfo(message.SendIndex, message.ImageId, message.PhoneNumber) }));
            Console.WriteLine("reported read");
            Thread.Sleep(2000);
        }
    }
}
