/*
 * Reads the phone's contacts into static collections and uses them to turn phone numbers into
 * display names or contact pictures. InitContacts starts an asynchronous search, and its
 * completion fills m_PhoneContacts and appends name and number pairs, plus existing friends, to
 * m_ContactsInfoList. Until that completion, lookups see the initial empty collection. A number
 * that matches no contact is reshaped by region code and added to the friend list as a side effect
 * of the name lookup.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;

using Microsoft.Phone.UserData;

using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Database;
using QuickTransferLibV2.Logs;


namespace QuickTransferLibV2.Misc
{
    public  class HelperContacts
    {
        // 从手机上读取的联系人
        public static ObservableCollection<Contact> m_PhoneContacts = new ObservableCollection<Contact>();

        // 对应到联系人的集合
        public static ObservableCollection<ContactsInfo> m_ContactsInfoList = new ObservableCollection<ContactsInfo>();

        // 初始化联系人
        public static void InitContacts()
        {
            Contacts conts = new Contacts();
            //定义一个事件响应
            conts.SearchCompleted += new EventHandler<ContactsSearchEventArgs>(contacts_SearchCompleted);
            //SearchAsync()方法接收三个的参数:第一个是查询条件,第二个描述查询的数据种类,第三个是传给回调的状态对象
            conts.SearchAsync(String.Empty, FilterKind.None, "查询号码");
        }


        private static void contacts_SearchCompleted(object sender, ContactsSearchEventArgs e)
        {
            if(e.Results.Any())
            {
                // Replaces the contact collection, while m_ContactsInfoList below is appended to
                // rather than cleared.
                m_PhoneContacts = new ObservableCollection<Contact>(e.Results);

                foreach (var item in m_PhoneContacts)
                {
                    foreach (var phoneNumber in item.PhoneNumbers)
                    {
                        m_ContactsInfoList.Add(new ContactsInfo(phoneNumber.PhoneNumber, item.DisplayName));
                    }
                }
            }

            // 添加现有的好友
            foreach (var item in GlobalConfigInstance.FriendViewModel.FriendItems)
            {
                // Friends get their phone number in both ContactsInfo arguments.
                m_ContactsInfoList.Add(new ContactsInfo(item.PhoneNumber, item.PhoneNumber));
            }
        }

        /// <summary>
        /// 根据号码找到联系人
        /// </summary>
        /// <param name="phoneNumber"></param>
        public static string GetUserNameByPhone(string phoneNumber, bool usedlocalCode = true)
        {
            // Splits a comma-separated list, resolves each number on its own and rejoins the
            // results with commas. Empty entries are dropped, so "a,,b" gives two results, and the
            // trailing comma from the loop is trimmed. Null or empty input returns an empty
            // string.
            if (string.IsNullOrEmpty(phoneNumber)) return string.Empty;

            char[] charSeparator = new char[] { ',' };

            string[] phoneNumbers = phoneNumber.Split(charSeparator, StringSplitOptions.RemoveEmptyEntries);

            string userName = string.Empty;

            foreach (var item in phoneNumbers)
            {
                userName += GetUserNameInContacts(item, usedlocalCode)+",";
            }
            userName = userName.TrimEnd(',');

            return userName;
        }

        /// <summary>
        /// 根据电话号码在联系人里找对应的联系人
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        private static string GetUserNameInContacts(string phoneNumber, bool usedlocalCode)
        {
            foreach (var item in m_PhoneContacts)
            {
                foreach (var per in item.PhoneNumbers)
                {
                    // Both sides go through RemoveLocationNumber before they are compared, and the
                    // first contact with a matching number supplies the name.
                    if (HelperPhoneNumber.RemoveLocationNumber(per.PhoneNumber) == HelperPhoneNumber.RemoveLocationNumber(phoneNumber))
                        return item.DisplayName;
                }
            }

            // 如果该号码不是同地区的 就添加地区号  同地区就不添加了
            try
            {
                // 当前用户所在地区码
                string curLocalCode = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.Location.TrimStart('0', '+');
                
                // 号码所属地区码
                string numberLocalCode = HelperPhoneNumber.GetLocationCode(phoneNumber);

                // Reformatting happens only when the user's location, with leading '0' and '+'
                // characters trimmed, does not start with "86". For example, "+0044" becomes "44"
                // and enters this branch. A number with no location code goes through
                // RemoveUnNumberChars, with "0086" put in front when usedlocalCode is false. A
                // number whose code starts with the user's code goes through RemoveLocationNumber.
                if (!curLocalCode.StartsWith("86"))
                {
                    if (string.IsNullOrEmpty(numberLocalCode))
                    {
                        // 在电话本里面编辑的时候不带前缀
                        if (usedlocalCode)
                        {
                            phoneNumber = RegexFormat.RemoveUnNumberChars(phoneNumber);
                        }
                        else
                        {
                            phoneNumber = "0086" + RegexFormat.RemoveUnNumberChars(phoneNumber);
                        }
                    }
                    else
                    {
                        if(numberLocalCode.TrimStart('0','+').StartsWith(curLocalCode))
                            phoneNumber = HelperPhoneNumber.RemoveLocationNumber(phoneNumber);
                    }
                }
            }
            catch (Exception exp)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, exp.Message);
            }

            // 否则加入到好友里
            if (GlobalConfigInstance.FriendViewModel != null)
            {
                // Every unmatched number is passed to AddFriendItem, and the possibly reformatted
                // number is returned in place of a name.
                GlobalConfigInstance.FriendViewModel.AddFriendItem(new FriendContacts { PhoneNumber = phoneNumber});
            }

            return phoneNumber;
        }

        public static BitmapImage GetContactHeadIcon(string phoneNumber)
        {
            // Unlike the name lookup, this compares raw numbers for exact equality. A match with
            // no picture is skipped and the search goes on, and null comes back if no match has a
            // picture.
            foreach (var item in m_PhoneContacts)
            {
                foreach (var per in item.PhoneNumbers)
                {
                    if (per.PhoneNumber == phoneNumber)
                    {
                        BitmapImage bitMap = new BitmapImage();

                        var stream = item.GetPicture();

                        if (stream != null)
                        {
                            bitMap.SetSource(stream);

                            return bitMap;
                        }
                    }
                }
            }
            return null;
        }
    }
}
