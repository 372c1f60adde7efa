/*
 * Drives the sign-in flow against the server: it stores the phone number and password, obtains a
 * certifier id when the stored one is missing or expired, registers the user, persists the state
 * and navigates to the send page. Server calls complete through callbacks, and each failure
 * returns silently, leaving the user where they were. LogonToServer re-establishes the id for the
 * push connection, and LogOut resets the state so the next sign-in fetches a new id.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Backup;
using QuickTransferLibV2.Logs;

namespace QuickTransferLibV2.Procedure
{
    public class LogonProcedure
    {
        public static void  RefreshCertigierID()
        {
            // A null response or non-success code leaves the stored id, verify code and expiry
            // unchanged; LongLinkProcedure calls this when a verify-code push arrives.
            CertifierIdProcedure.GetCertifierId((_certifierId, ex, svrResponse) =>
            {
                if (_certifierId == null)
                {                   
                    return;
                }
                if (_certifierId.ErrorCode != (int)ErrCodeEnum.Success)
                {                   
                    return;
                }
                try
                {
                    GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.CertifierId = _certifierId._certifiterID;
                    GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.VerifyCode = _certifierId._verifyCode;
                    GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.ExpireTime = _certifierId._expireTime;

                    try
                    {
                        // Copying the handler to a local before the null check keeps a concurrent
                        // removal from causing a null call; the new id is passed as the sender.
                        EventHandler eventA = GlobalConfigInstance.LogonUserInfo.CertigierIdChanged;
                        if (eventA != null)
                        {
                            eventA(GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.CertifierId, null);                            
                        }
                    }
                    catch (Exception ex3)
                    {
                        Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex3.Message);   
                    }
                }
                catch (Exception ex2)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex2.Message);
                }
               
            });
        }
        public static void  SignInToQuickTransfer()
        {
            // A pending registration skips the certifier step and goes straight to RegisterUser;
            // on success the registration flag on the current user is cleared so later sign-ins
            // take the normal path.
            if (GlobalConfigInstance.LogonUserInfo.UserIsRegister == true)
            {               
                RegisterProcedure.RegisterUser((respRegisterUser, ex, svrResponse) =>
                  {
                      if (respRegisterUser == null)
                      {                          
                          return;
                      }
                      if (respRegisterUser.ErrorCode != (int)ErrCodeEnum.Success)
                      {
                          return;
                      }
                      GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserIsRegister = false;
                      GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus = true;
                      GlobalConfigInstance.LogonUserInfo.SaveDataBaseConfig();
                      GlobalConfigInstance.MainPageNavigationTool.NavigateTo(UIPages.Page_SendPage, true);
                  });
                return;
            }

            // Forcing expiry to now makes the check below fetch a fresh certifier id whenever the
            // user was not already logged on.
            if (!GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus)
            {
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.ExpireTime = DateTime.Now;
            }
            
            if (DateTime.Now >= GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.ExpireTime)
            {                
                CertifierIdProcedure.GetCertifierId((_certifierId, ex, svrResponse) =>
                {
                    if (_certifierId == null)
                    {
                        return;
                    }
                    if (_certifierId.ErrorCode != (int)ErrCodeEnum.Success)
                    {
                        return;
                    }
                    else
                    {
                        GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.CertifierId = _certifierId._certifiterID;
                        GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.VerifyCode = _certifierId._verifyCode;
                        GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.ExpireTime = _certifierId._expireTime;
                    
                        // Registration runs only after the new id is stored on the current user,
                        // and the user is marked logged on and saved only if both calls succeed.
                        RegisterProcedure.RegisterUser((respRegisterUser, ex2, svrResponse2) =>
                        {
                            if (respRegisterUser == null)
                            {
                                return;
                            }
                            if (respRegisterUser.ErrorCode != (int)ErrCodeEnum.Success)
                            {
                                return;
                            }
                            GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus = true;
                            GlobalConfigInstance.LogonUserInfo.SaveDataBaseConfig();
                            GlobalConfigInstance.MainPageNavigationTool.NavigateTo(UIPages.Page_SendPage, true);
                        });
                    }
                });
            }
            else
            {
                // A logged-on user with an unexpired id is signed in locally without contacting
                // the server.
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus = true;
                GlobalConfigInstance.LogonUserInfo.SaveDataBaseConfig();               
                 GlobalConfigInstance.MainPageNavigationTool.NavigateTo(UIPages.Page_SendPage, true);
            }
        }
        public static void LogonToQuickTransfer(string strPhoneNumber, string strPassWord)
        {
            // A different phone number gets a fresh UserInfo so the previous account's id and
            // expiry are not reused.
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo == null
                || GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserName != strPhoneNumber)
            {
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo = new Database.UserInfo();
            }

            GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserName = strPhoneNumber;
            GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.UserPassword = strPassWord;
             GlobalConfigInstance.AdminConfigViewModel.UpdateCurrentLogoned(strPhoneNumber);
             GlobalConfigInstance.AccountHistoryViewModel.AddContent(strPhoneNumber, strPassWord);
            // SignInToQuickTransfer reads the values just set, so they must be assigned first.
            SignInToQuickTransfer();
        }

        public static bool IsLogoned()
        {
            // Returns false rather than throwing when no user info has been loaded yet.
            return GlobalConfigInstance.LogonUserInfo != null && GlobalConfigInstance.LogonUserInfo.CurrentUserInfo != null
                && GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus;
        }

        // 上次登录并设置了自动登录的用户，没有时为null
        public static Database.UserInfo GetAutoLogonUser()
        {
            string lastUser = Misc.HelperAppSetting.GetSetting<string>(AppSettingKeys.Key_LastLogonUser);
            if (string.IsNullOrEmpty(lastUser))
            {
                return null;
            }
            Database.UserInfo user = GlobalConfigInstance.LogonUserInfo.GetUserInfo(lastUser);
            // Returns a stored user only when the saved last-user key is non-empty, the user
            // exists and AutoLogon is set.
            return (user != null && user.AutoLogon) ? user : null;
        }

        // 推送通道的地址变化时重新登录，得到认证号和长连接服务器，然后启动长连接
        public static void LogonToServer()
        {
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo == null)
            {
                // Without a current user, the auto-logon user is tried; if there is none, nothing
                // is started.
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo = GetAutoLogonUser();
            }
            if (GlobalConfigInstance.LogonUserInfo.CurrentUserInfo == null)
            {
                return;
            }

            CertifierIdProcedure.GetCertifierId((_certifierId, ex, svrResponse) =>
            {
                if (_certifierId == null || _certifierId.ErrorCode != (int)ErrCodeEnum.Success)
                {
                    return;
                }
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.CertifierId = _certifierId._certifiterID;
                // LogonStatus must be true before the long link starts, because
                // StartLongLinkServerce returns early otherwise; this path neither saves nor
                // navigates.
                GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus = true;
                LongLinkProcedure.StartLongLinkServerce();
            });
        }

        public static void LogOut()
        {
            GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.LogonStatus = false;
            // A fixed past expiry makes the next sign-in fetch a new certifier id; the change is
            // persisted before navigating to the logon page.
            GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.ExpireTime =DateTime.Parse("1982-05-01 PM 13:15:50");
            GlobalConfigInstance.LogonUserInfo.UpdateUserInfo(GlobalConfigInstance.LogonUserInfo.CurrentUserInfo);

            GlobalConfigInstance.MainPageNavigationTool.NavigateTo(UIPages.Page_LogonAndregisterPage, true);
        }
    }
}
