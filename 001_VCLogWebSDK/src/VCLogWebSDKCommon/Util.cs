/*
 * PasswordDesDecrypt replaces each Pwd= or Password= value in a connection string with its DES
 * decryption under PasswordKey, and base64Encode turns UTF-8 text into Base64, reporting failure
 * through msg instead of throwing.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace VCLogWebSDKCommon
{
    public class Util
    {
        //连接字符串中密码的DES密钥
        public const string PasswordKey = "VCLogSDK";

        /// <summary>
        /// 解密连接字符串中的密码(Pwd=或Password=)
        /// </summary>
        public static string PasswordDesDecrypt(string connectionString)
        {
            // Matching ignores case, and the value runs to the next semicolon; e.g. "Server=x;PWD=
            // abc;" keeps "PWD= " and decrypts "abc". A value that isn't valid ciphertext makes
            // the whole call throw.
            return Regex.Replace(connectionString, @"(?i)(\b(?:pwd|password)\s*=\s*)([^;]+)",
                m => m.Groups[1].Value + C2Encryption.DesDecrypt(m.Groups[2].Value.Trim(), PasswordKey));
        }

        public static string base64Encode(string text, ref string msg)
        {
            msg = string.Empty;
            try
            {
                return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                return string.Empty;
            }
        }
    }
}
