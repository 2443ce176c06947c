/*
 * Encrypts text with DES and returns Base64, and decrypts such Base64 back to text. Both
 * directions build the cipher through Create from the same key string, so a value decodes only
 * with the key it was encoded with.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Meta.Security
{
    /// <summary>
    /// DES 加密文本为 Base64, 密钥(与向量)取 key 的前 8 个字节
    /// </summary>
    public static class DES
    {
        private static DESCryptoServiceProvider Create(string key)
        {
            // The key's UTF-8 bytes fill an 8-byte array: a longer key is cut to its first 8
            // bytes, and a 3-byte key is followed by 5 zero bytes.
            byte[] bytes = new byte[8];
            byte[] k = Encoding.UTF8.GetBytes(key);
            Array.Copy(k, bytes, Math.Min(k.Length, 8));
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            des.Key = bytes;
            des.IV = bytes;
            return des;
        }

        public static string Encode(string text, string key)
        {
            using (DESCryptoServiceProvider des = Create(key))
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(des.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 无法解密时返回空串
        /// </summary>
        public static string Decode(string text, string key)
        {
            try
            {
                using (DESCryptoServiceProvider des = Create(key))
                {
                    byte[] data = Convert.FromBase64String(text);
                    return Encoding.UTF8.GetString(des.CreateDecryptor().TransformFinalBlock(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
                // Bad Base64, a wrong key and broken padding all end here, so an empty result
                // cannot be told apart from a failure.
                return "";
            }
        }
    }
}
