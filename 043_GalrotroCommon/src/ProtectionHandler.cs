using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Galrotro.Common
{
	/// <summary>
	/// Protects stored secrets (PIN, passwords, locking code) with the Windows data
	/// protection API. The protected form is the list of the protected bytes, each written
	/// as a decimal number followed by ';' (as the product ID file holds its protection).
	/// </summary>
	public static class ProtectionHandler
	{
		#region Membermethods
		/// <summary>
		/// True when value is in the protected form: byte values, each followed by ';'.
		/// </summary>
		/// <param name="value">stored value</param>
		public static bool IsEncrypted(string value)
		{
			return ToBytes(value) != null;
		}

		/// <summary>
		/// Protects value for the current user; null is returned as it is.
		/// </summary>
		/// <exception cref="CryptographicException">When the data protection fails.</exception>
		/// <param name="value">secret in plain text</param>
		/// <returns>the protected form</returns>
		public static string TryEncrypt(string value)
		{
			return TryEncrypt(value, true);
		}

		/// <summary>
		/// Gives back the plain text of a protected value; a value not in the protected form
		/// (as older versions stored it) is returned as it is.
		/// </summary>
		/// <exception cref="CryptographicException">When the value was protected by another
		/// user or machine, or is damaged.</exception>
		/// <param name="value">stored value</param>
		/// <returns>the secret in plain text</returns>
		public static string TryDecrypt(string value)
		{
			byte[] protectedBytes = ToBytes(value);
			if (protectedBytes == null)
			{
				return value;
			}

			// The scope is held in the protected bytes themselves.
			byte[] plain = ProtectedData.Unprotect(protectedBytes, null, DataProtectionScope.CurrentUser);
			return Encoding.UTF8.GetString(plain);
		}

		/// <summary>
		/// Writes value in the protected form to a file, for another process to read.
		/// </summary>
		/// <exception cref="CryptographicException">When the data protection fails.</exception>
		/// <param name="value">secret in plain text</param>
		/// <param name="currentUserOnly">true: only the current user can read it back; false:
		/// any account on this machine, e.g. the service</param>
		/// <param name="path">file to write; an existing file is overwritten</param>
		public static void TryEncryptToFile(string value, bool currentUserOnly, string path)
		{
			File.WriteAllText(path, TryEncrypt(value, currentUserOnly), Encoding.ASCII);
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Protects value for the current user or for this machine.
		/// </summary>
		private static string TryEncrypt(string value, bool currentUserOnly)
		{
			if (value == null)
			{
				return value;
			}

			byte[] protectedBytes = ProtectedData.Protect(
				Encoding.UTF8.GetBytes(value),
				null,
				currentUserOnly ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);

			StringBuilder builder = new StringBuilder(protectedBytes.Length * 4);
			foreach (byte b in protectedBytes)
			{
				builder.Append(b.ToString(CultureInfo.InvariantCulture)).Append(';');
			}

			return builder.ToString();
		}

		/// <summary>
		/// Reads the protected form back into its bytes; null when value is not in that form.
		/// </summary>
		private static byte[] ToBytes(string value)
		{
			if (string.IsNullOrEmpty(value) || !value.EndsWith(";", StringComparison.Ordinal))
			{
				return null;
			}

			string[] parts = value.Substring(0, value.Length - 1).Split(';');
			byte[] bytes = new byte[parts.Length];
			for (int i = 0; i < parts.Length; i++)
			{
				if (!byte.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out bytes[i]))
				{
					return null;
				}
			}

			return bytes;
		}
		#endregion
	}
}
