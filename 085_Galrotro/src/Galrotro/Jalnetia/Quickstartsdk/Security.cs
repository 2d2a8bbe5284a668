/*
 * Decrypts one 8-byte Triple DES block in CBC mode without padding. It returns the ASCII text up
 * to the first zero byte, or null if anything throws.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Galrotro.Jalnetia.Quickstartsdk
{
    internal static class Security
    {       
        public static string Decrypt(byte[] CypherText,byte[] initKey, byte[] secretKey)
        {
            try
            {
                TripleDESCryptoServiceProvider tDes = new TripleDESCryptoServiceProvider();
                tDes.Key = secretKey;
                tDes.IV = initKey;
                tDes.Mode = CipherMode.CBC;
                tDes.Padding = PaddingMode.None;

                ICryptoTransform cTransform = tDes.CreateDecryptor();
                // Only the first 8 bytes of CypherText are used. Fewer bytes, or a key or IV of
                // the wrong size, throw and give null.
                byte[] resultArray = cTransform.TransformFinalBlock(CypherText, 0, 8);

                ASCIIEncoding converter = new ASCIIEncoding();

                // Counts the bytes before the first zero. Example: 'a', 'b', 0 gives "ab", while a
                // block with no zero keeps all 8 characters.
                int i = 0;
                foreach (byte b in resultArray)
                {
                    if (b == 0)
                    {
                        break;
                    }
                    i++;
                }

                string result = converter.GetString(resultArray).Substring(0, i);

                return result;
            }
            catch (Exception)
            {

                return null;
            }
        }
    }
}
