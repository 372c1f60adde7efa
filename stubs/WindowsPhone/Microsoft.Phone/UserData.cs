// Stand-in of the Windows Phone platform (not the real platform): the address book. The contacts are read
// from the JSON file that the environment variable WP_CONTACTS_FILE names:
// [{"DisplayName": "...", "PhoneNumbers": ["..."], "Picture": "<optional image file>"}]; no file, no contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace Microsoft.Phone.UserData
{
    public enum FilterKind
    {
        None = 0,
    }

    public class ContactPhoneNumber
    {
        public string PhoneNumber { get; set; }
    }

    public class Contact
    {
        public string DisplayName { get; set; }

        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; set; }

        internal string Picture { get; set; }

        public Stream GetPicture()
        {
            return string.IsNullOrEmpty(Picture) ? null : File.OpenRead(Picture);
        }
    }

    public class ContactsSearchEventArgs : EventArgs
    {
        public IEnumerable<Contact> Results { get; internal set; }

        public object State { get; internal set; }
    }

    public class Contacts
    {
        class ContactRecord
        {
            public string DisplayName { get; set; }
            public string[] PhoneNumbers { get; set; }
            public string Picture { get; set; }
        }

        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        // Searches on a worker and reports on the dispatcher, as the phone does.
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            Task.Run(() =>
            {
                string file = Environment.GetEnvironmentVariable("WP_CONTACTS_FILE");
                ContactRecord[] records = string.IsNullOrEmpty(file) || !File.Exists(file)
                    ? new ContactRecord[0]
                    : JsonSerializer.Deserialize<ContactRecord[]>(File.ReadAllText(file));
                List<Contact> results = records.Select(r => new Contact
                {
                    DisplayName = r.DisplayName,
                    PhoneNumbers = (r.PhoneNumbers ?? new string[0]).Select(n => new ContactPhoneNumber { PhoneNumber = n }).ToList(),
                    Picture = r.Picture,
                }).ToList();
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    EventHandler<ContactsSearchEventArgs> handler = SearchCompleted;
                    if (handler != null)
                    {
                        handler(this, new ContactsSearchEventArgs { Results = results, State = state });
                    }
                });
            });
        }
    }
}
