/*
 * Builds a key from 8 random bytes, written as 16 hex characters. A SHA-1 digest is taken over a
 * fixed prefix, a machine ID read from a file, that random hex and a fixed suffix. The key is the
 * prefix, the random hex and the digest hex.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;




namespace Galrotro.DeviceAccess.Jalnetia
{


	internal class KeyProvider
	{

        private SHA1CryptoServiceProvider sha1;
        private ASCIIEncoding encoding = new ASCIIEncoding();


		// constructors
		public KeyProvider() {}



		// class functions
		internal string GetKey()
		{

            byte[] randomBytes = new byte[8];
            var rndProvider = new RNGCryptoServiceProvider();
            rndProvider.GetBytes(randomBytes);
            String keypart1 = Byte2Hex(randomBytes);

            byte[] hashBytes;
			using ( sha1 = new SHA1CryptoServiceProvider() ) 
			{
                // SHA-1 gives 20 bytes, or 40 hex characters, so the key is 6 + 16 + 40 = 62
                // characters long.
                hashBytes = sha1.ComputeHash( encoding.GetBytes( "Vomoba" + MobileConnectId() + keypart1 + "Galrotro" ) );
			}

			string key = "Vomoba" + keypart1  + Byte2Hex( hashBytes );
			return key;

		}

        private static String MobileConnectId()
        {
            try
            {
                StreamReader a = File.OpenText(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) +
                    @"\Galrotro\MobileConnectId.txt");
                string uuid = a.ReadLine();
                a.Dispose();
                // The first 36 characters of the file's first line are used. A missing file, a
                // short line or a null line falls through to the catch, which returns a fixed
                // 36-character value.
                return uuid.Substring(0, 36);
            }
            catch
            {
                return "UNIDENTIFIEDUNIDENTIFIEDUNIDENTIFIED";
            }
        }

		private static string Byte2Hex( byte[] bin ) 
		{
			StringBuilder sb = new StringBuilder(bin.Length*2);
			foreach ( byte b in bin ) 
			{
				// "x2" writes each byte as two lowercase, zero-padded digits, for example 0x0A as
				// "0a".
				sb.Append( b.ToString("x2") );
			}
			return sb.ToString();
		}

	}
}
