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
    // over an isolated store and an address book of its own.
    public class QuickTransferFixture
    {
        public const string ConnectionString = "Data Source=isostore:/Database/QuickTransferV2.sdf";

        public QuickTransferFixture()
        {
            string dir = Directory.CreateTempSubdirectory("quicktransfer").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            string contacts = Path.Combine(dir, "contacts.json");
            File.WriteAllText(contacts, "[{\"DisplayName\": \"张三\", \"PhoneNumbers\": [\"13800000001\", \"+8613800000002\"]},"
                + " {\"DisplayName\": \"Li Si\", \"PhoneNumbers\": [\"13900000003\"]}]");
            Environment.SetEnvironmentVariable("WP_CONTACTS_FILE", contacts);

            GlobalConfigInstance.CreateDirectoryStruct();
            InitProcedure.AppInitilition();
            WaitFor(() => HelperContacts.m_ContactsInfoList.Count >= 3);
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
