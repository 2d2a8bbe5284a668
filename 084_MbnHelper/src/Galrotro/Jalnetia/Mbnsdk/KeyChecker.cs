/*
 * Checks a key string by recomputing a SHA-1 digest over parts of the key and a machine id read
 * from a file. A null key throws ArgumentNullException; a short or mismatching key throws
 * ArgumentException. The length check in CheckKey runs first because DecryptAndValidate needs 62
 * characters for its substrings.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;
    using System.Text;
    using System.IO;
    using System.Security.Cryptography;
    internal static class KeyChecker
    {
        internal static void CheckKey(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");

            if (key.Length < 62)
                throw new ArgumentException(string.Format("key ({0}) is shorter than minimum length ({1})", key, 62));

            if (!DecryptAndValidate(key))
                throw new ArgumentException(string.Format("key ({0}) is wrong", key));
        }

        /// <summary>
        /// Characters 0–5 must equal a fixed literal prefix, and 6–21 are a 16-character part.
        /// Characters 22–61 must equal the lowercase hex SHA-1 of the prefix, the machine id, that
        /// part and a fixed suffix; anything past 62 is ignored.
        /// </summary>
        private static bool DecryptAndValidate(string key)
        {
            string prefix = key.Substring(0, 6);
            string mcid = key.Substring(6, 16);

            ASCIIEncoding encoder = new ASCIIEncoding();
            byte[] hashBytes;
            string hashAscii;
            byte[] hashDataOriginal;
            
            // sha-1 hash
            using (SHA1CryptoServiceProvider sha1CSP = new SHA1CryptoServiceProvider())
            {
                hashBytes = encoder.GetBytes(prefix + MobileConnectId() + mcid + "Galrotro");
                hashDataOriginal = sha1CSP.ComputeHash(hashBytes);
                sha1CSP.Clear();
            }


            hashAscii = Byte2Hex(hashDataOriginal);

            return (hashAscii == key.Substring(22, 40)) && (prefix == "Vomoba");
        }

        /// <summary>
        /// Any failure, such as a missing file or a first line under 36 characters, yields a fixed
        /// 36-character fallback, so the hash is still computed.
        /// </summary>
        private static string MobileConnectId()
        {
            try
            {
                string MCID;

                using (StreamReader sr = File.OpenText(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Galrotro\\MobileConnectId.txt"))
                {
                    string readString = sr.ReadLine();
                    MCID = readString.Substring(0, 36);
                }
                return MCID;
            }
            catch
            {
                return "UNIDENTIFIEDUNIDENTIFIEDUNIDENTIFIED";
            }
        }
        private static string Byte2Hex(byte[] bin)
        {
            StringBuilder sb = new StringBuilder(bin.Length * 2);

            foreach (byte b in bin)
            {
                // Writes two lowercase digits per byte, so a 20-byte SHA-1 gives 40 characters and
                // uppercase hex in a key never matches.
                sb.AppendFormat("{0:x2}", b);
            }

            return sb.ToString();
        }
    }

}
