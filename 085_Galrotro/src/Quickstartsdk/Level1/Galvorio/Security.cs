/*
 * Turns a hex-encoded token into plain text. DecryptSecurityToken parses two 16-character hex
 * halves into 8-byte arrays, pads the ASCII key to 24 bytes and hands all three to Decrypt.
 * Decrypt runs one Triple DES CBC block and cuts the result at its first zero byte. Any failure
 * yields null.
 */
namespace Quickstartsdk.Level1.Galvorio
{
    using System;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;

    using CommonObjects.Level0;

    internal static class Security
    {
        internal static string DecryptSecurityToken(string encryptedSecurityToken, string privateKey)
        {
            try
            {
                #region Split encryptedSecurityToken into EncryptedPassword and InitKey
                // Characters beyond the first 32 are ignored. A token shorter than 32 characters
                // makes Substring throw, and the catch turns that into null.
                string encryptedPassword = encryptedSecurityToken.Substring(0, 16);
                string initKey = encryptedSecurityToken.Substring(16, 16);
                #endregion
                #region Convert to byte arrays
                ASCIIEncoding ascii = new ASCIIEncoding();
                byte[] inputBytes = ConvertToByteArray(encryptedPassword, 8);
                byte[] initBytes = ConvertToByteArray(initKey, 8);
                byte[] privateKeyBytes = ascii.GetBytes(privateKey);
                byte[] paddedKey = FillArray(privateKeyBytes);
                #endregion
                #region Decrypt
                string decryptedText = Decrypt(initBytes, inputBytes, paddedKey);
                return decryptedText;
                #endregion
            }
            catch (Exception ex)
            {
                Logger.LogError(ex.ToString());
                return null;
            }
        }

        /// <summary>
        /// The loop always reads 16 characters as eight hex pairs, filling bytes 0 to 7; for
        /// example, "0aff" begins with 0x0A, 0xFF. A non-hex pair throws FormatException.
        /// </summary>
        private static byte[] ConvertToByteArray(string str, int length)
        {
            byte[] bytes = new byte[length];
            int index = 0;
            for (int i = 0; i < 16; i += 2)
            {
                string hexString = str.Substring(i, 2);
                byte b = byte.Parse(hexString, NumberStyles.HexNumber);
                bytes[index] = b;
                index++;
            }
            return bytes;
        }

        /// <summary>
        /// Copies the key bytes to the front of a zeroed 24-byte array, the Triple DES key size. A
        /// key longer than 24 bytes throws IndexOutOfRangeException.
        /// </summary>
        private static byte[] FillArray(byte[] inputArray)
        {
            byte[] paddedArray = new byte[24];
            for (int i = 0; i < inputArray.Length; i++)
            {
                paddedArray[i] = inputArray[i];
            }
            return paddedArray;
        }

        private static string Decrypt(byte[] cypherText, byte[] initKey, byte[] secretKey)
        {
            try
            {
                TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider();
                tdes.Key = secretKey;
                tdes.IV = initKey;
                tdes.Mode = CipherMode.CBC;
                tdes.Padding = PaddingMode.None;
                ICryptoTransform cTransform = tdes.CreateDecryptor();
                // Only the first 8 bytes, one cipher block, are decrypted. With no padding mode,
                // any trailing zeros remain and are stripped below.
                byte[] resultArray = cTransform.TransformFinalBlock(cypherText, 0, 8);
                cTransform.Dispose();
                tdes.Dispose();
                #region Remove 0 values at end of array
                ASCIIEncoding ascii = new ASCIIEncoding();
                int arrLength = 0;
                // Counts bytes up to the first zero: decrypted bytes 'a', 'b', 0 give length 2 and
                // the string "ab". With no zero byte, all 8 characters are kept, and bytes above
                // 127 decode as '?'.
                foreach (byte b in resultArray)
                {
                    if (b == 0)
                    {
                        break;
                    }
                    arrLength++;
                }
                string newString = ascii.GetString(resultArray).Substring(0, arrLength);
                #endregion
                return newString;
            }
            catch (Exception)
            {
                // Any cryptographic error, such as a key or IV of the wrong size, is swallowed and
                // returned as null.
                return null;
            }
        }
    }
}
