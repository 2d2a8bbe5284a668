/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the 16-byte digest as 32 lowercase
 * hexadecimal characters, two per byte.
 */
using System.Text;
using System.Security.Cryptography;

namespace Galrotro.MisaliaApi {
    internal class Crypto {
   
        static internal string HashMeMD5(string data) {
            
            MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
            byte[] by = Encoding.UTF8.GetBytes(data);
            by = md5Hasher.ComputeHash(by);

            StringBuilder sb = new StringBuilder(by.Length * 2);
            foreach (byte b in by)
                sb.Append(b.ToString("x2")); 
                return sb.ToString();
        }
    }
}
