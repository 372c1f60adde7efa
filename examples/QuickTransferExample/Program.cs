using System;
using System.Threading;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Procedure;

namespace QuickTransferExample
{
    // The host's part: what the phone app does at start, then a look at what the library holds.
    // WP_CONTACTS_FILE may name a JSON file of contacts (see stubs/WindowsPhone/Microsoft.Phone/UserData.cs).
    class Program
    {
        static void Main()
        {
            Console.OutputEncoding = System.Text.Encoding.UTF8;
            GlobalConfigInstance.CreateDirectoryStruct();
            InitProcedure.AppInitilition();
            Thread.Sleep(1000); // the address book answers on the dispatcher

            Console.WriteLine("admin config: timeout " + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpTimeOutOfMS + " ms, "
                + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.HttpRetryTimes + " tries");
            Console.WriteLine("faces: " + GlobalConfigInstance.FaceViewModel.FaceItems.Count + ", friends: " + GlobalConfigInstance.FriendViewModel.FriendItems.Count);
            foreach (ContactsInfo contact in HelperContacts.m_ContactsInfoList)
            {
                Console.WriteLine("contact: " + contact);
            }
            Console.WriteLine("push channel: " + VariableParam.m_PushNotifyAddress);
        }
    }
}
