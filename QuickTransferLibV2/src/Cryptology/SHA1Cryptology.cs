/*
 * Hashes the string's UTF-8 bytes with SHA-1 and returns the 20-byte digest as 40 uppercase hex
 * characters.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace QuickTransferLibV2.Cryptology
{
    public class SHA1Cryptology
    {
        public static string CalcSHA1HashCode(string value)
        {
            SHA1 algorithm = new SHA1Managed();
            byte[] bSHA1_Hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(value));
        
            string sHash = BitConverter.ToString(bSHA1_Hash);
            // BitConverter gives dashed pairs like "0A-1B"; removing the dashes leaves plain hex.
            sHash = sHash.Replace("-", "");

            return sHash;
        }
    }
}
