/*
 * Converts a string to and from a reversible text token with symmetric Rijndael encryption, using
 * a key and IV fixed in the code. Encryptor encodes the text as UTF-16, encrypts it,
 * Base64-encodes the result and replaces "+" with "%". Decryptor reverses each of those steps in
 * the opposite order.
 */
using System;
using System.Linq;
using System.Web;
using System.Security;
using System.Security.Cryptography;
using System.IO;
using System.Text;

namespace eAIWeb.BO
{
    /// <summary>
    /// Security 的摘要说明
    /// </summary>
    public class Security
    {

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="srcstr">需要加密的字符串</param>
        /// <returns></returns>
        public static string Encryptor(string srcstr)
        {
            // Any exception makes the method return an empty string, so a failure looks the same
            // as encrypting nothing.
            try
            {
                byte[] inputByteArray = Encoding.Unicode.GetBytes(srcstr);


                RijndaelManaged rijndael = new RijndaelManaged();
                byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
                byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER_0");
                MemoryStream ms = new MemoryStream();

                // Closing the CryptoStream flushes the final padded block into ms. ms.ToArray()
                // must be read after Close, or the output is cut short.
                CryptoStream cs = new CryptoStream(ms, rijndael.CreateEncryptor(key, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.Close();

                // The swap means the output contains no "+"; Decryptor restores it before Base64
                // decoding.
                return Convert.ToBase64String(ms.ToArray()).Replace("+", "%");
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="encstr">需要解密的字符串</param>
        /// <returns></returns>
        public static string Decryptor(string encstr)
        {
            try
            {
                // The "%" to "+" swap must happen before FromBase64String, or the Base64 decode
                // fails.
                encstr = encstr.Replace("%", "+");
                byte[] inputByteArray = Convert.FromBase64String(encstr);
                RijndaelManaged rijndael = new RijndaelManaged();
                byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
                byte[] IV = Encoding.ASCII.GetBytes("IV_PLACEHOLDER_0");
                MemoryStream ms = new MemoryStream();

                CryptoStream cs = new CryptoStream(ms, rijndael.CreateDecryptor(key, IV), CryptoStreamMode.Write);
                cs.Write(inputByteArray, 0, inputByteArray.Length);
                cs.Close();
                UnicodeEncoding UTF8 = new UnicodeEncoding();
                // Despite the variable name, this decodes UTF-16, matching the Encoding.Unicode
                // bytes produced by Encryptor. A bad token, wrong padding or a null input gives an
                // empty string through the catch.
                return UTF8.GetString(ms.ToArray());
            }
            catch
            {
                return "";
            }
        }
    }
}
