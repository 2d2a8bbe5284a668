/*
 * Picks the UI and formatting culture for the current thread and serves localized messages,
 * language lists and help file paths. The constructor reads a language key from the registry and
 * turns it into an LCID and then a culture. It then looks for a matching subdirectory of
 * BinDirectory. Whenever a step fails, it falls back to a neutral English setup through
 * SetDefaultCulture. All state is static, so every instance shares it and each construction
 * overwrites it. ReadMessage relies on the directory and culture the constructor settled on, and
 * caches results by MessageID.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
  public class LanguageData : ILanguageData
  {
    /// <summary>
    /// Starts true and is only ever cleared, by CheckNet20SP1. Nothing sets it back to true.
    /// </summary>
    private static bool net20SP1 = true;

    public const string DefaultLanguage = "2057";
    public const string UseSystemLanguage = "UseSystemLanguage";

    private const string MessagesXML = "Messages.XML";
    private const string DefaultUICulture = "en";
    private const string DefaultCulture = "en-GB";

    /// <summary>
    /// Set by InitMessages on the first uncached ReadMessage. It names the localized file when a
    /// localized culture was found, and Messages.XML from XmlDirectory otherwise.
    /// </summary>
    private static string xmlMessagesFilename;
    private static string inBuiltMessagesFilename;

    private static string localizedDataDirectory;
    private static CultureInfo localizedCulture;
    private static bool isLocalizedCulture;
    private static bool useLargerFont;

    /// <summary>
    /// These hold a loaded message document only for the length of one ReadMessage call, whose
    /// finally block clears them.
    /// </summary>
    private static XmlDocument messagesXML;
    private static XmlDocument inbuiltXML;

    private static string currentLanguage;

    private static IEnvironmentData evd;
    private static IFileSystemData fsd;
    private static IOperatingSystemData osd;
    private static IProductData prd;

    /// <summary>
    /// Constructor
    /// </summary>
    public LanguageData() {
      // Refreshes the shared service references before ReadCurrentLanguage, which reads prd and
      // evd through these static fields.
      evd = EnvironmentData.GetInstance();
      fsd = evd.FileSystem;
      osd = evd.OperatingSystem;
      prd = evd.Product;
      localizedCulture = null;
      localizedDataDirectory = fsd.XmlDirectory;

      // Leaves currentLanguage non-empty: a decimal LCID string, the UseSystemLanguage marker, or
      // whatever text the user registry held.
      ReadCurrentLanguage();

      int lcid;
      if (currentLanguage == UseSystemLanguage) {
        lcid = osd.OsCultureInfo.LCID;
        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "OSCultureInfo=" + osd.OsCultureInfo + ":" + osd.OsCultureInfo.LCID + ";CurrentLanguage=" + currentLanguage + "; CultureInfo from OS=" + lcid);
      } else {
        EnvironmentData.BaseLogger.Log(TraceLevel.Verbose, "OSCultureInfo=" + osd.OsCultureInfo + ":" + osd.OsCultureInfo.LCID + ";CurrentLanguage=" + currentLanguage);
        // A non-numeric key such as "abc" leaves lcid at 0. SetDefaultCulture only writes that
        // value to the log.
        if (!int.TryParse(currentLanguage, out lcid)) {
          EnvironmentData.BaseLogger.Log(TraceLevel.Error, "Invalid language:" + currentLanguage);
          SetDefaultCulture(lcid, currentLanguage);
          return;
        }
      }

      string s;
      try {
        // Runs before the CultureInfo is built, so the flag is updated even when building the
        // culture for that LCID throws.
        CheckNet20SP1(lcid);
        localizedCulture = new CultureInfo(lcid);
      } catch (Exception ex) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "LCID=" + lcid);
        SetDefaultCulture(lcid, currentLanguage);
        return;
      }

      // Example: culture en-GB with no "en-GB" folder in BinDirectory but an "en-US" one. The
      // check returns "en-US", and the culture is rebuilt from that name below, so the thread
      // culture follows the folders actually present.
      s = CheckLanguageDirectories(localizedCulture.Name);
      if (String.IsNullOrEmpty(s)) {
        SetDefaultCulture(lcid, currentLanguage);
        return;
      }
      if (localizedCulture.Name != s) {
        try {
          EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "Localisation:" + localizedCulture.Name + " <> " + s);
          localizedCulture = new CultureInfo(s);
        } catch (Exception ex) {
          EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "Can't create " + s);
          SetDefaultCulture(lcid, currentLanguage);
          return;
        }
      }

      try {
        // The UI and formatting cultures get the same culture here. The fallback instead sets UI
        // culture "en" and formatting culture "en-GB".
        Thread.CurrentThread.CurrentUICulture = localizedCulture;
        Thread.CurrentThread.CurrentCulture = localizedCulture;

        // The directory is built from the culture name under BinDirectory, where its existence was
        // checked.
        localizedDataDirectory = fsd.BinDirectory + s;
        localizedDataDirectory = Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);
        // Makes InitMessages use the Messages_<culture>.XML file in this directory.
        isLocalizedCulture = true;
      } catch (Exception ex) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "InitLocalisation: set CurrentThread");
        SetDefaultCulture(lcid, currentLanguage);
        return;
      }

      // Decided from the final culture, which may be the one rebuilt from the directory name
      // rather than the original LCID.
      switch (localizedCulture.LCID) {
        case 0x0004:  // zh-CHS  Chiness simplified
        case 0x0404:  // zh-TW   Chinese traditional
        case 0x0804:  // zh-CN   Chinese simplified
        case 0x0c04:  // zh-HK   Chinese Hongkong China
        case 0x1004:
        case 0x1404:  // zh-MO   Chinese macau
        case 0x7c04:  // zh-CHT  Chinese traditonell
        case 0x0c01:
          useLargerFont = true; break;
        default:
          useLargerFont = false; break;
      }
    }

    /// <summary>
    /// Convert to string
    /// </summary>
    /// <returns>readable class state</returns>
    public override string ToString() {
      // If localizedCulture is still null, as before any constructor has run, the dereference is
      // caught and the error text is returned instead of throwing.
      try {
        return "LanguageData"
          + " LocalizedCulture:" + localizedCulture.Name + "|" + localizedCulture.LCID
          + " IsLocalized=" + Common.FormatHandler.TF(isLocalizedCulture)
          + " CurrentLanguage=" + currentLanguage
          + " UseLargerFont=" + Common.FormatHandler.TF(useLargerFont)
          + Environment.NewLine + "- Dir=" + localizedDataDirectory;
      } catch (Exception ex) {
        return "ToString-Error: " + ex.ToString();
      }

    }

    /// <summary>
    /// Status of .NET Framework 2.0 SP1
    /// </summary>
    /// <returns>true if .NET 2.0 SP1 arrived</returns>
    public bool Net20SP1 {
      get {
        return net20SP1;
      }
    }

    /// <summary>
    /// LocaleCode as "4009"
    /// </summary>
    public string CurrentLanguage {
      get {
        return currentLanguage;
      }
      // Only stores the key and writes it to the user registry. The thread culture and data
      // directory change only on a later construction, which reads the key back unless the
      // installer default-language branch overrides it.
      set {
        currentLanguage = value;
        RegistryData.WriteVfUser("CurrentLanguage", currentLanguage);
      }
    }

    /// <summary>
    /// Optional. When set, ReadMmsg passes every message text and caption through it.
    /// </summary>
    public static IStringResolver StringResolver { get; set; }

    /// <summary>
    /// Accessor for CultureInfo instance.
    /// </summary>
    public CultureInfo LocalizedCulture {
      get {
        return localizedCulture;
      }
    }

    public bool UseLargerFont {
      get {
        return useLargerFont;
      }
    }

    /// <summary>
    /// Looks up a message in this order: the cache, then the selected messages file, then the
    /// built-in Messages.XML. Any exception is logged and gives null, including the missing-file
    /// error that InitMessages throws.
    /// </summary>
    public IQualaliaMessage ReadMessage(MessageID id) {
      try {
        QualaliaMessage mmsg = (QualaliaMessage) Common.Cache.Get(id);
        if (mmsg != null) {
          return mmsg;
        }
        // The filename stays set once InitMessages has assigned it, so later calls skip
        // initialization.
        if (String.IsNullOrEmpty(xmlMessagesFilename)) {
          InitMessages();
        }
        // Normally null here because the finally block clears it, so every uncached lookup parses
        // the file again.
        if (messagesXML == null) {
          messagesXML = new XmlDocument();
          messagesXML.Load(xmlMessagesFilename);
        }
        mmsg = ReadMmsg(id, messagesXML);
        if (mmsg == null) {
          EnvironmentData.BaseLogger.Log(TraceLevel.Error, "ReadMessage: ID=" + id + " not found in " + xmlMessagesFilename);
          if (inbuiltXML == null) {
            inbuiltXML = new XmlDocument();
            inbuiltXML.Load(inBuiltMessagesFilename);
          }
          mmsg = ReadMmsg(id, inbuiltXML);
          if (mmsg == null) {
            EnvironmentData.BaseLogger.Log(TraceLevel.Error, "ReadMessage: ID=" + id);
          }
          // Adds the built-in lookup result to the cache whether or not the ID was found there.
          Common.Cache.Add(id, mmsg);
          return mmsg;
        }
        Common.Cache.Add(id, mmsg);
        return mmsg;
      } catch (Exception ex) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadMessage: ID=" + id);
        return null;
      } finally {
        // save memory consumption
        messagesXML = null;
        inbuiltXML = null;
      }
    }

    /// <summary>
    /// Read all available languages.
    /// </summary>
    /// <returns>available languages</returns>
    public List<Language> ReadLanguages() {
      // Tries Languages_<culture>.XML in the localized directory, then Languages.xml in
      // BinDirectory. Returns null if neither file exists. It also returns null if any L element
      // lacks a Key, Code or Name attribute, because the null dereference ends in the catch.
      try {
        // 30 is only the starting capacity; the list grows to fit the file.
        List<Language> list = new List<Language>(30);
        XmlDocument xmlDoc;
        string langFile = localizedDataDirectory + "Languages_" + localizedCulture.Name + ".XML";
        if (!File.Exists(langFile)) {
          EnvironmentData.BaseLogger.Log(TraceLevel.Error, "ReadLanguages: " + langFile);
          langFile = fsd.BinDirectory + "Languages.xml";
          if (!File.Exists(langFile)) {
            EnvironmentData.BaseLogger.Log(TraceLevel.Error, "ReadLanguages: no file!");
            return null;
          }
        }
        xmlDoc = new XmlDocument();
        xmlDoc.Load(langFile);

        XmlNodeList nl = xmlDoc.SelectNodes("//L");

        foreach (XmlNode node in nl) {
          if (node != null) {
            XmlAttribute xmlKey = node.Attributes["Key"];
            string key = xmlKey.InnerText;

            XmlAttribute xmlCode = node.Attributes["Code"];
            string code = xmlCode.InnerText;

            XmlAttribute xmlName = node.Attributes["Name"];
            string name = xmlName.InnerText;
            list.Add(new Language(key, code, name));
          }
        }

        return list;
      } catch (Exception ex) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "ReadLanguages");
        return null;
      }

    }


    #region Helpfiles

    public string HelpfileMobileConnect {
      get {
        // Returns an empty string, not null, when the localized file is absent.
        string file = localizedDataDirectory + "MobileBroadband-" + localizedCulture.Name + ".chm";
        if (File.Exists(file)) {
          return file;
        }
        return String.Empty;
      }
    } // HelpfileMobileConnect


    public string HelpfileSms {
      get {
        string file = localizedDataDirectory + "galrotroSMS-" + localizedCulture.Name + ".chm";
        if (File.Exists(file)) {
          return file;
        }
        return String.Empty;
      }
    } // HelpfileSms


    public string HelpfileMobileConnectInbuilt {
      get {
        // Returns the path without checking that the file exists.
        return fsd.BinDirectory + "MobileBroadband.chm";
      }
    } // HelpfileMobileConnectInbuilt


    public string HelpfileSmsInbuilt {
      get {
        return fsd.BinDirectory + "galrotroSMS.chm";
      }
    } // HelpfileSmsInbuilt

    #endregion Helpfiles


    #region Language

    #region Private methods

    /// <summary>
    /// Check .NET 2.0 SP1 availability
    /// </summary>
    /// <param name="lcid">language code</param>
    private static void CheckNet20SP1(int lcid) {
      // Clears the flag only for this one LCID, and only when the running CLR version is below
      // 2.0.50727.1433. Other LCIDs and newer runtimes leave the flag unchanged.
      if (lcid == 0x042C && Environment.Version < new Version(2, 0, 50727, 1433)) {
        net20SP1 = false;
      }
    }


    /// <summary>Read current language</summary>
    private static void ReadCurrentLanguage() {

      try {
        // 10.1 Default language is current OS language
        if (prd.Started == SetupType.Installer &&
            Tools.IsTrue(RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaGlobal, "UseDefaultLanguage"))) {
          currentLanguage = Thread.CurrentThread.CurrentUICulture.LCID.ToString();
          RegistryData.WriteVfUser("CurrentLanguage", currentLanguage);
        } else {
          currentLanguage = RegistryData.ReadMisaliaRegistry(RegistryData.Where.MisaliaUser, "CurrentLanguage", true);
        }

        // Fallbacks when no user language is stored: first a VF_LANG value in hex with a 0x
        // prefix. Then the system-language marker if the product allows it. Otherwise
        // DefaultLanguage.
        if (String.IsNullOrEmpty(currentLanguage)) {
          string vfLang = RegistryData.ReadMisaliaRegistry(RegistryData.Where.Common, "VF_LANG");

          if (!String.IsNullOrEmpty(vfLang)) {
            if (vfLang.StartsWith("0x", StringComparison.OrdinalIgnoreCase)) {
              vfLang = vfLang.Substring(2);
              // Example: "0x0809" becomes "0809", which parses as hex to 2057 and is stored as the
              // decimal string "2057". Invalid hex digits throw and end in the catch, which picks
              // DefaultLanguage.
              int lcid = int.Parse(vfLang, System.Globalization.NumberStyles.AllowHexSpecifier);
              currentLanguage = lcid.ToString();
            } else {
              EnvironmentData.BaseLogger.Log(TraceLevel.Error, "VF_LANG invalid format: " + vfLang);
              currentLanguage = DefaultLanguage; // English
            }
          } else {
            if (evd.Product.UseDefaultLanguage) {
              EnvironmentData.BaseLogger.Log(TraceLevel.Info, "VF_LANG not specified, use UseSystemLanguage!");
              currentLanguage = UseSystemLanguage;
            } else {
              EnvironmentData.BaseLogger.Log(TraceLevel.Error, "VF_LANG and UseSystemLanguage not süecified!");
              currentLanguage = DefaultLanguage; // English
            }
          }
        }
      } catch (Exception ex) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, ex, "CreateMobileConnectId");
        currentLanguage = DefaultLanguage; // English
      }
    } // ReadCurrentLanguage


    /// <summary>
    /// Returns the folder name to use. That is the exact culture name if BinDirectory has that
    /// folder, otherwise a folder for the same language found via GetLanguageCode. An empty result
    /// makes the constructor fall back to defaults.
    /// </summary>
    private static string CheckLanguageDirectories(string cultureName) {
      if (CheckLanguageDirectory(cultureName)) {
        // Exaclty this
        return cultureName;
      }
      string s = LanguageCode(cultureName);
      if (String.IsNullOrEmpty(s)) {
        return String.Empty;
      }
      s = GetLanguageCode(s);
      if (CheckLanguageDirectory(s)) {
        return s;
      } else {
        return String.Empty;
      }
    }

    /// <summary>
    /// Extract first Language Code (2 chars) from Culture Code (5 chars)
    /// </summary>
    /// <param name="cultureName">"en-GB"</param>
    /// <returns>"en"</returns>
    private static string LanguageCode(string cultureName) {
      // "az-Latn-AZ" yields "az" because only the first hyphen counts. A neutral name such as
      // "en", or a name starting with a hyphen, yields an empty string.
      int pos = cultureName.IndexOf('-');
      if (pos <= 0) {
        return String.Empty;
      }
      string ret = cultureName.Substring(0, pos);
      if (String.IsNullOrEmpty(ret)) {
        return String.Empty;
      }
      return ret;
    }


    /// <summary>
    /// Detect long Language Code for short Language Code
    /// </summary>
    private static string GetLanguageCode(string languageCode) {
      string searchFor;
      string[] fullNames;
      DirectoryInfo di;
      string lFullName;

      try {
        // For "de" the pattern is "de-*". The first name Directory.GetDirectories returns is used,
        // so with several regional folders the pick depends on that order.
        searchFor = languageCode + "-*";
        fullNames = Directory.GetDirectories(fsd.BinDirectory, searchFor);
        foreach (string fullName in fullNames) {
          di = new DirectoryInfo(fullName);
          lFullName = di.Name;
          if (lFullName.StartsWith(languageCode)) {
            return lFullName;
          }
        }
      } catch (Exception ex) {
        Trace.WriteLine(ex);
      }

      // Reached when no matching folder exists or the search threw. The table gives one default
      // region per language, and CheckLanguageDirectories still has to find that folder on disk.
      EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "GetLanguageCode: manual search " + languageCode);

      switch (languageCode) {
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
          return "zh-HK";
        default:
          return String.Empty;
      }
    } // GetLanguageCode


    /// <summary>
    /// check for existence of localisation directory
    /// </summary>
    private static bool CheckLanguageDirectory(string dir) {
      // Joins by plain concatenation, the same way the constructor builds localizedDataDirectory,
      // so both name the same folder.
      string dir2 = fsd.BinDirectory + dir;
      return Directory.Exists(dir2);
    }


    /// <summary>
    /// Set default culture
    /// </summary>
    /// <param name="lcid">LCID of choice</param>
    /// <param name="currentLanguage">key in registry</param>
    private static void SetDefaultCulture(int lcid, string currentLanguage) {
      // The lcid and key parameters are used only in this log line. The key parameter hides the
      // static currentLanguage field, which stays unchanged.
      EnvironmentData.BaseLogger.Log(TraceLevel.Warning, "Localisation DEFAULT: LCID=" + lcid + "; Key=" + currentLanguage + ";DefaultUICulture=" + DefaultUICulture + ";DefaultCulture=" + DefaultCulture);
      // The neutral "en" becomes localizedCulture, so names built from localizedCulture.Name use
      // "en". This covers the help files and Languages_<name>.XML.
      CultureInfo culture = new CultureInfo(DefaultUICulture);
      Thread.CurrentThread.CurrentUICulture = culture;
      Thread.CurrentThread.CurrentCulture = new CultureInfo(DefaultCulture);
      localizedDataDirectory = fsd.XmlDirectory;
      localizedDataDirectory = Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);
      localizedCulture = culture;
      // Makes InitMessages read the non-localized Messages.XML from XmlDirectory.
      isLocalizedCulture = false;
    }

    private static void InitMessages() {
      String err = String.Empty;
      // Repeats the separator normalization done on each constructor path, because the localized
      // file name below is built by concatenation.
      localizedDataDirectory = Tools.EnsureEndsWith(localizedDataDirectory, OsSpecific.DirectorySeparatorString);
      if (isLocalizedCulture) {
        xmlMessagesFilename = localizedDataDirectory + "Messages_" + localizedCulture.Name + ".XML";
      } else {
        xmlMessagesFilename = fsd.XmlDirectory + MessagesXML;
      }

      // A missing file is logged and thrown as OneParamException. ReadMessage catches it and
      // returns null.
      if (!fsd.CheckFile("MessagesXML", xmlMessagesFilename, out err)) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, err);
        throw new OneParamException("MessagesXML", MessageID.cm24, err);
      }

      // Always the non-localized file, used as the second source when an ID is missing from the
      // first.
      inBuiltMessagesFilename = fsd.XmlDirectory + MessagesXML;

      if (!fsd.CheckFile("MessagesXML", inBuiltMessagesFilename, out err)) {
        EnvironmentData.BaseLogger.Log(TraceLevel.Error, err);
        throw new OneParamException("MessagesXML", MessageID.cm24, err);
      }
    } // InitMessages

    private static QualaliaMessage ReadMmsg(MessageID id, XmlDocument xmlDoc) {
      bool showMsg = false;
      string caption = String.Empty;
      // Matches the Id attribute against the enum's name, for example "cm24" for MessageID.cm24.
      XmlNode xmlNode = xmlDoc.SelectSingleNode("//Msg[@Id='" + id + "']");
      if (xmlNode != null) {
        // The Show and Icon attributes and the Text child are required. A missing one throws, and
        // ReadMessage returns null without trying the built-in file.
        XmlAttribute xmlShow = xmlNode.Attributes["Show"];
        showMsg = Tools.IsTrue(xmlShow.InnerText);

        XmlAttribute xmlIcon = xmlNode.Attributes["Icon"];
        string sIcon = xmlIcon.InnerText;
        // Parsed case-insensitively, so "warning" and "Warning" both give MessageBoxIcon.Warning.
        // An unknown name throws.
        MessageBoxIcon icon = (MessageBoxIcon) Enum.Parse(typeof (MessageBoxIcon), sIcon, true);

        XmlNode xmlText = xmlNode.SelectSingleNode("./Text");
        string text = xmlText.InnerText;
        if (StringResolver != null) {
          text = StringResolver.ResolveString(text);
        }
        // Caption is optional and stays empty when absent.
        XmlNode xmlCaption = xmlNode.SelectSingleNode("./Caption");
        if (xmlCaption != null) {
          caption = xmlCaption.InnerText;
        }

        QualaliaMessage m = new QualaliaMessage(id, showMsg, text, icon);
        // Set unresolved first, so the raw caption is kept when no resolver is set.
        m.Caption = caption;
        if (StringResolver != null) {
          m.Caption = StringResolver.ResolveString(caption);
        }

        return m;
      } else {
        return null;
      }
    } // ReadMmsg

    #endregion // Private methods

    #endregion Language
  } // class LanguageData
}
