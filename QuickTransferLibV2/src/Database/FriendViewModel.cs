/*
 * Keeps an observable list of friend contacts in step with the friend contacts table of the shared
 * database content from the global config. LoadFriendListFromDatabase reads every row into a new
 * collection. AddFriendItem writes new contacts to the table and appends them to that collection.
 * Each database access is wrapped in a BeginInteraction/EndInteraction pair.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Data.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace QuickTransferLibV2.Database
{
    public class FriendViewModel : SyncInteraction, INotifyPropertyChanged
    {
        private DatabaseContent m_DatabaseContent = QuickTransferLibV2.Configs.GlobalConfigInstance.m_DatabaseContent;
        public event PropertyChangedEventHandler PropertyChanged;
        // Used to notify the page that a data context property changed
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private ObservableCollection<FriendContacts> m_FriendItems;
        public ObservableCollection<FriendContacts> FriendItems
        {
            get
            {
                return this.m_FriendItems;
            }
            // Replacing the collection raises PropertyChanged so bindings pick up the new
            // instance; later Add calls notify through ObservableCollection itself.
            set
            {
                this.m_FriendItems = value;
                NotifyPropertyChanged("FriendItems");
            }
        }

        public void LoadFriendListFromDatabase()
        {
            BeginInteraction();
            // ToList runs the query inside the interaction bracket, so no database read happens
            // after EndInteraction.
            List<FriendContacts> read_phrase = (from friend in m_DatabaseContent.tab_FriendContacts select friend).ToList();
            EndInteraction();
            FriendItems = new ObservableCollection<FriendContacts>(read_phrase);
        }

        public void AddFriendItem(FriendContacts item)
        {
            // Duplicates are matched only on PhoneNumber against the in-memory list, so
            // LoadFriendListFromDatabase must run first; FriendItems is null until then.
            bool duplicate_test = FriendItems.Where(v => v.PhoneNumber == item.PhoneNumber).Any();
            if (duplicate_test)
            {
                return;
            }
            BeginInteraction();
            DatabaseContent.Insert<FriendContacts>(item, QuickTransferLibV2.Configs.GlobalConfigInstance.m_DatabaseContent.tab_FriendContacts, true);
            EndInteraction();
            // The contact is added to the bound list only after the insert call returns.
            FriendItems.Add(item);
        }
    }
}
