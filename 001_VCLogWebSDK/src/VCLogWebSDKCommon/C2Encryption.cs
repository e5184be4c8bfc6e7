/*
 * Decrypts Base64 DES ciphertext into UTF-8 text, and CreateDes derives both the key and the IV
 * from the same eight ASCII characters of the key string.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VCLogWebSDKCommon
{
    /// <summary>
    /// DES加解密: 密钥取前8个字符, 同时作为向量; 密文为Base64
    /// </summary>
    public class C2Encryption
    {
        public static string DesDecrypt(string text, string key)
        {
            using (DESCryptoServiceProvider des = CreateDes(key))
            {
                byte[] input = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(input, 0, input.Length));
            }
        }

        private static DESCryptoServiceProvider CreateDes(string key)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Shorter keys are padded with spaces and longer ones cut to eight, so "abc" and "abc
            // " give the same key; non-ASCII characters become '?'.
            des.Key = Encoding.ASCII.GetBytes(key.PadRight(8).Substring(0, 8));
            des.IV = des.Key;
            return des;
        }
    }
}
