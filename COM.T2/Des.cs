/*
 * Encrypts and decrypts strings with DES, using the UTF-8 bytes of one key string as both key and
 * IV and carrying the ciphertext as uppercase hex text. Encrypt produces the hex that Decrypt
 * reads back, so both calls need the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace COM.T2
{
    /// <summary>
    /// des算法
    /// </summary>
    public class Des
    {
        public Des()
        {
        }


        /// <summary>
        /// des加密
        /// </summary>
        /// <param name="stringToEncrypt">待加密字符串</param>
        /// <param name="sKey">秘钥</param>
        /// <returns>des加密结果</returns>
        public static string Encrypt(string stringToEncrypt, string sKey)
        {
            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            byte[] inputByteArray = Encoding.GetEncoding("UTF-8").GetBytes(stringToEncrypt);
            // DES takes an 8-byte key and an 8-byte IV, so the UTF-8 form of sKey must be exactly
            // 8 bytes or these setters throw; a multi-byte character counts as several bytes.
            des.Key = Encoding.UTF8.GetBytes(sKey);
            des.IV = Encoding.UTF8.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateEncryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Writes the last padded block; with the default PKCS7 padding, a 5-byte input gives 8
            // cipher bytes (16 hex chars) and an 8-byte input gives 16 bytes (32 hex chars).
            cs.FlushFinalBlock();
            StringBuilder ret = new StringBuilder();
            foreach (byte b in ms.ToArray())
            {
                ret.AppendFormat("{0:X2}", b);
            }
            return ret.ToString();
        }


        /// <summary>
        /// des解密
        /// </summary>
        /// <param name="stringToDecrypt">待解密字符串</param>
        /// <param name="sKey">秘钥</param>
        /// <returns>des解密结果</returns>
        public static string Decrypt(string stringToDecrypt, string sKey)
        {


            DESCryptoServiceProvider des = new DESCryptoServiceProvider();
            // Each pair of hex chars becomes one byte, so "0AFF" gives 0x0A and 0xFF; an odd
            // trailing char is ignored, and a non-hex pair makes Convert.ToInt32 throw.
            byte[] inputByteArray = new byte[stringToDecrypt.Length / 2];
            for (int x = 0; x < stringToDecrypt.Length / 2; x++)
            {
                int i = (Convert.ToInt32(stringToDecrypt.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            des.Key = Encoding.UTF8.GetBytes(sKey);
            des.IV = Encoding.UTF8.GetBytes(sKey);
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            cs.FlushFinalBlock();
            return System.Text.Encoding.UTF8.GetString(ms.ToArray());
        }
    }
}
