/*
 * AES in CBC mode, using the fixed key and IV constants declared in the class. EncryptNN256 writes
 * a string through a CryptoStream with the algorithm's default padding and returns the ciphertext.
 * DecryptNN256 decrypts with padding off, reads the bytes as ASCII, and strips trailing NULs and
 * line breaks. The ASCII bytes of the two constants are used directly, so their lengths set the
 * key and IV sizes.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace VeldaTro.License.SDK
{
	/// <summary>
    /// 加解密工具类
	/// </summary>
    internal class CryptoHelper
    {
        public static int YoungSourcePasswordMaxLength = 128;

        public const string VCT_KEY256_NORMAL1 = "REPLACE_WITH_32_CHAR_AES256_KEY!";
        public const string VCT_ENCRYPTION_AES_IVEC_NORMAL = "REPLACE_16CH_IV!";

        #region AES for SDK of unity pro

        /// <summary>
        /// Padding is None, so the input length must be a multiple of 16 bytes, or
        /// TransformFinalBlock throws. NULs are trimmed before CR/LF, so "abc\r\n\0\0" becomes
        /// "abc".
        /// </summary>
        public static string DecryptNN256(byte[] byteEncrypt)
        {
            byte[] Key = Encoding.ASCII.GetBytes(VCT_KEY256_NORMAL1);
            byte[] IV = Encoding.ASCII.GetBytes(VCT_ENCRYPTION_AES_IVEC_NORMAL);
            
            RijndaelManaged aes = new RijndaelManaged();
            aes.Key = Key;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.None;
            aes.IV = IV;

            ICryptoTransform transform = aes.CreateDecryptor();
            byte[] bResult = transform.TransformFinalBlock(byteEncrypt, 0, byteEncrypt.Length);

            string strDecryption = Encoding.ASCII.GetString(bResult);
            strDecryption = strDecryption.TrimEnd('\0');
            strDecryption = strDecryption.TrimEnd('\r', '\n');
            return strDecryption;
        }

        /// <summary>
        /// The string goes through a StreamWriter, which encodes it as UTF-8 before encryption. Any
        /// exception is swallowed. If it happens before the MemoryStream exists, the result is
        /// null; otherwise the result is whatever bytes were written.
        /// </summary>
        public static byte[] EncryptNN256(string strSource)
        {
            MemoryStream ms = null;
            CryptoStream cs = null;
            StreamWriter sw = null;
            RijndaelManaged aes = null;
            try
            {
                byte[] Key = Encoding.ASCII.GetBytes(VCT_KEY256_NORMAL1);
                byte[] IV = Encoding.ASCII.GetBytes(VCT_ENCRYPTION_AES_IVEC_NORMAL);

                aes = new RijndaelManaged();
                aes.Key = Key;
                aes.IV = IV;

                ICryptoTransform transform = aes.CreateEncryptor(aes.Key, aes.IV);
                ms = new MemoryStream();
                cs = new CryptoStream(ms, transform, CryptoStreamMode.Write);
                sw = new StreamWriter(cs);
                sw.Write(strSource);
            }
            catch
            {
            }
            finally
            {
                // Closing the writer flushes its text into the CryptoStream and closes it, which
                // writes the final padded block. That is why ToArray is called only after these
                // closes; MemoryStream.ToArray still works on a closed stream.
                if (sw != null)
                    sw.Close();
                if (cs != null)
                    cs.Close();
                if (ms != null)
                    ms.Close();
                // Clear releases the key material held by the algorithm object.
                if (aes != null)
                    aes.Clear();
            }

            if (ms != null)
            {
                return ms.ToArray();
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
