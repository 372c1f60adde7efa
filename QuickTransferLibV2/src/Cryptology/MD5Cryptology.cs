/*
 * Computes an MD5 digest of a string's UTF-8 bytes with MD5Managed and returns it as hexadecimal
 * text.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace QuickTransferLibV2.Cryptology
{
    /// <summary>
    /// MD5加密操作
    /// </summary>
    public class MD5Cryptology
    {
        /// <summary>
        /// 计算一定值的Hash值
        /// </summary>
        /// <param name="value">需要计算Hash值的初始值</param>
        /// <returns>返回加密之后的字符串</returns>
        public static string CalcMD5HashCode(string value)
        {
            MD5Managed criptoMD5 = new MD5Managed();


            #region 对MD5加密之后的代吗进行处理
            byte[] Code = criptoMD5.ComputeHash(Encoding.UTF8.GetBytes(value));

            // BitConverter.ToString writes each byte as two uppercase hex digits joined by dashes,
            // so removing the dashes leaves a 32-character uppercase string for the 16-byte
            // digest.
            string passCode = BitConverter.ToString(Code).Replace("-", "");
            return passCode;
            #endregion
        }
    }
}
