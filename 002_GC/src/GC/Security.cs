/*
 * Encrypts and decrypts strings with DES, using base64 as the text form. The key and IV are the
 * ASCII bytes of two constants. GeoCoding's loaders pass every data-file line through Decode, so
 * the files must be written with the same key and IV, for example by Encode.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace GC
{
    /// <summary>
    /// Security 的摘要说明。
    /// </summary>
    public class Security
    {
        private const string KEY_64 = "PLACEHDR"; // 注意了，是8个字符，64位
        private const string IV_64 = "PLACEHDR";
        public Security()
        {
        }

        /// <summary>
        /// DES加密字符串
        /// </summary>
        /// <param name="data">待加密的字符串</param>
        /// <returns></returns>
        public static string Encode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream();
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateEncryptor(byKey, byIV), CryptoStreamMode.Write);

            // Text is written as UTF-8 through the StreamWriter, and FlushFinalBlock adds the
            // final padded block. Only ms.Length bytes are encoded because GetBuffer can return a
            // larger array.
            StreamWriter sw = new StreamWriter(cst);
            sw.Write(data);
            sw.Flush();
            cst.FlushFinalBlock();
            sw.Flush();
            return Convert.ToBase64String(ms.GetBuffer(), 0, (int)ms.Length);
        }

        /// <summary>
        /// DES解密字符串
        /// </summary>
        /// <param name="data">待解密的字符串</param>
        /// <returns>解密后的字符串，格式错误时返回null</returns>
        public static string Decode(string data)
        {
            byte[] byKey = System.Text.ASCIIEncoding.ASCII.GetBytes(KEY_64);
            byte[] byIV = System.Text.ASCIIEncoding.ASCII.GetBytes(IV_64);

            byte[] byEnc;
            try
            {
                byEnc = Convert.FromBase64String(data);
            }
            catch
            {
                // Input that is not valid base64 returns null. A wrong key or damaged ciphertext
                // can instead throw while reading.
                return null;
            }

            DESCryptoServiceProvider cryptoProvider = new DESCryptoServiceProvider();
            MemoryStream ms = new MemoryStream(byEnc);
            CryptoStream cst = new CryptoStream(ms, cryptoProvider.CreateDecryptor(byKey, byIV), CryptoStreamMode.Read);
            StreamReader sr = new StreamReader(cst);
            return sr.ReadToEnd();
        }
    }
}
