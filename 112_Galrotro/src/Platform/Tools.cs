/*
 * Static helpers used across the program. They cover XML serialization of objects to and from
 * files, phone number checks and conversions, small string fixes, hashing, finding, restoring and
 * killing processes by name, a caller and user summary, and true/false parsing. Serialization
 * failures are logged through EnvironmentData.BaseLogger or a Tracer and rethrown as
 * ApplicationException carrying only the message. LoadXmlDocument is the shared reader: it passes
 * text without an XML declaration to the native Dec routine. Both the XmlSerializer-based
 * Deserialize and Serialize with its encrypt flag use it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.Base.Win32;
using Galrotro.LogEngine;
using FileMode = System.IO.FileMode;

namespace Galrotro.Platform
{
	public static class Tools
	{
        static Tools()
        {
        }

        /// <summary>
        /// Native routine with Unicode string marshalling; LoadXmlDocument is its only caller here.
        /// </summary>
        [DllImport("Galrotro.XorEncryptDecrypt.dll", EntryPoint = "Dec", CharSet=CharSet.Unicode)]
        private extern static bool Dec(string data, int datalen, string result);

		/// <summary>
		/// The target only supplies the type. The result is a new instance, so callers must use the
		/// return value. A missing file is logged and thrown as ApplicationException.
		/// </summary>
		public static object Deserialize(string filename, object target)
		{
			if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
			if (target == null) throw new ArgumentNullException("target");

			XmlReader xmlReader = null;
			if (File.Exists(filename))
			{
				Type xmlType = target.GetType();
				try
				{
					FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
					xmlReader = new XmlTextReader(fileStream) { XmlResolver = null };

					XmlSerializer serializer = new XmlSerializer(xmlType);
					target = serializer.Deserialize(xmlReader);
					EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "Deserialize: " + new FileInfo(filename).Name + " OK!");
					return target;
				}
				catch (Exception e)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "Deserialize: " + filename);
					// The original exception is logged with its stack trace, but only its message
					// goes into the ApplicationException.
					throw new ApplicationException("Error when deserialize " + filename + ": " + e.Message);
				}
				finally
				{
					if (xmlReader != null)
					{
						xmlReader.Close();
					}
				}
			}
			else
			{
				string s = "Deserialize: the " + filename + " does not exist!";
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, s);
				throw new ApplicationException(s);
			}
		}

		public static void Serialize(string filename, object source)
		{
			// The argument checks sit inside the try, so even a null filename or source surfaces
			// as an ApplicationException, logged through the Tracer.
			Tracer t = new Tracer(filename);
			TextWriter textWriter = null;
			try
			{
				if (string.IsNullOrEmpty(filename)) throw new ArgumentNullException("filename");
				if (source == null) throw new ArgumentNullException("source");

				Type xmlType = source.GetType();
				XmlSerializer serializer = new XmlSerializer(xmlType);
				textWriter = new StreamWriter(filename);
				serializer.Serialize(textWriter, source);
			}
			catch (Exception e)
			{
				t.WriteErrorLine(e.ToString());
				throw new ApplicationException("Error when serialize " + filename + ": " + e.Message);
			}
			finally
			{
				if (textWriter != null)
				{
					textWriter.Close();
					textWriter.Dispose();
				}

				t.Dispose();
			}
		}

		/// <summary>
		/// Unlike the first overload, this one reads the file through LoadXmlDocument, so text
		/// without a declaration is decoded first. With mustFileExist false, a missing or
		/// unreadable file is only logged, and the caller's target comes back untouched, which lets
		/// it carry default values.
		/// </summary>
		public static object Deserialize(string fileName, XmlSerializer ser, object target, bool mustFileExist)
		{
			if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
			if (ser == null) throw new ArgumentNullException("ser");
			if (target == null) throw new ArgumentNullException("target");

			XmlReader xmlReader = null;
			String fileXml = null;
			if (File.Exists(fileName))
			{
				try
				{
					fileXml = LoadXmlDocument(fileName);
					xmlReader = new XmlTextReader(fileXml, XmlNodeType.Document, null) { XmlResolver = null };
					target = ser.Deserialize(xmlReader);
					EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "Deserialize: " + new FileInfo(fileName).Name + " OK!");
					return target;
				}
				catch (Exception e)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "Deserialize: " + fileName);
					if (mustFileExist)
					{
						throw new ApplicationException("Error when deserialize " + fileName + ": " + e.Message);
					}
					else
					{
						// target still holds the caller's object, because the assignment from
						// Deserialize never completed.
						return target;
					}
				}
				finally
				{
					if (xmlReader != null)
					{
						xmlReader.Close();
						xmlReader = null;
					}
				}
			}
			else
			{
				string s = "Deserialize: the " + fileName + " does not exist!";
				if (mustFileExist)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Error, s);
					throw new ApplicationException(s);
				}
				else
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Warning, s);
					return target;
				}
			}
		}

		public static void Serialize(string fileName, XmlSerializer ser, object source)
		{
			Serialize(fileName, ser, source, false);
		}

		/// <summary>
		/// With encrypt false this is a plain XML write. With encrypt true, the writer is closed
		/// first so all the text is on disk. The file is then read back through LoadXmlDocument and
		/// rewritten by EncryptAndSaveXmlDocument.
		/// </summary>
		public static void Serialize(string fileName, XmlSerializer ser, object source, bool encrypt)
		{
			if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException("fileName");
			if (source == null) throw new ArgumentNullException("source");
			if (ser == null) throw new ArgumentNullException("ser");

			TextWriter textWriter = null;
			try
			{
				textWriter = new StreamWriter(fileName);
				ser.Serialize(textWriter, source);
				if (encrypt)
				{
					textWriter.Close();
					textWriter.Dispose();
					// Setting the writer to null keeps the finally block from closing it a second
					// time.
					textWriter = null;
					string doc = LoadXmlDocument(fileName);
					EncryptAndSaveXmlDocument(doc, fileName);
				}
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "Serialize: " + fileName);
				throw new ApplicationException("Error when serialize " + fileName + ": " + e.Message);
			}
			finally
			{
				if (textWriter != null)
				{
					textWriter.Close();
					textWriter.Dispose();
				}
			}
		}

		/// <summary>
		/// Any parse failure throws ApplicationException, and both the message and the log entry
		/// include the whole XML text.
		/// </summary>
		public static object XmlString2Object(Type objectType, string xml)
		{
			object target = null;
			try
			{
				var ser = new XmlSerializer(objectType);
				target = ser.Deserialize(new StringReader(xml));
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "Serialize: " + xml);
				throw new ApplicationException("Error when serialize " + xml + ": " + e.Message);
			}
			return target;
		}

		public static string LoadXmlDocument(string fileName)
		{
			var encoding = new UTF8Encoding();
			var doc = File.ReadAllText(fileName, encoding);
			// Only text that starts exactly with this declaration counts as plain XML. ReadAllText
			// drops a byte order mark, but leading whitespace or single-quoted attributes send the
			// text to Dec.
			if (!doc.StartsWith("<?xml version=\""))
			{
				// Not started with xml declaration => it's an encrypted file
				// So we decrypt it
				var decInput = new char[doc.Length / 4];
				var decOutput = new string(decInput);
				bool resultEncryption = Dec(doc, doc.Length, decOutput);
				if (resultEncryption == false)
				{
					decOutput = string.Empty;
					throw new ApplicationException("Error during decryption of file: " + fileName);
				}

				return decOutput;
			}

			return doc;
		}

		/// <summary>
		/// Writes the text as UTF-8 without a byte order mark and replaces any existing content;
		/// LoadXmlDocument reads this form back.
		/// </summary>
		public static void EncryptAndSaveXmlDocument(string xmlDoc, string fileName)
		{
			var encoding = new UTF8Encoding();
			File.WriteAllText(fileName, xmlDoc, encoding);
		}

		/// <summary>
		/// Any failure, including a null document, becomes an ApplicationException without the
		/// original exception attached.
		/// </summary>
		public static void EncryptAndSaveXmlDocument(XmlDocument doc, string fileName)
		{
			try
			{
				var outerXml = doc.OuterXml;
				EncryptAndSaveXmlDocument(outerXml, fileName);
			}
			catch (Exception)
			{
				throw new ApplicationException("Error during encryption of file: " + fileName);
			}
		}

		/// <summary>
		/// Returns the name unchanged for an existing non-empty file and an empty string otherwise,
		/// so callers can test the result with IsNullOrEmpty.
		/// </summary>
		public static string CheckEmptyFile(string fn)
		{
			if (IsEmptyFile(fn))
			{
				fn = string.Empty;
			}
			return fn;
		}

		public static bool IsEmptyFile(string fn)
		{
			if (string.IsNullOrEmpty(fn)) return true;
			FileInfo fi = new FileInfo(fn);
			if (!fi.Exists || fi.Length == 0) return true;
			return false;
		}

		/// <summary>
		/// Input that does not start with either scheme constant gets the http constant put in
		/// front before the Uri check. Any exception, including one from null input, yields false.
		/// </summary>
		public static bool CheckURL(string v)
		{
			try
			{
				string uriStr;
				if (v.StartsWith(CommonStrings.HttpsUriScheme) || v.StartsWith(CommonStrings.HttpUriScheme))
				{
					uriStr = v;
				}
				else
				{
					uriStr = CommonStrings.HttpUriScheme + v;
				}
				new Uri(uriStr);
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Needs at least three characters, each a digit, space, parenthesis or plus sign, and a
		/// plus is accepted in any position. For example, "+49 (30) 1" passes, while "12" and
		/// "12-3" fail.
		/// </summary>
		public static bool CheckPhoneNumber(string v)
		{
			int l = v.Length;
			if (l < 3) return false;

			for (short i = 0; i < l; i++)
			{
				if (v[i] < '0' || v[i] > '9')
				{
					if (v[i] == '+' && i == 0)
					{
					}
					else if (v[i] == ' ' || v[i] == '(' || v[i] == ')' || v[i] == '+')
					{
					}
					else return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Checks the values in the phone string. Only characters 0-9, '*', '#' and '+' are copied to output string.
		/// All other chars are ignored.
		/// </summary>
		/// <param name="phone">string to normalize</param>
		/// <returns>output string</returns>
		public static string GetNormalizedPhoneNumber(string phone)
		{
			// Trims, then keeps only digits, '*', '#' and '+' in any position: " +49 (30) 12*3# "
			// becomes "+493012*3#". A result of only "+" becomes empty.
			phone = phone.Trim();
			char[] ca = phone.ToCharArray();
			String tmp = string.Empty;
			for (int i = 0; i < phone.Length; i++)
			{
				if (ca[i] >= '0' && ca[i] <= '9')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '*')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '#')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '+')
				{
					tmp += ca[i];
				}
			}
			if (tmp == "+") tmp = string.Empty;
			return tmp;
		}

		/// <summary>
		/// Checks the values in the phone string. Only characters 0-9, '*', '#' and '+' (at the beginning) are copied to 
		/// output string. All other chars are ignored.
		/// <para>
		/// If string is changed or if it's not valid then isValid = false.
		/// </para>
		/// </summary>
		/// <param name="phone">string to normalize</param>
		/// <param name="isValid"></param>
		/// <returns>output string</returns>
		public static string GetNormalizedPhoneNumber(string phone, out bool isValid)
		{
			// A plus is kept only as the first character after trimming. A later plus, or any
			// character other than a digit, '*', '#' or space, sets isValid false. "+49 30" gives
			// "+4930" and stays valid, while "+49-30" gives "+4930" with isValid false.
			isValid = true;
			phone = phone.Trim();
			char[] ca = phone.ToCharArray();
			String tmp = string.Empty;
			for (int i = 0; i < phone.Length; i++)
			{
				if (ca[i] >= '0' && ca[i] <= '9')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '*')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '#')
				{
					tmp += ca[i];
				}
				else if (ca[i] == '+')
				{
					if (i == 0)
					{
						tmp += ca[i];
					}
					else
					{
						isValid = false;
					}
				}
				else if (ca[i] == ' ')
				{
					// nothing to do
				}
				else
				{
					isValid = false;
				}
			}
			if (tmp == "+")
			{
				tmp = string.Empty;
				isValid = false;
			}
			return tmp;
		}

		/// <summary>
		/// With phonePrefix "+49" and trunkPrefix "0", the inputs "+4930", "030", "4930" and "30"
		/// all give "+4930". The trunk branch runs only when trunkPrefix is exactly "0". Once the
		/// first two tests fail, phonePrefix needs at least one character for Substring(1).
		/// </summary>
		public static string GetInternationalPhoneNumber(string phone, string phonePrefix, string trunkPrefix)
		{
			string pr = string.Empty;
			if (phone.StartsWith("+"))
			{
				pr = phone;
			}
			else if (phone.StartsWith(trunkPrefix) && trunkPrefix == "0")
			{
				pr = phonePrefix + phone.Substring(trunkPrefix.Length);
			}
			else if (phone.StartsWith(phonePrefix.Substring(1)))
			{
				pr = "+" + phone;
			}
			else
			{
				pr = phonePrefix + phone;
			}
			return pr;
		}

		/// <summary>
		/// With phonePrefix "+49" and trunkPrefix "0", both "+4930" and "4930" become "030", and
		/// any other input is returned unchanged. phonePrefix needs at least one character.
		/// </summary>
		public static string GetNationalPhoneNumber(string phone, string phonePrefix, string trunkPrefix)
		{
			string pr = string.Empty;
			if (phone.StartsWith(phonePrefix))
			{
				pr = trunkPrefix + phone.Substring(phonePrefix.Length);
			}
			else if (phone.StartsWith(phonePrefix.Substring(1)))
			{
				pr = trunkPrefix + phone.Substring(phonePrefix.Length - 1);
			}
			else
			{
				pr = phone;
			}
			return pr;
		}

		public static string EnsureEndsWith(string s, string endsWith)
		{
			if (!s.EndsWith(endsWith, StringComparison.Ordinal))
			{
				s += endsWith;
			}
			return s;
		}
		
		/// <summary>
		/// Removes at most one ordinal occurrence from the end: "a//" with "/" gives "a/".
		/// </summary>
		public static string EnsureNotEndsWith(string s, string endsWith)
		{
			if (s.EndsWith(endsWith, StringComparison.Ordinal))
			{
				s = s.Substring(0, s.Length - endsWith.Length);
			}
			return s;
		}

		/// <summary>
		/// Only the platform newline sequence is replaced, so on Windows "\r\n" becomes "\n" while
		/// a lone "\r" stays.
		/// </summary>
		public static string ReplaceNewLines(string s)
		{
			return s.Replace(Environment.NewLine, "\n");
		}

		/// <summary>
		/// Replaces each invalid character with the space
		/// </summary>
		/// <param name="s"></param>
		/// <returns></returns>
		public static string IgnoreInvalidChars(string s)
		{
			// Keeps printable ASCII 32 to 126. Every other character, including tab and non-ASCII
			// letters, becomes one space, so the length is unchanged.
			char[] ca = s.ToCharArray();
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (ca[i] < 32 || ca[i] > 126)
				{
					sb.Append(' ');
				}
				else
				{
					sb.Append(ca[i]);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// CR, LF and tab each become a space, so "a\r\nb" gives "a" and "b" separated by two
		/// spaces.
		/// </summary>
		public static string IgnoreWhiteSpaces(string s)
		{
			char[] ca = s.ToCharArray();
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++)
			{
				if (ca[i] == '\n' || ca[i] == '\r' || ca[i] == '\t')
				{
					sb.Append(' ');
				}
				else
				{
					sb.Append(ca[i]);
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Inner apostrophes become backticks. DequoteApo turns all backticks back into
		/// apostrophes, including any in the original text, and keeps the outer quotes.
		/// </summary>
		public static string QuoteApo(string s)
		{
			return ("'" + s.Replace("'", "`") + "'");
		}

		public static string DequoteApo(string s)
		{
			return s.Replace("`", "'");
		}

		/// <summary>
		/// GetHash
		/// </summary>
		/// <param name="s">pass phrase</param>
		/// <returns>hashed password</returns>
		public static string GetHash(string s)
		{
			// Null or empty input gives an empty string; otherwise the UTF-16 bytes of the text
			// are passed to MisaliaHash.
			if (string.IsNullOrEmpty(s)) return string.Empty;
			UnicodeEncoding encoding = new UnicodeEncoding();
			byte[] buffer = encoding.GetBytes(s);
			MisaliaHash vh = new MisaliaHash();
			return vh.ComputeHash(buffer);
		}

		/// <summary>
		/// Computes SHA-1 over the UTF-16 little-endian bytes and returns 40 uppercase hex digits
		/// without dashes. Null or empty input gives an empty string.
		/// </summary>
		public static string GetFipsHash(string s)
		{
			if (string.IsNullOrEmpty(s)) return string.Empty;
			UnicodeEncoding encoding = new UnicodeEncoding();
			byte[] buffer = encoding.GetBytes(s);
			byte[] rgbHash;

			using (var sha = new System.Security.Cryptography.SHA1CryptoServiceProvider())
			{
				rgbHash = sha.ComputeHash(buffer);
			}

			return BitConverter.ToString(rgbHash).Replace("-", String.Empty);
		}

		/// <summary>
		/// Restore or show an already running program. Get all processes with given name and 
		/// can be used when we have only the assemblyName and no path for the program to restore.
		/// </summary>
		/// <param name="assemblyFileName">programe name</param>
		/// <returns>success</returns>
		public static bool RestoreProgram(string assemblyFileName)
		{
			// Collects the other processes with this name, skipping the current process and any
			// whose Id cannot be read. It restores only when exactly one is found.
			var processList = new System.Collections.Generic.List<Process>();
			var processes = Process.GetProcessesByName(assemblyFileName);
			foreach (var process in processes)
			{
				try
				{
					if (process.Id != Process.GetCurrentProcess().Id)
					{
						processList.Add(process);
					}
				}
				catch { }
			}
			switch (processList.Count)
			{
				case 0:
					EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "RestoreProgram: " + assemblyFileName + " not found!");
					return false;
				case 1:
					return RestoreProgram(processList[0], string.Empty);
				default:
					EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "RestoreProgram: " + assemblyFileName + " multiple instances!");
					return false;
			}
		}

		/// <summary>
		/// Restore or show an already running program.
		/// </summary>
		/// <param name="process">a process that you already found</param>
		/// <param name="programPath">program name only used for logging and can be string.Empty</param>
		/// <returns>success</returns>
		public static bool RestoreProgram(Process process, string programPath)
		{
			// Waits up to 300 ms for input idle and refreshes the process so MainWindowHandle is
			// current; failures there are only logged. A process without a main window counts as
			// success. A minimized window is opened first, and failure there returns false, while
			// a failed foreground switch is only logged.
			EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "RestoreProgram: " + process.Id);
			try
			{
				process.Refresh();
				process.WaitForInputIdle(300);
				process.Refresh();
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, "RestoreProgram");
			}

			IntPtr hw = process.MainWindowHandle;
			if (hw == IntPtr.Zero)
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "RestoreProgram: " + programPath + " no main window");
				return true;
			}

			bool rc;
			if (User32Dll.CliIsIconic(hw))
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "RestoreProgram: OpenIcon " + hw);
				rc = User32Dll.CliOpenIcon(hw);
				if (rc == false)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "RestoreProgram OpenIcon: " + programPath);
					return false;
				}
			}
			{
				const int WmSyscommand = 0x0112;
				const int WmSyscommandRestore = 61728;      // 0x0000F120
				User32Dll.CliSendMessageW(hw, WmSyscommand, new IntPtr(WmSyscommandRestore), IntPtr.Zero);
				rc = User32Dll.CliSetForegroundWindow(hw);
				if (rc == false)
				{
					EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "RestoreProgram: SetForegroundWindow " + programPath + " RC=" + rc);
				}
			}
			return true;
		}

		/// <summary>
		/// The current process counts too, so a program looking for its own name always finds
		/// itself.
		/// </summary>
		public static bool IsRunning(string programname)
		{
			Process[] processes = Process.GetProcessesByName(programname);
			if (processes == null || processes.Length == 0)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Kill all programs with a given name (without .exe). If multiple instances of the program are active all 
		/// instances are killed. This function is used by the backend during uninstallation of an application.
		/// </summary>
		/// <param name="programname">name of the program (without .exe)</param>
		public static void KillProgram(string programname)
		{
			// Each pass re-queries and kills only the first match, then waits for it to exit. The
			// loop ends when no match is left, when the first match is this process, or when a
			// kill throws.
			bool foundAndKilled = false;
			int currentProcessId = Process.GetCurrentProcess().Id;
			do
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Info, "Look for {0}", programname);
				foundAndKilled = false;
				string txt = string.Empty;
				Process[] processes = Process.GetProcessesByName(programname);
				if (processes != null && processes.Length > 0)
				{
					try
					{
						Process p = processes[0];
						if (p.Id == currentProcessId)
						{
							return;
						}
						foundAndKilled = true;
						txt = string.Format("Kill '{0}' with Id='{1}'", programname, p.Id);
						EnvironmentData.BaseLogger.Log(TraceLevel.Info, txt);
						p.Kill();
						p.WaitForExit();
						EnvironmentData.BaseLogger.Log(TraceLevel.Info, programname + " has been killed.");
					}
					catch (Exception e)
					{
						EnvironmentData.BaseLogger.Log(TraceLevel.Error, e, txt);
						foundAndKilled = false;
					}
				}
			} while (foundAndKilled);
		}


		/// <summary>
		/// Builds a multi-line text with the time, id, process and thread ids, executable path,
		/// user and identity details, the held built-in roles and the session id. Any failure
		/// returns a single error line instead.
		/// </summary>
		public static string CallerInfo(string id)
		{
			var currentProcess = Process.GetCurrentProcess();
			var fmt = "{0}   {1}   PID={2}   TID={3}\r\nCalled from=   {4}";
			var fmt2 = "\r\nUserDomainName={0}\r\nUserName=      {1}\r\nUser=          {2}\r\nOwner=         {3}; \r\nAuthent-Type=  {4}, \r\nImpersonation= {5}\r\nRoles=         {6}\r\nSessionId=     {7}\r\n";
			try
			{
				fmt = string.Format(fmt, Logger.FormatHHmmssfff(DateTime.Now), id, currentProcess.Id.ToString("D4"), Kernel32Dll.CliGetCurrentThreadId().ToString("D4"), currentProcess.MainModule.FileName);

				string rollen = string.Empty;
				var aDomain = System.Threading.Thread.GetDomain();
				// This policy makes CurrentPrincipal a WindowsPrincipal, which the cast below
				// requires; it applies to the whole app domain.
				aDomain.SetPrincipalPolicy(System.Security.Principal.PrincipalPolicy.WindowsPrincipal);
				var aPrincipal = (System.Security.Principal.WindowsPrincipal)System.Threading.Thread.CurrentPrincipal;
				var names = Enum.GetValues(typeof(System.Security.Principal.WindowsBuiltInRole));
				foreach (var name in names)
				{
					try
					{
						if (aPrincipal.IsInRole((System.Security.Principal.WindowsBuiltInRole)name))
						{
							object o = rollen;
							rollen = string.Concat(o, name, " ");
						}
					}
					catch
					{
						// A failing role check replaces the list gathered so far with this
						// message, and any later roles are appended after it.
						rollen = string.Format("{0}: Could not obtain role.", name);
					}
				}
				System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent();
				fmt2 = string.Format(fmt2, Environment.UserDomainName, Environment.UserName, wi.User, wi.Owner, wi.AuthenticationType, wi.ImpersonationLevel, rollen, Process.GetCurrentProcess().SessionId.ToString());
				return fmt + fmt2;
			}
			catch (Exception e)
			{
				return string.Format("Error in UserInfo-2: {0}", e.Message);
			}
		}

		/// <summary>
		/// Calls to this method are compiled only where DEBUG_SERVICE is defined at the call site.
		/// </summary>
		[Conditional("DEBUG_SERVICE")]
		public static void DebugMode()
		{
			Debugger.Break();
		}

		/// <summary>
		/// Matches "true" or "false" regardless of case. Null, empty or other text such as "yes"
		/// gives defaultValue.
		/// </summary>
		public static bool TrueFalse(string value, bool defaultValue)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (value.Equals("TRUE", StringComparison.OrdinalIgnoreCase)) return true;
				if (value.Equals("FALSE", StringComparison.OrdinalIgnoreCase)) return false;
			}
			return defaultValue;
		}

		/// <summary>
		/// IsTrue and IsFalse are not opposites: text that is neither word makes both return false.
		/// </summary>
		public static bool IsTrue(string value)
		{
			if (!string.IsNullOrEmpty(value) && value.Equals("TRUE", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		public static bool IsFalse(string value)
		{
			if (!string.IsNullOrEmpty(value) && value.Equals("FALSE", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}
	}
}
