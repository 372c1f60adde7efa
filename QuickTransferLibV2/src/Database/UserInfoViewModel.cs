/*
 * Keeps the signed-in account in memory as CurrentUserInfo and mirrors per-user settings into the
 * tab_UserInfo table. Public methods look rows up by UserName, with every query wrapped in
 * BeginInteraction and EndInteraction inherited from SyncInteraction. They then take the first
 * match, edit it and call SubmitChanges on DatabaseContent.GlobalDatabaseInstance. Several setters
 * copy the same change onto CurrentUserInfo when its UserName matches, keeping the in-memory user
 * in step with the stored row. Assigning CurrentUserInfo raises PropertyChanged so bound views
 * refresh.
 */
using System;
using System.Linq;
using System.ComponentModel;
using QuickTransferLibV2.Misc;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;

namespace QuickTransferLibV2.Database
{
    public class UserInfoViewModel : SyncInteraction, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; invoking an event with no
        /// subscribers would throw NullReferenceException.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Query source for every lookup here, captured from GlobalConfigInstance when the view
        /// model is constructed.
        /// </summary>
        DatabaseContent m_DatabaseContent = GlobalConfigInstance.m_DatabaseContent;

        public EventHandler CertigierIdChanged;

        /// <summary>
        /// False whenever no user is loaded, so callers need not null-check CurrentUserInfo first.
        /// </summary>
        public bool UserIsRegister
        {
            get { return CurrentUserInfo != null && CurrentUserInfo.UserIsRegister; }
        }

        /// <summary>
        /// Commits whatever tracked changes are pending on the shared database instance, inside an
        /// interaction bracket.
        /// </summary>
        public void SaveDataBaseConfig()
        {
            BeginInteraction();
            DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            EndInteraction();
        }

        /// <summary>
        /// Same path as AddNewUserInfo: an existing user only gets AutoLogon and Password updated.
        /// </summary>
        public void UpdateUserInfo(UserInfo userInfo)
        {
            AddNewUserInfo(userInfo);
        }

        // 登录过的账号
        public void AddContent(string userName, string password)
        {
            // Builds a bare record from the credentials, so the record's default AutoLogon value
            // is also copied onto an existing row.
            AddNewUserInfo(new UserInfo { UserName = userName, Password = password });
        }

        private UserInfo m_CurrentUserInfo = null;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the same object is set
        /// again.
        /// </summary>
        public UserInfo CurrentUserInfo
        {
            get
            {
                return m_CurrentUserInfo;
            }
            set
            {
                m_CurrentUserInfo = value;
                this.NotifyPropertyChanged("CurrentUserInfo");
            }
        }

        /// <summary>
        /// A null name returns at once; a name with no row leaves CurrentUserInfo unchanged rather
        /// than clearing it, and with duplicate names the first row returned wins.
        /// </summary>
        public void LoadUserInfoFromDatabase(string userName)
        {
            if(null == userName)
            {
                return;
            }
            
            BeginInteraction();
            var userInfo = (from user in m_DatabaseContent.tab_UserInfo
                            where user.UserName == userName
                            select user).ToList();
            EndInteraction();

            if (userInfo.Any())
            {
                CurrentUserInfo = userInfo.First();
            }
        }

        /// <summary>
        /// If no row has this UserName, the passed object itself becomes CurrentUserInfo and is
        /// inserted. Otherwise only AutoLogon and Password are copied onto the first stored row,
        /// and CurrentUserInfo is left as it was. Null input does nothing.
        /// </summary>
        public void AddNewUserInfo(UserInfo userInfo)
        {
            if (null != userInfo)
            {
                
                BeginInteraction();
                var users = (from user in m_DatabaseContent.tab_UserInfo
                             where user.UserName == userInfo.UserName
                             select user).ToList();
                EndInteraction();

                if (0 == users.Count())
                {
                    CurrentUserInfo = userInfo;
                    BeginInteraction();
                    DatabaseContent.Insert<UserInfo>(userInfo, GlobalConfigInstance.m_DatabaseContent.tab_UserInfo, true);
                    EndInteraction();
                }
                else
                {
                    var user = users.First();
                    user.AutoLogon = userInfo.AutoLogon;
                    user.Password = userInfo.Password;
                    
                    BeginInteraction();
                    DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                    EndInteraction();
                }
            }
        }

        /// <summary>
        /// Submits only when the stored password differs, avoiding a needless write; unknown names
        /// are ignored and CurrentUserInfo is not touched.
        /// </summary>
        public void ChangerUserPassword(String userName, String password)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                UserInfo user = users.First();
                if (user.Password != password)
                {
                    user.Password = password;
                    DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                }
            }
        }

        public void SetUserPushNotify(String userName, PushNotifyStatus pushStatus, bool bEnable)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                UserInfo user = users.First();
                // A null switch is first seeded with Toast_Enable. Enabling flag X on a fresh row
                // yields Toast_Enable | X, and disabling X yields Toast_Enable with X cleared.
                if (null == user.PushNotifySwitch) user.PushNotifySwitch = PushNotifyStatus.Toast_Enable;
                if (bEnable)
                {
                    user.PushNotifySwitch |= pushStatus;
                }
                else
                {
                    user.PushNotifySwitch &= ~pushStatus;
                }

                // The merged flags are copied onto the logged-on user held by GlobalConfigInstance
                // before the write.
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.PushNotifySwitch = user.PushNotifySwitch;
                DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            }
        }

        /// <summary>
        /// All flags in bindStatus are set or cleared together, and key is stored for each provider
        /// flag present. Unbinding with the default null key therefore also clears those keys.
        /// Example: Sian_Binded | RenRen_Binded with bBind true and key "k" sets both SinaKey and
        /// RenRenKey to "k".
        /// </summary>
        public void SetUserWeiboBinding(String userName, WeiBoBindStatus bindStatus, bool bBind, string key = null)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                UserInfo user = users.First();
                if (bBind)
                {
                    user.UserWeiboBindStatus |= bindStatus;
                }
                else
                {
                    user.UserWeiboBindStatus &= ~bindStatus;
                }

                // 只更新当前登录用户的内存信息
                UserInfo current = (null != CurrentUserInfo && CurrentUserInfo.UserName == userName) ? CurrentUserInfo : user;
                // When the name is not the current user, current is the row itself, so these
                // copies change nothing extra.
                current.UserWeiboBindStatus = user.UserWeiboBindStatus;

                if ((bindStatus & WeiBoBindStatus.Sian_Binded) > 0)
                {
                    user.SinaKey = key;
                    current.SinaKey = key;
                }
                if ((bindStatus & WeiBoBindStatus.Tentent_Binded) > 0)
                {
                    user.TencentKey = key;
                    current.TencentKey = key;
                }
                if ((bindStatus & WeiBoBindStatus.RenRen_Binded) > 0)
                {
                    user.RenRenKey = key;
                    current.RenRenKey = key;
                }
                if ((bindStatus & WeiBoBindStatus.Facebook_Binded) > 0)
                {
                    user.FacebookKey = key;
                    current.FacebookKey = key;
                }

                DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            }
        }

        public void SetUserAutoLogo(String userName, bool bAutologon)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                UserInfo user = users.First();
                user.AutoLogon = bAutologon;
                DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            }
        }

        /// <summary>
        /// Changes only the in-memory CurrentUserInfo and submits nothing; a different name does
        /// nothing. CurrentUserInfo must be set before calling.
        /// </summary>
        public void SetUserLogonStatus(string userName, bool bLogonStatus)
        {
            if(CurrentUserInfo.UserName == userName)
            {
                CurrentUserInfo.LogonStatus = bLogonStatus;
            }
        }

        /// <summary>
        /// Returns the first row with this name, or null when none exists.
        /// </summary>
        public UserInfo GetUserInfo(string userName)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                return users.First();
            }

            return null;
        }

        public void SetUserGuidSprits(string userName, GuidSpritsStatus guidStatus)
        {
            BeginInteraction();
            var users = (from user in m_DatabaseContent.tab_UserInfo
                         where user.UserName == userName
                         select user).ToList();
            EndInteraction();

            if (users.Any())
            {
                UserInfo user = users.First();
                // Bits are OR-ed in, so flags set earlier stay set.
                user.GuidSprits |= guidStatus;
                DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
            }

            // Applied whether or not a row matched, so the in-memory user can gain flags even
            // without a stored row.
            if (null != CurrentUserInfo)
            {
                if (CurrentUserInfo.UserName == userName)
                {
                    CurrentUserInfo.GuidSprits |= guidStatus;
                }
            }
        }

        public void SetUserAddInfo(string userName, string nikeName = null, string customIcon = null)
        {
            try
            {
                // userName carries a location prefix; it is split into a code and a local number,
                // and the row must match both. When no code is found, "0086" is used.
                string localCode = HelperPhoneNumber.GetLocationCode(userName);
                if (string.IsNullOrEmpty(localCode))
                {
                    localCode = "0086";
                }
                string localPhone = HelperPhoneNumber.RemoveLocationNumber(userName);

                BeginInteraction();
                var users = (from user in m_DatabaseContent.tab_UserInfo
                             where user.UserName == localPhone && user.Location == localCode
                             select user).ToList();
                EndInteraction();

                if (users.Any())
                {
                    UserInfo user = users.First();
                    // A null nikeName, or an icon path that fails IsVaildImagePath, keeps the old
                    // value.
                    if (null != nikeName)
                    {
                        user.NikeName = nikeName;
                    }
                    if (RegexFormat.IsVaildImagePath(customIcon))
                    {
                        user.CustomIcon = customIcon;
                    }

                    DatabaseContent.GlobalDatabaseInstance.SubmitChanges();
                }

                if (null != CurrentUserInfo)
                {
                    if (CurrentUserInfo.UserName == userName)
                    {
                        if (null != nikeName)
                        {
                            CurrentUserInfo.NikeName = nikeName;
                        }
                        if (RegexFormat.IsVaildImagePath(customIcon))
                        {
                            CurrentUserInfo.CustomIcon = customIcon;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception, including from the phone helpers or SubmitChanges, is logged by
                // message and swallowed, so callers get no failure signal.
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, e.Message);
            }
        }
    }
}
