/*
 * Static validators for user input: string presence, image files in isolated storage, phone and
 * landline formats, password length and verification codes, plus a digit-only filter.
 * IsPhoneNumber picks a country code, falling back to the logged-on user's, and applies either the
 * mainland mobile pattern or a fixed subscriber length.
 */
using System;
using System.Net.Sockets;
using System.Windows;
using System.Text.RegularExpressions;
using System.IO.IsolatedStorage;
using System.Windows.Threading;
using System.Xml.Serialization;
using QuickTransferLibV2.Logs;
using QuickTransferLibV2.Configs;
using QuickTransferLibV2.Protocol;
using QuickTransferLibV2.Internet;
using QuickTransferLibV2.Database;

namespace QuickTransferLibV2.Misc
{
    public class RegexFormat
    {
        //通用的方法集合       
        #region 通用的方法集合

        public static bool IsVaildImagePath(string value)
        {
            if (value == null)
            {
                return false;
            }
            if (value.Length <= 0)
            {
                return false;
            }
            // Null and empty are rejected first, so the storage lookup only gets a non-empty path.
            return GlobalConfigInstance.m_IsolatedStorage.FileExists(value);
        }

        public static bool IsVaildString(string value,int minLength=0)
        {
            if (value == null)
            {
                return false;
            }
            // The length must exceed minLength: with minLength 8 a string needs at least 9
            // characters.
            if (value.Length <= minLength)
            {
                return false;
            }
            return true;
        }
        public static bool IsChinesePhoneNumber(string phoneNumber)
        {
            // Accepts an optional +86, 86, (+86) or (86) prefix and then an 11-digit number
            // starting 13, 14, 15 or 18, such as 13812345678.
            bool bFlag = Regex.IsMatch(phoneNumber, "^((\\+86)||(86)||(\\(\\+86\\))||(\\(86\\)))?1[3458]\\d{9}$");
            bool bFlag2 = Regex.IsMatch(phoneNumber, "(^1(3\\d|5\\d|8\\d)?\\d{8}$)|");
            if (bFlag)
            {
                return bFlag2;
            }
            return false;
        }
        public static bool IsChineseTelephone(string phoneNumber)
        {
            // Accepts a 3-digit area code starting with 0 before 8 digits, or a 4-digit one before
            // 7 or 8 digits, with optional brackets and an optional hyphen or space, e.g.
            // 010-12345678.
            bool bFlag = Regex.IsMatch(phoneNumber, @"^\(0\d{2}\)[- ]?\d{8}$|^0\d{2}[- ]?\d{8}$|^\(0\d{3}\)[- ]?\d{7}$|^0\d{3}[- ]?\d{7}$|^\(0\d{3}\)[- ]?\d{8}$|^0\d{3}[- ]?\d{8}$");
            return bFlag;
        }

        /// <summary>
        /// 改进：通过传送过来的手机号码解析出其应该具有的长度。
        /// 当手机号码为86时，当前用户传送过来的手机号码为172345或者86-21-34343434
        /// 现在对其进行      if 86,符合3，4，5开头，且长度为11位，then 符合我们认为是手机号码
        /// </summary>
        public static bool IsPhoneNumber(string phoneNumber, bool bIsCheckLocation = true)
        {
            try
            {
                //判断当前的电话号码是否是符合当前手机号码格式需求
                string phoneLocation = HelperPhoneNumber.GetLocationCode(phoneNumber).TrimStart('0');
                string noLocationNumber = HelperPhoneNumber.RemoveLocationNumber(phoneNumber);

                //电话号码上无区号的设备，认为是本设备的区号。
                try
                {
                    if (string.IsNullOrEmpty(phoneLocation))
                    {
                        // When the number carries no country code, the logged-on user's location
                        // is used; if that lookup throws, the code stays empty and the method ends
                        // up returning false.
                        phoneLocation = GlobalConfigInstance.LogonUserInfo.CurrentUserInfo.Location.TrimStart('0');
                    }
                }
                catch (Exception ex)
                {
                    Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
                }

                // Each known code maps to one subscriber length, e.g. code 852 with 8 digits
                // passes; any other code falls through to false.
                if (phoneLocation == "86")
                {
                    return (IsChinesePhoneNumber(noLocationNumber));
                }
                else if((phoneLocation == "1"))
                {
                    return(noLocationNumber.Length == 10);
                }
                else if((phoneLocation == "44"))
                {
                    return (noLocationNumber.Length == 10);
                }
                else if((phoneLocation == "852"))
                {
                    return (noLocationNumber.Length == 8);
                }
                else if ((phoneLocation == "853"))
                {
                    return (noLocationNumber.Length == 8);
                }
                else if((phoneLocation == "81"))
                {
                    return (noLocationNumber.Length == 10);
                }
                else if((phoneLocation == "82"))
                {
                    return (noLocationNumber.Length == 11);
                }
                else if((phoneLocation == "886"))
                {
                    return (noLocationNumber.Length == 9);
                }
            }
            catch (Exception ex)
            {
                Logger.LoggerToFile(LOGGER_LEVEL.EXCEPTION, ex.Message);
            }
            return false;
        }

        public static bool IsVauledPassword(string password)
        {
            // Inclusive range of 6 to 16 characters.
            return (password.Length >= 6)&&(password.Length <= 16);
        }

        public static bool IsVerifyCode(string verifyCode)
        {
            // A configured length of 6 produces ^\d{6}$, so only exactly six digits match.
            string allnumber = @"^\d{" + GlobalConfigInstance.AdminConfigViewModel.AllAdminConfigInfo.VerifyCodeLength.ToString() + "}$";
            return Regex.IsMatch(verifyCode, allnumber);
        }

        public static string RemoveUnNumberChars(string srcString)
        {
            // Removes every non-digit, e.g. "+86 (138)" becomes "86138".
            return Regex.Replace(srcString, "[^\\d]*", "");
        }

        #endregion
    }
}
