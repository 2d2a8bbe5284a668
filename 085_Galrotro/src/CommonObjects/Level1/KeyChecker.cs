/*
 * Checks a key by recomputing a SHA-1 digest from the key's own prefix, a machine identifier read
 * from disk and a fixed suffix, then comparing the digest's hex text with the key's tail. CheckKey
 * throws for a null key, a short key or a mismatch. DecryptAndValidate splits and hashes the key,
 * MobileConnectId supplies the machine part, and Byte2Hex formats the digest.
 */
namespace CommonObjects.Level1
{
    using System;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;

    internal static class KeyChecker
    {
        /// <summary>
        /// A 6-character consumer id, a 16-character session id and 40 hex digits of a 20-byte
        /// SHA-1 digest make 62 characters. Anything past 62 is ignored.
        /// </summary>
        private const int MinimumKeyLength = 62;

        private const string ConsumerId = @"Vomoba";

        internal static void CheckKey(string key)
        {
            if (null == key)
            {
                throw new ArgumentNullException("key");
            }

            if (key.Length < MinimumKeyLength)
            {
                throw new ArgumentException(string.Format(@"key ({0}) is shorter than minimum length ({1})", key, MinimumKeyLength));
            }

            if (!DecryptAndValidate(key))
            {
                throw new ArgumentException(string.Format(@"key ({0}) is wrong", key));
            }
        }

        private static bool DecryptAndValidate(string key)
        {
            string consumerId = key.Substring(0, 6);
            string sessionId = key.Substring(6, 16);

            ASCIIEncoding AE = new ASCIIEncoding();
            SHA1CryptoServiceProvider SHA1 = new SHA1CryptoServiceProvider();
            byte[] hash = SHA1.ComputeHash(AE.GetBytes(consumerId + MobileConnectId() + sessionId + "Galrotro"));
            SHA1.Clear();
            // The comparison is case-sensitive and Byte2Hex emits lowercase, so a digest written
            // in uppercase fails. The prefix must also equal ConsumerId.
            return Byte2Hex(hash) == key.Substring(22, 40) && consumerId == ConsumerId;
        }

        private static string MobileConnectId()
        {
            try
            {
                StreamReader reader = File.OpenText(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData) + @"\Galrotro\MobileConnectId.txt");
                string id = reader.ReadLine();
                reader.Close();
                // A missing file, a null first line or one shorter than 36 characters all land in
                // the catch. Its 36-character fallback keeps the hashed input the same length.
                return id.Substring(0, 36);
            }
            catch
            {
                return @"UNIDENTIFIEDUNIDENTIFIEDUNIDENTIFIED";
            }
        }

        private static string Byte2Hex(byte[] bin)
        {
            StringBuilder sb = new StringBuilder(bin.Length * 2);

            foreach (byte b in bin)
            {
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }
    }
}
