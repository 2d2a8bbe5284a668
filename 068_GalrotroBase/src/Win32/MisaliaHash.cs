using Galrotro.Base.Win32;

namespace Galrotro.Base.Win32
{
    /// <summary>
    /// Hashes values (pass phrases, identities for reporting) into text.
    /// </summary>
    public class MisaliaHash
    {
        /// <summary>
        /// Hash of the bytes as upper-case hex text (MD5).
        /// </summary>
        /// <param name="buffer">bytes to hash</param>
        /// <returns>the hash as hex text</returns>
        public string ComputeHash(byte[] buffer)
        {
            using (var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider())
            {
                return System.BitConverter.ToString(md5.ComputeHash(buffer)).Replace("-", string.Empty);
            }
        }
    }
}
