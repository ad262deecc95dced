/*
 * Encrypts and decrypts text and byte arrays with AES in CBC mode with PKCS7 padding, using a key
 * taken from a string's UTF-8 bytes. The topic pair puts a fresh random IV in front of the
 * ciphertext and Base64-encodes the result. The payload pair uses the key's own bytes as the IV
 * and works on raw bytes.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

namespace Shared.Securitys
{
    public class EncryptionService
    {
        /// <summary>
        /// aes 加密topic
        /// </summary>
        /// <param name="pToEncrypt"></param>
        /// <param name="key">16位</param>
        /// <returns>the random IV, then the ciphertext, in base64</returns>
        public static string AesEncryptTopic(string pToEncrypt, string key)
        {
            // Empty text gives null, while an empty key gives the text back unencrypted.
            if (string.IsNullOrEmpty(pToEncrypt))
            {
                return null;
            }
            if (string.IsNullOrEmpty(key))
            {
                return pToEncrypt;
            }
            byte[] toEncryptArray = Encoding.UTF8.GetBytes(pToEncrypt);
            RijndaelManaged rDel = new RijndaelManaged();
            // The key's UTF-8 bytes must be 16, 24 or 32 bytes long, or the setter throws.
            rDel.Key = Encoding.UTF8.GetBytes(key);
            rDel.GenerateIV();
            rDel.Mode = CipherMode.CBC;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateEncryptor();
            // The 16-byte IV comes first. For example, 5 bytes of text pad to one 16-byte block,
            // which gives 32 bytes in all and 44 Base64 characters.
            byte[] resultArray = rDel.IV.Concat(cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length)).ToArray();
            return Convert.ToBase64String(resultArray, 0, resultArray.Length);
        }

        public static byte[] AesEncryptPayload(byte[] toEncryptArray, string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return toEncryptArray;
            }
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = Encoding.UTF8.GetBytes(key);
            // Because the IV is the key's bytes, the key must be exactly 16 UTF-8 bytes, the AES
            // block size.
            rDel.IV = Encoding.UTF8.GetBytes(key);
            rDel.Mode = CipherMode.CBC;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateEncryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return resultArray;
        }

        public static string AesDecryptTopic(string pToDecrypt, string key)
        {
            // This reverses AesEncryptTopic by reading the first 16 bytes as the IV and the rest
            // as ciphertext.
            byte[] toEncryptArray = Convert.FromBase64String(pToDecrypt);
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = Encoding.UTF8.GetBytes(key);
            rDel.IV = toEncryptArray.Take(16).ToArray();
            rDel.Mode = CipherMode.CBC;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 16, toEncryptArray.Length - 16);
            return Encoding.UTF8.GetString(resultArray);
        }

        /// <summary>
        /// This reverses AesEncryptPayload, so it needs the same key string.
        /// </summary>
        public static byte[] AesDecryptPayload(byte[] toEncryptArray, string key)
        {
            RijndaelManaged rDel = new RijndaelManaged();
            rDel.Key = Encoding.UTF8.GetBytes(key);
            rDel.IV = Encoding.UTF8.GetBytes(key);
            rDel.Mode = CipherMode.CBC;
            rDel.Padding = PaddingMode.PKCS7;
            ICryptoTransform cTransform = rDel.CreateDecryptor();
            byte[] resultArray = cTransform.TransformFinalBlock(toEncryptArray, 0, toEncryptArray.Length);
            return resultArray;
        }
    }
}
