/*
 * Resolves the UI culture at construction from a stored language setting, applies it to the
 * current thread, and then serves localized messages, language lists and help-file paths from the
 * matching per-culture folder. The constructor gets the setting through ReadCurrentLanguage and
 * turns it into an LCID. It then looks in the bin directory for a folder named after the culture,
 * or after a regional variant of its language, and falls back to SetDefaultCulture when any step
 * fails. All state is static, so every instance shares these fields and a later instance
 * overwrites them. ReadMessage relies on that state to choose between the localized and the
 * default Messages file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
	/// <summary>
	/// Provides language-centric information, such as the current culture, localized messages,
	/// the available languages and the paths of the help files.
	/// </summary>
	public class LanguageData : ILanguageData
	{
		#region Private fields

		/// <summary>
		/// Fallback setting used when the stored or shared value cannot be read or has the wrong
		/// form; it is parsed as a decimal LCID like any stored value.
		/// </summary>
		private const string DefaultLanguage = "2057";
		/// <summary>
		/// Sentinel value of currentLanguage that makes the constructor take the LCID of the OS
		/// culture.
		/// </summary>
		private const string UseSystemLanguageString = "UseSystemLanguage";
		private const string MessagesXML = "Messages.XML";
		private const string DefaultUICulture = "en";
		private const string DefaultCulture = "en-GB";

		/// <summary>
		/// Set by InitMessages on the first uncached ReadMessage; empty means the message paths are
		/// not resolved yet.
		/// </summary>
		private static string xmlMessagesFilename;
		private static string inBuiltMessagesFilename;
		private static string localizedDataDirectory;
		private static CultureInfo localizedCulture;
		/// <summary>
		/// True only when the localized path in the constructor completed; it decides which
		/// Messages file InitMessages picks.
		/// </summary>
		private static bool isLocalizedCulture;
		private static bool useLargerFont;
		/// <summary>
		/// Loaded lazily in ReadMessage and cleared in its finally block, so it never outlives one
		/// call.
		/// </summary>
		private static XmlDocument messagesXML;
		private static XmlDocument inbuiltXML;
		/// <summary>
		/// Holds decimal LCID text, UseSystemLanguageString, or whatever text the user registry
		/// held.
		/// </summary>
		private static string currentLanguage;

		private static IEnvironmentData evd;
		private static IFileSystemData fsd;
		private static IOperatingSystemData osd;
		private static IProductData prd;

		#endregion Private fields

		#region Ctor

		/// <summary>
		/// Ctor for the LanguageData object. Do not use this constructor directly, use the EnvironmentData
		/// object to access this object to ensure the settings are initialised.
		/// </summary>
		public LanguageData()
		{
			// The services are kept in static fields that every static helper below reads, so a
			// constructor must run before any of them.
			evd = EnvironmentData.GetInstance();
			fsd = evd.FileSystem;
			osd = evd.OperatingSystem;
			prd = evd.Product;

			localizedCulture = null; // release
			// Gives the directory a value before resolution; the success path and
			// SetDefaultCulture both replace it later.
			localizedDataDirectory = fsd.XmlDirectory;

			ReadCurrentLanguage();

			// CurrentLanguage is CultureInfo.LCID or "" or UseSystemLanguageString
			// if "" or UseSystemLanguageString => use SystemLanguage
			int lcid;
			// Only the exact sentinel text takes the OS LCID; any other value, including an empty
			// one, must parse as a decimal integer below.
			if (currentLanguage == UseSystemLanguageString)
			{
				lcid = osd.OsCultureInfo.LCID;
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Verbose,
					"OSCultureInfo=" + osd.OsCultureInfo.ToString() + ":" + osd.OsCultureInfo.LCID.ToString()
					+ ";CurrentLanguage=" + currentLanguage + "; CultureInfo from OS=" + lcid.ToString());

			}
			else
			{
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Verbose,
					"OSCultureInfo=" + osd.OsCultureInfo.ToString() + ":" + osd.OsCultureInfo.LCID.ToString()
					+ ";CurrentLanguage=" + currentLanguage);

				// CurrentLanguage has the right format?
				if (!int.TryParse(currentLanguage, out lcid))
				{
					EnvironmentData.BaseLogger.Log(
						TraceLevel.Error,
						"Invalid language:" + currentLanguage); 
					// lcid is 0 after a failed TryParse and is passed only for logging.
					SetDefaultCulture(lcid, currentLanguage);
					return;
				}
			}

			#region Check CultureInfo
			try
			{
				// The CultureInfo constructor throws for an LCID the platform does not know, which
				// leads to the default culture.
				localizedCulture = new CultureInfo(lcid);
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Error,
					e,
					"LCID=" + lcid.ToString());
				SetDefaultCulture(lcid, currentLanguage);
				return;
			}
			#endregion //Check CultureInfo

			// Returns the culture name, a regional name of the same language whose folder exists,
			// or empty; for example, without a "de-AT" folder the code "de" yields "de-DE" if that
			// folder exists.
			var languageDirName = CheckLanguageDirectories(localizedCulture.Name);
			if (string.IsNullOrEmpty(languageDirName))
			{
				SetDefaultCulture(lcid, currentLanguage);
				return;
			}

			// When a substitute folder was chosen, the culture is rebuilt from that folder name,
			// so the thread culture, the folder and the file names built from the culture name all
			// agree.
			if (localizedCulture.Name != languageDirName)
			{
				// use the alternat setting
				try
				{
					EnvironmentData.BaseLogger.Log(
						TraceLevel.Warning,
						"Localisation:" + localizedCulture.Name + " <> " + languageDirName);

					localizedCulture = new CultureInfo(languageDirName);
				}
				catch (Exception e)
				{
					EnvironmentData.BaseLogger.Log(
						TraceLevel.Error,
						e,
						"Can't create " + languageDirName);
					SetDefaultCulture(lcid, currentLanguage);
					return;
				}
			}

			try
			{
				Thread.CurrentThread.CurrentUICulture = localizedCulture;
				Thread.CurrentThread.CurrentCulture = localizedCulture;
				// The bin directory path, where the folder was found, is joined directly to the
				// folder name, so it must already end with a separator.
				localizedDataDirectory =fsd.BinDirectory + languageDirName;
				// The trailing separator is needed because file names such as "Messages_" and
				// "Languages_" are appended directly to this directory.
				localizedDataDirectory = Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);
				// Set only after every earlier step succeeded; every failure path goes through
				// SetDefaultCulture, which leaves it false.
				isLocalizedCulture = true;
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Error,
					e,
					"InitLocalisation: set CurrentThread");
				SetDefaultCulture(lcid, currentLanguage);
				return;
			}

			// Judged on the final culture, which may be the substitute taken from the folder name;
			// only the listed LCIDs turn the larger font on.
			switch (localizedCulture.LCID)
			{
				case 4:
				case 1028:
				case 2052:
				case 3073:
				case 3076:
				case 4100:
				case 5124:
				case 31748:
					useLargerFont = true;
					break;
				default:
					useLargerFont = false;
					break;
			}
		}

		public override string ToString()
		{
			// Any exception while building the text, for example a null culture, is returned as
			// text rather than thrown.
			try
			{
				return "LanguageData"
					+ " LocalizedCulture:" + localizedCulture.Name + "|" + localizedCulture.LCID.ToString()
					+ " IsLocalized=" + FormatHandler.TF(isLocalizedCulture)
					+ " CurrentLanguage=" + currentLanguage
					+ " UseLargerFont=" + FormatHandler.TF(useLargerFont)
					+ Environment.NewLine
					+ "- Dir=" + localizedDataDirectory;
			}
			catch (Exception e)
			{
				return "ToString-Error: " + e.ToString();
			}
		}
		#endregion //Ctor

		#region Public methods

		#region Language

		public string UseSystemLanguage
		{
			get { return UseSystemLanguageString; }
		}

		public string CurrentLanguage
		{
			get
			{
				return currentLanguage;
			}
			set
			{
				// The value is stored at once, but culture resolution does not rerun; it takes
				// effect only when a LanguageData is constructed again.
				currentLanguage = value;
				RegistryData.WriteVfUser("CurrentLanguage", currentLanguage);
			}
		}

		/// <summary>
		/// Optional hook; when set, ReadMmsg passes each message text and caption through it.
		/// </summary>
		public static IStringResolver StringResolver { get; set; }

		public CultureInfo LocalizedCulture
		{
			get
			{
				return localizedCulture;
			}
		}

		public bool UseLargerFont
		{
			get
			{
				return useLargerFont;
			}
		}
		#endregion //Language

		#region MMessage handling

		/// <summary>
		/// Reads user message with all attributes from central Messsage.XML file.
		/// </summary>
		/// <param name="id"></param>
		public IQualaliaMessage ReadMessage(MessageID id)
		{
			try
			{
				#region Check the cache
				// A cache hit returns before any file access.
				QualaliaMessage message = (QualaliaMessage)Cache.Get(id);
				if (message != null)
				{
					return message;
				}
				#endregion //Check the cache
				
				if (string.IsNullOrEmpty(xmlMessagesFilename))
				{
					// InitMessages throws if either message file fails its check; the catch below
					// then turns that into a null result.
					InitMessages();
				}

				if (messagesXML == null)
				{
					messagesXML = new XmlDocument();
					messagesXML.Load(xmlMessagesFilename);
				}

				// The localized file is searched first; the built-in default file is read only
				// when the id is not found there.
				message = ReadMmsg(id, messagesXML);
				if (message == null)
				{
					EnvironmentData.BaseLogger.Log(
						TraceLevel.Error,
						"ReadMessage: ID="
							+ id.ToString() + " not found in "
							+ xmlMessagesFilename);

					// fallback
					if (inbuiltXML == null)
					{
						inbuiltXML = new XmlDocument();
						inbuiltXML.Load(inBuiltMessagesFilename);
					}
					message = ReadMmsg(id, inbuiltXML);
					if (message == null)
					{
						EnvironmentData.BaseLogger.Log(
							TraceLevel.Error,
							"ReadMessage: ID=" + id.ToString());
					}

					// cache the message
					Cache.Add(id, message);
					return message;

				}
				// cache the message
				Cache.Add(id, message);
				return message;
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Error,
					e,
					"ReadMessage: ID="
						+ id.ToString());
				return null;
			}
			finally
			{
				// Both documents are dropped after every call, so each uncached id reloads and
				// rescans the XML files.
				messagesXML = null;
				inbuiltXML = null;
			}
		}
		#endregion //MMessage handling

		#region Languages

		/// <summary>
		/// Reads L elements from Languages_&lt;culture&gt;.XML in the localized directory, or from
		/// Languages.xml in the bin directory, and returns null when neither exists or on any
		/// error. An L element without Key, Code or Name throws a NullReferenceException, which the
		/// catch turns into a null result for the whole list.
		/// </summary>
		public List<Language> ReadLanguages()
		{
			XmlDocument languageXml;

			try
			{
				// 30 is only the initial capacity; more entries are accepted.
				var langList = new List<Language>(30);

				string filename = localizedDataDirectory
					+ "Languages_" + localizedCulture.Name + ".XML";
				if (!File.Exists(filename))
				{
					EnvironmentData.BaseLogger.Log(
						TraceLevel.Error,
						"ReadLanguages: " + filename);
					filename = fsd.BinDirectory + "Languages.xml";
					if (!File.Exists(filename))
					{
						EnvironmentData.BaseLogger.Log(
							TraceLevel.Error,
							"ReadLanguages: no file!");
						return null;
					}

				}
				languageXml = new XmlDocument();
				languageXml.Load(filename);

				XmlNodeList nl = languageXml.SelectNodes("//L");
				foreach (XmlNode node in nl)
				{
					if (node != null)
					{
						XmlAttribute a = node.Attributes["Key"];
						string key = a.InnerText;
						XmlAttribute ab = node.Attributes["Code"];
						string code = ab.InnerText;
						XmlAttribute ac = node.Attributes["Name"];
						string name = ac.InnerText;

						langList.Add(new Language(key, code, name));
					}
				}
				return langList;
			}
			catch (Exception e)
			{
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Error,
					e,
					"ReadLanguages");
				return null;
			}
		}
		#endregion //Languages

		/// <summary>
		/// Yields the per-culture path only if the file exists, otherwise empty; culture "fr-FR"
		/// gives the localized directory plus "MobileBroadband-fr-FR.chm", and after
		/// SetDefaultCulture the name part is "en".
		/// </summary>
		public string HelpfileMobileConnect
		{
			get
			{
				const string mcChm = "MobileBroadband-";
				string path = localizedDataDirectory
					+ mcChm
					+ localizedCulture.Name
					+ ".chm";
				if (File.Exists(path))
				{
					return path;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Same rule as HelpfileMobileConnect, with the "galrotroSMS-" prefix.
		/// </summary>
		public string HelpfileSms
		{
			get
			{
				const string smsChm = "galrotroSMS-";
				string path = localizedDataDirectory
					+ smsChm
					+ localizedCulture.Name
					+ ".chm";
				if (File.Exists(path))
				{
					return path;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// The built-in help paths are returned without checking that the files exist.
		/// </summary>
		public string HelpfileMobileConnectInbuilt
		{
			get { return fsd.BinDirectory + "MobileBroadband.chm"; }
		}

		public string HelpfileSmsInbuilt
		{
			get { return fsd.BinDirectory + "galrotroSMS.chm"; }
		}
		#endregion //Public methods

		#region Private methods

		/// <summary>
		/// Sources are tried in order: the thread UI culture on a first start with the global flag
		/// set, then the user registry, then the shared VF_LANG entry, then the product flag or
		/// DefaultLanguage.
		/// </summary>
		private static void ReadCurrentLanguage()
		{
			// mc3app2, fix for qualalia-298
			try
			{
				// On a first start with the global flag set, the thread UI culture is stored in
				// the user setting, so later starts read it from the user registry.
				if (prd.Started == SetupType.FirstStart
					&& Tools.IsTrue(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "UseDefaultLanguage")))
				{
					currentLanguage = Thread.CurrentThread.CurrentUICulture.LCID.ToString();
					RegistryData.WriteVfUser("CurrentLanguage", currentLanguage);
				}
				else
				{
					// try the orignal customer expeiece, data under ActiveUser
					currentLanguage = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "CurrentLanguage", true);
				}

				// An empty or missing user value moves on to the shared VF_LANG entry.
				if (string.IsNullOrEmpty(currentLanguage))
				{
					// consumer product without hidden Welcom dialog
					string newLanguage = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, "VF_LANG");
					if (!string.IsNullOrEmpty(newLanguage))
					{
						// we found something in CommonAppData
						if (newLanguage.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
						{
							// Only the hex form is accepted, e.g. "0x10" becomes "10", parsed as
							// hex 16, and stored as "16"; a non-hex digit makes Int32.Parse throw,
							// which the catch below turns into DefaultLanguage.
							newLanguage = newLanguage.Substring(2); // cut off
							int lcid = Int32.Parse(newLanguage, NumberStyles.AllowHexSpecifier);
							currentLanguage = lcid.ToString();
						}
						else
						{
							EnvironmentData.BaseLogger.Log(
								TraceLevel.Error,
								"VF_LANG invalid format: " + currentLanguage);
							currentLanguage = DefaultLanguage;
						}
					}
					else
					{
						// There is no VF_LANG entry in CommonAppData
						if (evd.Product.UseDefaultLanguage)
						{
							EnvironmentData.BaseLogger.Log(
								TraceLevel.Info,
								"VF_LANG not specified, use UseSystemLanguage!");
							currentLanguage = UseSystemLanguageString;
						}
						else
						{
							EnvironmentData.BaseLogger.Log(
								TraceLevel.Error,
								"VF_LANG and UseSystemLanguage not süecified!");
							currentLanguage = DefaultLanguage;
						}
					}
				}
			}
			catch (Exception e)
			{
				// hmmm, fst start!
				EnvironmentData.BaseLogger.Log(
					TraceLevel.Error,
					e,
					"CreateMobileConnectId");
				// Any exception, such as a registry read error or a bad hex value, leaves the
				// default setting.
				currentLanguage = DefaultLanguage;
			}
		}

		/// <summary>
		/// Tries the full culture name as a bin folder, then the part before the first hyphen
		/// expanded by GetLanguageCode. Example: "zh-Hans-CN" has no folder, so "zh" gives the
		/// first bin folder matching "zh-*", or "zh-HK" from the built-in list, which is accepted
		/// only if that folder exists.
		/// </summary>
		private static string CheckLanguageDirectories(string cultureName)
		{
			// mc3app2, fix for qualalia-488

			// "zh-Hans-CN"
			if (CheckLanguageDirectory(cultureName))
			{
				return cultureName; // found
			}

			// "zh-Hans" ==> LanguageCode
			string lang = LanguageCode(cultureName);
			if (string.IsNullOrEmpty(lang))
			{
				return string.Empty; // not found
			}

			// "zh" ==> GetLanguageCode
			lang = GetLanguageCode(lang);
			if (CheckLanguageDirectory(lang))
			{
				return lang; // found
			}
			return string.Empty; // not found
		}

		private static string LanguageCode(string cultureName)
		{
			int hyphen = cultureName.IndexOf('-');
			// Rejects both a name with no hyphen (-1) and one starting with a hyphen (0), so "en"
			// returns empty.
			if (hyphen <= 0)
			{
				return string.Empty;
			}

			string languageCode = cultureName.Substring(0, hyphen);
			if (string.IsNullOrEmpty(languageCode))
			{
				return string.Empty;
			}
			return languageCode;
		}

		private static string GetLanguageCode(string languageCode)
		{
			// 1. search in BinDir
			//     if dir.LanguageCode == languageCode ==> key.ISO == dir
			// 2. hardcoded list if 1. fails

			#region 3
			try
			{
				// search for languageCode in dir and keys
				string pattern = languageCode + "-*";
				// Folders come back in file-system order, so when several regional folders match,
				// this code does not fix which one wins.
				string[] dirs = Directory.GetDirectories(fsd.BinDirectory, pattern);
				foreach (string dir in dirs)
				{
					DirectoryInfo dirInfo = new DirectoryInfo(dir);
					string name = dirInfo.Name;
					if (name.StartsWith(languageCode, StringComparison.Ordinal))
					{
						// found
						return name;
					}
				}
			}
			catch (Exception e)
			{
				// Scan errors, such as a missing bin directory, are only traced, and the built-in
				// list is used instead.
				Trace.WriteLine(e);
			}
			#endregion //3

			#region 4
			EnvironmentData.BaseLogger.Log(
				TraceLevel.Warning,
				"GetLanguageCode: manual search " + languageCode);

			// Maps a language code to a single regional name; an unknown code returns empty, which
			// the caller treats as no match.
			switch (languageCode)
			{
				case "sq":
					return "sq-AL";
				case "ar":
					return "ar-EG";
				case "az":
					return "az-Latn-AZ";
				case "bg":
					return "bg-BG";
				case "cs":
					return "cs-CZ";
				case "da":
					return "da-DK";
				case "de":
					return "de-DE";
				case "el":
					return "el-GR";
				case "en":
					return "en-GB";
				case "es":
					return "es-ES";
				case "et":
					return "et-EE";
				case "fi":
					return "fi-FI";
				case "fr":
					return "fr-FR";
				case "hr":
					return "hr-HR";
				case "hu":
					return "hu-HU";
				case "it":
					return "it-IT";
				case "ja":
					return "ja-JP";
				case "mk":
					return "mk-MK";
				case "lt":
					return "lt-LT";
				case "lv":
					return "lv-LV";
				case "nb":
					return "nb-NO";
				case "nl":
					return "nl-NL";
				case "pt":
					return "pt-PT";
				case "ro":
					return "ro-RO";
				case "ru":
					return "ru-RU";
				case "sl":
					return "sl-SI";
				case "sv":
					return "sv-SE";
				case "tr":
					return "tr-TR";
				case "zh":
					return "zh-HK"; // PRCHK
				default:
					return string.Empty; // not found
			}
			#endregion // 4
		}

		private static bool CheckLanguageDirectory(string dir)
		{
			var parentDir =fsd.BinDirectory;
			// Plain concatenation, so BinDirectory must already end with a separator.
			string path = parentDir + dir;
			return Directory.Exists(path);
		}

		/// <summary>
		/// Sets neutral "en" for the UI culture and for localizedCulture and "en-GB" for
		/// formatting, points data at the Xml directory, and clears isLocalizedCulture. The
		/// parameter currentLanguage hides the static field; both arguments are used only for
		/// logging.
		/// </summary>
		private static void SetDefaultCulture(
			int lcid,
			string currentLanguage)
		{
			EnvironmentData.BaseLogger.Log(
				TraceLevel.Warning,
				"Localisation DEFAULT: LCID=" + lcid.ToString()
				+ "; Key="+ currentLanguage
				+ ";DefaultUICulture=" + DefaultUICulture
				+ ";DefaultCulture=" + DefaultCulture);

			var cultureInfo = new CultureInfo(DefaultUICulture);
			Thread.CurrentThread.CurrentUICulture = cultureInfo;
			Thread.CurrentThread.CurrentCulture = new CultureInfo(DefaultCulture);
			localizedDataDirectory = fsd.XmlDirectory;
			localizedDataDirectory =Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);
			localizedCulture = cultureInfo;
			isLocalizedCulture = false;
		}

		/// <summary>
		/// A localized culture gives Messages_&lt;culture&gt;.XML in the localized directory;
		/// otherwise both paths name the same default Messages.XML in the Xml directory. Each path
		/// must pass fsd.CheckFile, or a OneParamException is thrown.
		/// </summary>
		private static void InitMessages()
		{
			string error = string.Empty;

			// A trailing separator is needed before the file name is appended.
			localizedDataDirectory = Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);

			if (isLocalizedCulture)
			{
				xmlMessagesFilename = localizedDataDirectory + "Messages_" + localizedCulture.Name + ".XML";
			}
			else
			{
				xmlMessagesFilename = fsd.XmlDirectory + MessagesXML;
			}

			const string id = "MessagesXML";
			if (!fsd.CheckFile(id, xmlMessagesFilename, out error))
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, error);
				throw new OneParamException(id, MessageID.MACEngineInternalError, error);
			}

			inBuiltMessagesFilename = fsd.XmlDirectory + MessagesXML;
			if (!fsd.CheckFile(id, inBuiltMessagesFilename, out error))
			{
				EnvironmentData.BaseLogger.Log(TraceLevel.Error, error);
				throw new OneParamException(id, MessageID.MACEngineInternalError, error);
			}
		}

		/// <summary>
		/// Show, Icon and a Text child are required on the matching Msg, and a missing one throws
		/// into ReadMessage's catch; Icon must name a MessageBoxIcon member, matched
		/// case-insensitively, and Caption is optional with an empty default.
		/// </summary>
		private static QualaliaMessage ReadMmsg(
			MessageID id,
			XmlDocument xmlDoc)
		{
			bool show = false;
			string caption = string.Empty;

			// The Id is matched by value, so a MessageID with several names finds its message under any of them.
			XmlNode node = null;
			foreach (XmlNode msg in xmlDoc.SelectNodes("//Msg"))
			{
				MessageID msgId;
				// The ?? operator keeps the first match, and the loop stops testing once one is
				// found; a Msg without an Id attribute throws.
				node = node ?? (Enum.TryParse(msg.Attributes["Id"].Value, out msgId) && msgId == id ? msg : null);
			}
			if (node != null)
			{
				XmlAttribute showAttribute = node.Attributes["Show"];
				show = Tools.IsTrue(showAttribute.InnerText);

				XmlAttribute iconAttribute = node.Attributes["Icon"];
				string icon = iconAttribute.InnerText;
				MessageBoxIcon mbi = (MessageBoxIcon)Enum.Parse(typeof(MessageBoxIcon), icon, true);
				XmlNode node1 = node.SelectSingleNode("./Text");
				string text;

				text = node1.InnerText;

				if (StringResolver != null)
				{
					text = StringResolver.ResolveString(text);
				}
				XmlNode node2 = node.SelectSingleNode("./Caption");
				if (node2 != null)
				{
					caption = node2.InnerText;
				}
				QualaliaMessage message = new QualaliaMessage(id, show, text, mbi);
				message.Caption = caption;
				if (StringResolver != null)
				{
					// The caption is resolved even when it is empty.
					message.Caption = StringResolver.ResolveString(caption);
				}
				return message;
			}
			return null;
		}
		#endregion //Private methods

		#region Public_
		#endregion //Publc_
		#region Protected_
		#endregion //Protected_
		#region Private_
		#endregion //Private_

	}
}
