/*
 * Decrypts one 8-byte Triple DES block in CBC mode with no padding and returns it as ASCII text
 * cut at the first zero byte.
 */
using System;
using System.Text;

namespace Quickstartsdk.Level2
{
	internal static class Security
	{
		public static string Decrypt(byte[] CypherText, byte[] initKey,
			byte[] secretKey)
		{
			try
			{
				System.Security.Cryptography.TripleDESCryptoServiceProvider provider =
					new System.Security.Cryptography.TripleDESCryptoServiceProvider();
				provider.IV = initKey;
				provider.Key = secretKey;
				provider.Mode = System.Security.Cryptography.CipherMode.CBC;
				provider.Padding =
					System.Security.Cryptography.PaddingMode.None;
				System.Security.Cryptography.ICryptoTransform cryptoTransform =
					provider.CreateDecryptor();
				// Only bytes 0 to 7 of CypherText are used. A shorter array, or a key or IV of the
				// wrong size, throws, and every exception gives null.
				byte[] text = cryptoTransform.TransformFinalBlock(CypherText,
					0, 8);
				ASCIIEncoding ascii = new ASCIIEncoding();
				// index stops at the first zero byte, or reaches 8 if there is none. For example,
				// bytes 'h', 'i', 0 give "hi".
				int index = 0;
				foreach (byte value in text)
				{
					if (value == 0)
						break;
					index++;
				}
				string helloString = ascii.GetString(text).
					Substring(0, index);
				return helloString;
			}
			catch (Exception ex)
			{
				return null;
			}
		}
	}
}
