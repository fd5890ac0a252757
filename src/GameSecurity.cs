using System;
using System.Security.Cryptography;
using System.Text;

namespace GameSecurity {
    /// <summary>
    /// Encrypts values saved on the device: AES with a fresh IV in front, as Base64.
    /// </summary>
    public static class postData {
        private static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("client-portal.postData"));

        public static string Encrypt(string text) {
            using(var aes = Aes.Create()) {
                aes.Key = key;
                var data = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);
                var all = new byte[aes.IV.Length+data.Length];
                aes.IV.CopyTo(all, 0);
                data.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }
    }
}
