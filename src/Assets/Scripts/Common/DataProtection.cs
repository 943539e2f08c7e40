/*
 * Reversible string scrambling by XOR: text becomes UTF-8 bytes, is XORed with a repeating key and
 * written as Base64, and the same XOR on the decoded bytes restores it. Encode and Decode use Key,
 * the bytes of a GUID made when the class is first used, so their output does not decode with a
 * later run's Key; Encrypt and Decrypt take a key string instead.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Common {
    public class DataProtection {
        #region Непроводные шифраторы
        // Ключ
        public static byte[] Key = Guid.NewGuid().ToByteArray();

        // Закодировать
        public static string Encode(string value) {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value), Key));
        }

        // Раскодировать
        public static string Decode(string value) {
            return Encoding.UTF8.GetString(Encode(Convert.FromBase64String(value), Key));
        }

        // Закодировать 
        public static string Encrypt(string value, string key) {
            return Convert.ToBase64String(Encode(Encoding.UTF8.GetBytes(value),
                Encoding.UTF8.GetBytes(key)));
        }

        // Раскодировать 
        public static string Decrypt(string value, string key) {
            return Encoding.UTF8.GetString(
                Encode(Convert.FromBase64String(value), Encoding.UTF8.GetBytes(key)));
        }

        /// <summary>
        /// XORs bytes in place and returns the same array, wrapping the key index: with a 3-byte
        /// key, bytes[3] uses key[0] again. An empty key throws on non-empty input.
        /// </summary>
        private static byte[] Encode(byte[] bytes, byte[] key) {
            var count = 0;

            for (var i = 0; i < bytes.Length; i++) {
                bytes[i] = (Byte)(bytes[i] ^ key[count]);

                if (++count == key.Length)
                    count = 0;
            }

            return bytes;
        }
        #endregion
    }
}
