/*
 * GetValidication hashes a code with SHA-256 into hex text. StructToBytes and BytesToStruct copy a
 * marshalable structure to and from its unmanaged byte layout through a temporary HGlobal buffer,
 * which is freed in finally even when marshaling throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace VeldaTro.License.SDK
{
    /// <summary>
    /// 授权SDK工具类
    /// </summary>
    internal static class Utils
    {
        /// <summary>
        /// 身份验证挑战的应答: 授权码的 SHA256 (十六进制)
        /// </summary>
        public static string GetValidication(string code)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // A null code hashes like the empty string; BitConverter gives uppercase pairs
                // joined by dashes, and removing the dashes leaves 64 hex characters.
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(code ?? string.Empty))).Replace("-", string.Empty);
            }
        }

        public static byte[] StructToBytes(object structure)
        {
            // The marshaled size (from the struct layout) sets the length, not the managed size.
            byte[] bytes = new byte[Marshal.SizeOf(structure)];
            IntPtr ptr = Marshal.AllocHGlobal(bytes.Length);
            try
            {
                Marshal.StructureToPtr(structure, ptr, false);
                Marshal.Copy(ptr, bytes, 0, bytes.Length);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
            return bytes;
        }

        public static object BytesToStruct(byte[] bytes, Type type)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(type));
            try
            {
                // The array must hold at least SizeOf(type) bytes, or Marshal.Copy throws; any
                // extra bytes are ignored.
                Marshal.Copy(bytes, 0, ptr, Marshal.SizeOf(type));
                return Marshal.PtrToStructure(ptr, type);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }
    }
}
