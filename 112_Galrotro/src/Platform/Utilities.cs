/*
 * Static helpers for the platform layer: quoted SQL literals, conversion between the text
 * timestamp form YYYYMMDDhhmmss and local DateTime, duration arithmetic, SMS length and GSM 7-bit
 * analysis, placeholder substitution in configured strings, resource lookup, and message and
 * network-state calls made through RemotingInterface. The static constructor captures a logger and
 * the Opco data once. Init must then supply the resource managers and default caption before
 * ReadResource, ReadImageFromResource or a caption-less ShowMessage can use them.
 * RemotingInterface must be assigned before any method that calls through it. The SMS methods
 * share two lookup tables: CheckGSM analyses a whole message into an SmsData, Encode2GSM and
 * Gsm2Char map single characters, and DecodeGSM2Char unpacks packed septets.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.LogEngine;

namespace Galrotro.Platform
{
  /// <summary>
  /// Utilities class
  /// </summary>
  public static class Utilities
  {
    #region private static fields

    private const int byteConversionFactor = 1024; // "1024"
    /// <summary>
    /// Network logger shared by the static helpers below for error reporting; assigned in the
    /// static constructor.
    /// </summary>
    private static Galrotro.LogEngine.Logger logger;
    /// <summary>
    /// Opco data read once when the type is first used; ReplaceSpecialVars takes the PLMN, country
    /// and phone prefix settings from it.
    /// </summary>
    private static IOpcoData od;
    /// <summary>
    /// Null until Init runs; ReadResource and ReadImageFromResource test this field before doing
    /// any lookup.
    /// </summary>
    private static ResourceManager localizedResource;
    private static ResourceManager imageResource;
    /// <summary>
    /// Default caption used by ShowMessage when the caller passes a null or empty caption.
    /// </summary>
    private static string messageBoxCaption;

    #endregion

    #region internal static properties

    internal static Galrotro.LogEngine.Logger Logger
    {
      get { return logger; }
    }

    /// <summary>
    /// Property RemotingInterface
    /// </summary>
    public static IConnectionServices RemotingInterface { get; set; }

    /// <summary>
    /// Property ByteConvertionFactor
    /// </summary>
    public static int ByteConvertionFactor
    {
      get { return Utilities.byteConversionFactor; }
    }

    /// <summary>
    /// Property LocalizedResource
    /// </summary>
    public static ResourceManager LocalizedResource
    {
      get { return Utilities.localizedResource; }
    }

    /// <summary>
    /// Property ImageResource
    /// </summary>
    public static ResourceManager ImageResource
    {
      get { return Utilities.imageResource; }
    }

    /// <summary>
    /// Property MessageBoxCaption
    /// </summary>
    public static string MessageBoxCaption
    {
      get { return Utilities.messageBoxCaption; }
    }

    #endregion

    #region static

    static Utilities()
    {
      // Runs once, before the first use of any static member, so logger and od are available to
      // every helper without explicit setup.
      Utilities.logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Network);
      Utilities.od = EnvironmentData.GetInstance().Opco;
    }

    /// <summary>
    /// Must be called before resource or caption lookups; until then ReadResource returns its input
    /// unchanged and ReadImageFromResource returns null.
    /// </summary>
    internal static void Init(ResourceManager localizedResource, ResourceManager imageResource, string messageBoxCaption)
    {
      Utilities.localizedResource = localizedResource;
      Utilities.imageResource = imageResource;
      Utilities.messageBoxCaption = messageBoxCaption;
    }

    /// <summary>
    /// Temporary text file written by WR()
    /// </summary>
    private static string filenameWRITE = string.Empty;
    /// <summary>
    /// The temp file name is created on the first call only, so every later call appends to that
    /// same file for the life of the process.
    /// </summary>
    public static void WR(string s)
    {
      if (string.IsNullOrEmpty(Utilities.filenameWRITE))
      {
        Utilities.filenameWRITE = FileSystemData.TempFilename("TXT");
      }
      WRITE(Utilities.filenameWRITE, s);
    }

    /// <summary>
    /// Creates the file if it is missing, otherwise appends one line, and closes it each time; any
    /// I/O exception is swallowed so the caller is never interrupted.
    /// </summary>
    private static void WRITE(string fn, string s)
    {
      try
      {
        FileInfo fi = new FileInfo(fn);
        StreamWriter sw = null;

        if (!fi.Exists)
        {
          sw = fi.CreateText();
        }
        else
        {
          sw = fi.AppendText();
        }

        sw.WriteLine(s);
        sw.Close();
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Rounds to the nearest multiple of 1024 instead of truncating, e.g. 1535 gives (1535 + 512) /
    /// 1024 = 1 and 1536 gives 2.
    /// </summary>
    public static long ByteConversion(long v)
    {
      // const int byteConversionFactor = 1024, i.e. 1 KB
      return (v + Utilities.byteConversionFactor / 2) / Utilities.byteConversionFactor;
    }

    #endregion

    #region static functions

    /// <summary>
    /// Null arguments throw before the try block; every later failure (missing file, bad XML, bad
    /// XPath) is logged and yields null, the same result as a query that matches nothing.
    /// </summary>
    public static string ReadXmlElement(string fileName, string query)
    {
      if (fileName == null)
      {
        throw new ArgumentNullException("fileName");
      }
      if (query == null)
      {
        throw new ArgumentNullException("query");
      }
      try
      {
        XmlDocument doc = new XmlDocument();
        // With no resolver, Load does not fetch external DTDs or entities referenced by the file.
        doc.XmlResolver = null;

        doc.Load(fileName);

        XmlNode node = doc.SelectSingleNode(query);

        if (node != null)
        {
          // InnerText of the first matching node only, so nested markup is flattened to its text.
          return node.InnerText;
        }

        return null;
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "ReadXmlElement: " + query);
        return null;
      }
    }

    /// <summary>
    /// Wraps the value in single quotes without escaping; QA is the variant that doubles embedded
    /// quotes.
    /// </summary>
    public static string Q(string s)
    {
      return "'" + s + "'";
    }

    /// <summary>
    /// Doubling embedded quotes keeps the literal intact, e.g. O'Neil becomes 'O''Neil'.
    /// </summary>
    public static string QA(string s)
    {
      // replace "'" with "''"
      // see: http://msdn.microsoft.com/en-us/library/System.Data.SqlClient.SqlCommand.Parameters(VS.80).aspx
      return "'" + s.Replace("'", "''") + "'";
    }

    public static string MKguid(Guid g)
    {
      // note, parameter for sql must be:
      // with lowercase letters and with surrounding '{' '}'
      // for example: {55383114-fe2f-47dc-a1fc-faff103e0913}
      return "{" + g.ToString() + "}";
    }

    /// <summary>
    /// Converts to UTC first, so the quoted 14-digit value is in the same UTC form that
    /// GetLocalizedDateTime parses back.
    /// </summary>
    public static string MKdateTime(DateTime dt)
    {
      // see: YYYYMMDDhhmmss
      DateTime dtU = dt.ToUniversalTime();
      string s = "'"
        + dtU.Year.ToString("D4")
        + dtU.Month.ToString("D2")
        + dtU.Day.ToString("D2")
        + dtU.Hour.ToString("D2")
        + dtU.Minute.ToString("D2")
        + dtU.Second.ToString("D2")
        + "'";
      return s;
    }

    public static string GetLocalizedDateTimeString(string s)
    {
      return Utilities.GetLocalizedDateTime(s).ToString();
    }

    /// <summary>
    /// Reads fixed positions: year 0-3, month 4-5, day 6-7, hour 8-9, minute 10-11, second 12-13,
    /// treated as UTC and returned as local time.
    /// </summary>
    public static DateTime GetLocalizedDateTime(string s)
    {
      // see: YYYYMMDDhhmmss
      DateTime localized;
      string sZ;
      int y;
      int m;
      int d;
      int h;
      int min;
      int sec;

      try
      {
        sZ = s.Substring(0, 4);
        y = int.Parse(sZ);
        sZ = s.Substring(4, 2);
        m = int.Parse(sZ);
        sZ = s.Substring(6, 2);
        d = int.Parse(sZ);
        sZ = s.Substring(8, 2);
        h = int.Parse(sZ);
        sZ = s.Substring(10, 2);
        min = int.Parse(sZ);
        sZ = s.Substring(12, 2);
        sec = int.Parse(sZ);

        localized = new DateTime(y, m, d, h, min, sec, DateTimeKind.Utc);
      }
      catch (Exception ex)
      {
        logger.Log(TraceLevel.Error, ex, "GetLocalizedDateTime");
        // Any failure (null, too short, non-numeric, out-of-range field) is logged and replaced by
        // the current time instead of throwing.
        localized = DateTime.UtcNow;
      }

      return localized.ToLocalTime();
    }

    /// <summary>
    /// Divides the difference by 100 with rounding to nearest, e.g. 149 gives 1 and 150 gives 2; a
    /// negative difference is logged and reported as 0.
    /// </summary>
    public static long Duration100Millisecond(long startTime, long endTime)
    {
      long dur = endTime - startTime;
      if (dur < 0L)
      {
        logger.Log(TraceLevel.Error, "Duration100Millisecond start=" + startTime + ", end=" + endTime);
        return 0;
      }
      return (dur + 50L) / 100L;
    }

    /// <summary>
    /// Truncates to whole minutes, e.g. 119 gives 1; zero and negative inputs give 0.
    /// </summary>
    public static long ConnectionTimeInMinutes(long seconds)
    {
      // connection time measured in minutes
      if (seconds <= 0L)
      {
        return 0L;
      }
      else
      {
        return seconds / 60L;
      }
    }

    public static long DurationInSeconds(long startTicks)
    {
      // Divides the tick difference by 1000 and truncates, so 1999 elapsed ticks report 1.
      return ((TickProvider.GetTickCount() - startTicks) / 1000L);
    }

    public static long DurationInMilliseconds(long startTicks)
    {
      return (TickProvider.GetTickCount() - startTicks);
    }

    /// <summary>
    /// Adding in UTC and converting back keeps the result an exact number of seconds later even
    /// across a local clock change.
    /// </summary>
    public static DateTime AddSeconds(DateTime dateTime, int seconds)
    {
      DateTime result = dateTime.ToUniversalTime();
      result = result.AddSeconds(seconds);
      result = result.ToLocalTime();
      return result;
    }

    /// <summary>
    /// Flag bits stored in the middle of each tableChar entry, between the Unicode character in the
    /// low word and the code in bits 25..31.
    /// </summary>
    [FlagsAttribute]
    private enum CSet
    {
                _o_ = 0,
        /// <summary>
        /// Marks entries the ASCII shortcut in CheckGSM may accept directly.
        /// </summary>
        Asc     = 0x00010000,
        /// <summary>
        /// CheckGSM ANDs this bit over all characters; if it survives, the message is sent with
        /// UseGSM.
        /// </summary>
        Def     = 0x00020000,
        Tur     = 0x00040000,
        Spa     = 0x00080000,
        /// <summary>
        /// Characters carrying this bit take two septets: CheckGSM emits '\x1b' first and counts 2
        /// toward MsgLength.
        /// </summary>
        Two     = 0x01000000,
        Gsm     = (Def | Tur | Spa),
    }

    /// <summary>
    /// Greek makes CheckGSM run GreekSubst over every character before the table lookup.
    /// </summary>
    public enum SmsCharSubstitution
    {
      None = 0,
      Greek,
    }

    // high word: character to replace, low word: replacement
    private static readonly uint[] greekCharTable = {
      0x03000020u, 0x03010020u, 0x0303007Eu, 0x03090020u,
      0x0323002Eu, 0x037E003Bu, 0x03840020u, 0x03850020u,
      0x03860041u, 0x03870020u, 0x03880045u, 0x03890048u,
      0x038A0049u, 0x038C004Fu, 0x038E0059u, 0x038F03A9u,
      0x03900049u, 0x03910041u, 0x03920042u, 0x03950045u,
      0x0396005Au, 0x03970048u, 0x03990049u, 0x039A004Bu,
      0x039C004Du, 0x039D004Eu, 0x039F004Fu, 0x03A10050u,
      0x03A40054u, 0x03A50059u, 0x03A70058u, 0x03AA0049u,
      0x03AB0059u, 0x03AC0041u, 0x03AD0045u, 0x03AE0048u,
      0x03AF0049u, 0x03B00059u, 0x03B10041u, 0x03B20042u,
      0x03B30393u, 0x03B40394u, 0x03B50045u, 0x03B6005Au,
      0x03B70048u, 0x03B80398u, 0x03B90049u, 0x03BA004Bu,
      0x03BB039Bu, 0x03BC004Du, 0x03BD004Eu, 0x03BE039Eu,
      0x03BF004Fu, 0x03C003A0u, 0x03C10050u, 0x03C203A3u,
      0x03C303A3u, 0x03C40054u, 0x03C50059u, 0x03C603A6u,
      0x03C70058u, 0x03C803A8u, 0x03C903A9u, 0x03CA0049u,
      0x03CB0059u, 0x03CC004Fu, 0x03CD0059u, 0x03CE03A9u
    };

    // bits 25..31: GSM code, CSet flags, low word: unicode character
    private static readonly int[] tableChar = {
      917568, 34472099, 68026404, 101580965, 135135464, 168689897, 202244345, 235798764,
      269353202, 302907591, 336527370, 370016472, 403570936, 437190669, 470679749, 504234213,
      537789332, 571342943, 604898214, 638452627, 672007067, 705561513, 739115936, 772670376,
      806224803, 839779224, 873333662, 906887195, 940441798, 973996262, 1007550687, 1041105097,
      1074724896, 1108279329, 1141833762, 1175388195, 1208942756, 1242497061, 1276051494, 1309605927,
      1343160360, 1376714793, 1410269226, 1443823659, 1477378092, 1510932525, 1544486958, 1578041391,
      1611595824, 1645150257, 1678704690, 1712259123, 1745813556, 1779367989, 1812922422, 1846476855,
      1880031288, 1913585721, 1947140154, 1980694587, 2014249020, 2047803453, 2081357886, 2114912319,
      -2146565983, -2112946111, -2079391678, -2045837245, -2012282812, -1978728379, -1945173946, -1911619513,
      -1878065080, -1844510647, -1810956214, -1777401781, -1743847348, -1710292915, -1676738482, -1643184049,
      -1609629616, -1576075183, -1542520750, -1508966317, -1475411884, -1441857451, -1408303018, -1374748585,
      -1341194152, -1307639719, -1274085286, -1240596284, -1207041834, -1173487407, -1139932964, -1106378585,
      -1072824129, -1039204255, -1005649822, -972095389, -938540956, -904986523, -871432090, -837877657,
      -804323224, -770768791, -737214358, -703659925, -670105492, -636551059, -602996626, -569442193,
      -535887760, -502333327, -468778894, -435224461, -401670028, -368115595, -334561162, -301006729,
      -267452296, -233897863, -200343430, -166854428, -133299978, -99745551, -66191108, -32636704,
      353239052, 688783454, 1359872123, 1393426557, 1594753116, 2030960731, 2064515198, 2098069597,
      -2129788804, -888266580, -1492909730, -419167905, -1828454096, -754712271, -1895562978, -821821153,
      -956038937
    };
    
    #endregion
    
  #region internal static functions

  /// <summary>
  /// Result of CheckGSM: length and part counts for display, which alphabet was chosen, and the
  /// text prepared for sending.
  /// </summary>
  public class SmsData
  {
    /// <summary>
    /// Resets counters, flags and SmsMessage; GsmMessage is left as it is.
    /// </summary>
    public void Clear()
    {
      MsgLength = MsgParts = FreeSmsChar = PartLength = 0;
      UseGSM = UseTurkish = UseSpanish = UseUnicode = Substituted = false;
      SmsMessage = string.Empty;
      return;
    }
    public int  MsgLength { get; set; }    // text length of sms message
    public int  MsgParts { get; set; }     // number of sms messages
    public int  FreeSmsChar { get; set; }  // free chars for input
    public int  PartLength { get; set; }   // available size of one sms message
    public bool UseGSM { get; set; }
    public bool UseTurkish { get; set; }
    public bool UseSpanish { get; set; }
    public bool UseUnicode { get; set; }
    /// <summary>
    /// Set when GreekSubst changed a character; CheckGSM clears it again when it falls back to
    /// Unicode.
    /// </summary>
    internal bool Substituted { get; set; }

    public string SmsMessage { get; set; }
    /// <summary>
    /// Encoded codes built by CheckGSM, or null when a substituted message had to fall back to
    /// Unicode.
    /// </summary>
    public string GsmMessage { get; set; }

    public override string ToString()
    {
      return "MsgLength=" + MsgLength + ", MsgParts=" + MsgParts + ", FreeSmsChar=" + FreeSmsChar
        + ", PartLength=" + PartLength
        + ", UseGSM=" + UseGSM + ", UseTurkish=" + UseTurkish
        + ", UseSpanish=" + UseSpanish + ", UseUnicode=" + UseUnicode
        + ", Substituted=" + Substituted;
    }
  }

  #endregion

  /// <summary>
  /// Replaces in place and returns true if a replacement happened; each character maps to exactly
  /// one character, so message length is unchanged.
  /// </summary>
  private static bool GreekSubst(ref char chr)
  {
    // These two characters become a space before any table lookup.
    if (chr == '`' || chr == '\xa8')
    {
      chr = ' ';
      return true;
    }

    // Only the U+0300..U+03FF block is searched; the first table entry whose high word equals the
    // character supplies the replacement in its low word.
    if (chr >= '\x0300' && chr < '\x0400')
    {
      for (int i = 0; i < greekCharTable.Length; i++)
      {
        if (chr == (ushort)(greekCharTable[i] >> 16))
        {
          chr = (char)(greekCharTable[i] & 0xffff);
          return true;
        }
      }
    }
    return false;
  }

  /// <summary>
  /// Runs an optional Greek substitution pass, looks up each character in tableChar, picks the
  /// narrowest alphabet all characters share, then computes part length, part count and free
  /// characters.
  /// </summary>
  public static void CheckGSM(string unicode, SmsCharSubstitution subst, bool sixteenBitReferenceNumber, out SmsData smsData)
  {
    if (unicode == null)
    {
      throw new ArgumentNullException("unicode");
    }

    // Each flag starts set and is ANDed with every character's entry, so it stays nonzero only if
    // all characters support that alphabet.
    int retU = (int)(CSet.Def);
    int retT = (int)(CSet.Tur);
    int retS = (int)(CSet.Spa);
    int val;
    char uniChar, forSend;

    smsData = new SmsData();
    StringBuilder sb = new StringBuilder(unicode.Length);

    // substitution parts first !
    if (subst == SmsCharSubstitution.Greek)
    {
      for (int i = 0; i < unicode.Length; i++)
      {
        uniChar = unicode[i];
        if (Utilities.GreekSubst(ref uniChar))
        {
          smsData.Substituted = true;
        }
        sb.Append(uniChar);
      }
      // The substituted text becomes SmsMessage; sb is cleared so it can collect the encoded codes
      // next.
      smsData.SmsMessage = sb.ToString();
      sb.Length = 0;
    }
    else
    {
      smsData.SmsMessage = unicode;
    }

    // Holds the previous character so a CR LF pair can be detected.
    char cr = '\x00';

    for (int i = 0; i < smsData.SmsMessage.Length; i++)
    {
      val = 0;
      uniChar = smsData.SmsMessage[i];

      // For characters below 0x7F the entry at the character's own index is tried first, and used
      // only if its low word matches and it carries the Asc flag.
      if (uniChar >= '\x00' && uniChar < '\x7f')
      {
        // short cut :)
        if (uniChar == (tableChar[uniChar] & 0xffff))
        {
          if ((tableChar[uniChar] & (int)CSet.Asc) != 0)
          {
            val = tableChar[uniChar];
          }
        }
      }

      // Otherwise every entry is scanned, and the first one whose low word equals the character
      // wins.
      if (val == 0)
      {
        // Table search
        foreach (int ic in tableChar)
        {
          if (uniChar == (ic & 0xffff))
          {
            val = ic;
            break;
          }
        }
      }

      // A single character missing from the table forces Unicode for the whole message and stops
      // the scan.
      if (val == 0)
      {
        // CHARACTER NOT FOUND
        smsData.UseUnicode = true;
        break;
      }

      retU &= (val & (int)(CSet.Def));
      retT &= (val & (int)(CSet.Tur));
      retS &= (val & (int)(CSet.Spa));

      if ((val & (int)(CSet.Two)) != 0)
      {
        ++smsData.MsgLength;
        sb.Append('\x1b');
      }

      ++smsData.MsgLength;
      // Bits 25..31 of the entry hold the code written to the output.
      forSend = (char)((val >> 25) & 0x7f);
      sb.Append(forSend);

      // A CR LF pair counts as one character: the two codes just emitted are dropped and a single
      // '\x0d' is appended.
      if (uniChar == '\x0a' && cr == '\x0d')
      {
        // replace \x0d \x0a with \x0d
        --smsData.MsgLength;
        sb.Length -= 2;
        sb.Append('\x0d');
      }

      cr = uniChar;
    }

    //next is area for 16 bit reference number if needed
    // 160 chars or 70 for unicode
    int refSize;
    // Header size for concatenated parts; it only affects the per-part length when the message
    // needs more than one part.
    if (sixteenBitReferenceNumber == true)
    {
      refSize = 6;
    }
    else
    {
      refSize = 5;
    }

    int correctionPartLength = 0;

    if (smsData.UseUnicode == true)
    {
      // The whole text length is used because the scan may have stopped early; with refSize 5 the
      // correction is (1 + 5 + 2 - 1) / 2 = 3, giving 67 chars per part, and with 6 it is 4,
      // giving 66.
      smsData.MsgLength = smsData.SmsMessage.Length;
      smsData.PartLength = 70;
      correctionPartLength = ((1 + refSize + 2 - 1) / 2);
    }
    else if (retU != 0)
    {
      // GSM7 only
      smsData.UseGSM = true;
      smsData.PartLength = 160;
      // Header octets converted to septets, rounded up. With refSize 5 this is (6 * 8 + 6) / 7 =
      // 7, giving 153 chars per part; with refSize 6 it is 8, giving 152.
      correctionPartLength = ((((1 + refSize) * 8) + 6) / 7);
    }
    else if (retT != 0)
    {
      // Turkish too
      smsData.UseTurkish = true;
      smsData.PartLength = 155;
      // With refSize 5, 131 * 8 / 7 = 149, so the correction is 6 and each part holds 149; with
      // refSize 6 it is 148.
      int temp = (((136 - refSize) * 8) / 7);
      correctionPartLength = smsData.PartLength - temp;
    }
    else if (retS != 0)
    {
      // Spanish too
      smsData.UseSpanish = true;
      smsData.PartLength = 155;
      int temp = (((136 - refSize) * 8) / 7);
      correctionPartLength = smsData.PartLength - temp;
    }

    // The header correction applies only to multipart messages, e.g. 160 GSM characters still fit
    // one part of 160.
    if (smsData.MsgLength > smsData.PartLength)
    {
      smsData.PartLength = smsData.PartLength - correctionPartLength;
    }

    // Empty GSM text gives 1 part with 160 free; 161 characters with refSize 5 give PartLength
    // 153, 2 parts and 145 free.
    smsData.MsgParts = 1 + (smsData.MsgLength / smsData.PartLength);
    smsData.FreeSmsChar = smsData.PartLength - (smsData.MsgLength % smsData.PartLength);

    // An exact multiple would otherwise count an extra empty part, e.g. 306 characters at 153
    // become 2 parts with 0 free.
    if ((smsData.FreeSmsChar == smsData.PartLength) && (smsData.MsgLength != 0))
    {
      --smsData.MsgParts;
      smsData.FreeSmsChar = 0;
    }

    if (smsData.UseUnicode == true)
    {
      if (smsData.Substituted == true)
      {
        // A message that needed Unicode is sent as the original text, so the Greek substitution is
        // undone; lengths still agree because substitution is one-for-one.
        smsData.SmsMessage = unicode;
        smsData.Substituted = false;
        smsData.GsmMessage = null; // fool proof, as we use unicode
        return;
      }
    }

    // no UseUnicode;
    smsData.GsmMessage = sb.ToString();

  }

  /// <summary>
  /// Keeps every character found in tableChar unchanged and replaces each unknown one with '?'; the
  /// result is still Unicode text, not GSM codes.
  /// </summary>
  public static string Encode2GSM(string s)
  {
    if (s == null)
    {
      throw new ArgumentNullException("s");
    }

    StringBuilder sb = new StringBuilder(s.Length);

    int val;
    char uniChar;
    for (int i = 0; i < s.Length; i++)
    {
      uniChar = s[i];
      // Unlike CheckGSM, this shortcut accepts the direct entry without checking the Asc flag.
      if (uniChar >= '\x00' && uniChar < '\x7f')
      {
        // short cut :)
        if (uniChar == (tableChar[uniChar] & 0xffff))
        {
          val = tableChar[uniChar];
        }
        else
        {
          val = 0;
          foreach (int ic in tableChar)
          {
            if (uniChar == (ic & 0xffff))
            {
              val = ic;
              break;
            }
          }
        }
      }
      else
      {
        // Table search
        val = 0;
        foreach (int ic in tableChar)
        {
          if (uniChar == (ic & 0xffff))
          {
            val = ic;
            break;
          }
        }
      }

      if (val == 0)
      {
        // CHARACTER NOT FOUND;
        uniChar = '\x3f'; // '?'
      }

      sb.Append(uniChar);
    }
    return sb.ToString();
  }

  /// <summary>
  /// Only the low 7 bits of the code are used, so the index always falls in 0..127 and returns that
  /// entry's Unicode character.
  /// </summary>
  public static char Gsm2Char(byte gsm)
  {
    return (char)(tableChar[gsm & 0x7f] & 0xffff);
  }
  
  /// <summary>
  /// Unpacks 7-bit codes packed low bit first into octets, so each 7 input bytes yield 8
  /// characters.
  /// </summary>
  public static string DecodeGSM2Char(byte[] src)
  {
    if (src == null)
    {
      throw new ArgumentNullException("src");
    }

    StringBuilder sb = new StringBuilder((src.Length * 8) / 7);
    char chr;
    // Number of characters to decode, e.g. 7 bytes give 8 and 3 bytes give 24 / 7 = 3.
    int SrcByteCount = ((src.Length * 8) / 7);
    int i = 0;
    while (true)
    {
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i] & 0x7F) >> 0));
      sb.Append(Utilities.Gsm2Char((byte)chr));

      if (SrcByteCount-- == 0)
      {
        break;
      }
      // Each later step joins the unused high bits of one byte with the low bits of the next to
      // form one 7-bit code.
      chr = (char)(((src[i] & 0x80) >> 7) | ((src[i + 1] & 0x3F) << 1));
      sb.Append(Utilities.Gsm2Char((byte)chr));

      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 1] & 0xC0) >> 6) | ((src[i + 2] & 0x1F) << 2));
      sb.Append(Utilities.Gsm2Char((byte)chr));
      
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 2] & 0xE0) >> 5) | ((src[i + 3] & 0x0F) << 3));
      sb.Append(Utilities.Gsm2Char((byte)chr));
      
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 3] & 0xF0) >> 4) | ((src[i + 4] & 0x07) << 4));
      sb.Append(Utilities.Gsm2Char((byte)chr));
      
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 4] & 0xF8) >> 3) | ((src[i + 5] & 0x03) << 5));
      sb.Append(Utilities.Gsm2Char((byte)chr));
      
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 5] & 0xFC) >> 2) | ((src[i + 6] & 0x01) << 6));
      sb.Append(Utilities.Gsm2Char((byte)chr));
      
      if (SrcByteCount-- == 0)
      {
        break;
      }
      chr = (char)(((src[i + 6] & 0xFE) >> 1));
      sb.Append(Utilities.Gsm2Char((byte)chr));

      // After eight codes all seven bytes of the group are used up, so decoding moves on to the
      // next group.
      i += 7;
    }
    return sb.ToString();
  }

  //%IMSI%
  //%IPADDRESS%
  //%MSISDN%
  //%MSISDN_WWAN%
  //%PLMN%
  //%COUNTRY%
  //%LANGUAGE%
  public const string VAR_IMSI = "%IMSI%";
  public const string VAR_IPADDRESS = "%IPADDRESS%";
  public const string VAR_MSISDN = "%MSISDN%";
  public const string VAR_ICCID = "%ICCID%";
  public const string VAR_MSISDN_WWAN = "%MSISDN_WWAN%";
  public const string VAR_PLMN = "%PLMN%";
  public const string VAR_COUNTRY = "%COUNTRY%";
  public const string VAR_LANGUAGE = "%LANGUAGE%";
  /// <summary>
  /// Written as %SUBSTRING(start)% or %SUBSTRING(start,count)%; SubString expands it,
  /// ReplaceSpecialVars does not.
  /// </summary>
  public const string VAR_SUBSTRING = "%SUBSTRING("; // (start,count)%
  /// <summary>
  /// A null or empty input gives an empty string; with a null profile the text is returned
  /// unchanged, placeholders included.
  /// </summary>
  public static string ReplaceSpecialVars(string s, MobileConnectProfile mcp)
  {
    if (string.IsNullOrEmpty(s))
    {
      return string.Empty;
    }

    if (mcp != null)
    {
      s = s.Replace(VAR_PLMN, od.VF_PLMN);

      s = s.Replace(VAR_COUNTRY, od.VF_COUNTRY);
      // The culture name of the current localized culture, taken at the time of the call.
      s = s.Replace(VAR_LANGUAGE, EnvironmentData.GetInstance().Languages.LocalizedCulture.Name);

      // IP data is read only when the placeholder is present, since it needs a query to the
      // operating system data.
      if (s.Contains(VAR_IPADDRESS))
      {
        IOperatingSystemData os = EnvironmentData.GetInstance().OperatingSystem;
        IpData ipData = os.ReadIpData(mcp.VPN.UseMsVPN, mcp.VPN.MsVpnName);
        s = s.Replace(VAR_IPADDRESS, ipData.IPv4Address);
      }

      string imsi = string.Empty;
      string iccid = string.Empty;
      string msisdn = string.Empty;
      string wwan = string.Empty;
      string VF_PHONE_PREFIX = od.VF_PHONE_PREFIX;      // e.g. "+49(0)175"
      string VF_TRUNK_PREFIX = od.VF_TRUNK_PREFIX;      // e.g. "49"
      bool VF_DisplayLocalNumber = od.VF_DisplayLocalNumber;

      SimCard card = mcp.Sims.Current;
      if (card != null)
      {
        imsi = card.IMSI;
        iccid = card.IccId;
        msisdn = card.OwnNumber;

        // A number already carrying the phone prefix is shown in national form when local display
        // is on; with local display off it is converted to international form; otherwise it stays
        // as read.
        if (VF_DisplayLocalNumber && msisdn.StartsWith(VF_PHONE_PREFIX, StringComparison.Ordinal))
        {
          msisdn = Tools.GetNationalPhoneNumber(msisdn, VF_PHONE_PREFIX, VF_TRUNK_PREFIX);
        }
        else if (VF_DisplayLocalNumber == false)
        {
          msisdn = Tools.GetInternationalPhoneNumber(msisdn, VF_PHONE_PREFIX, VF_TRUNK_PREFIX);
        }

        // The WWAN number is filled only for a UMTS or CDMA service that is currently connected;
        // in every other case the placeholder becomes empty.
        if (s.Contains(VAR_MSISDN_WWAN))
        {
          if (!string.IsNullOrEmpty(msisdn))
          {
            States states = Utilities.RemotingInterface.ReadStates();
            ConnectionData cd = Utilities.RemotingInterface.ReadCurrentConnectionData();
            if (states.ServiceType == ServiceType.WAN_UMTS
              || states.ServiceType == ServiceType.WAN_CDMA)
            {
              if (cd.ConnectionState == State.Connected)
              {
                wwan = msisdn;
              }
            }
          }
        }
      }

      // Without a current SIM these four placeholders are replaced with empty strings rather than
      // left in the text.
      s = s.Replace(VAR_IMSI, imsi);
      s = s.Replace(VAR_ICCID, iccid);
      s = s.Replace(VAR_MSISDN, msisdn);
      s = s.Replace(VAR_MSISDN_WWAN, wwan);
    }
    return s;
  }

  /// <summary>
  /// Expands the first %SUBSTRING(...)% tag with a slice of message, e.g. "ID=%SUBSTRING(2,3)%"
  /// with message "ABCDEFG" becomes "ID=CDE"; on a missing tag or end marker the text is returned
  /// unchanged.
  /// </summary>
  public static string SubString(string replaceIn, string message)
  {
    try
    {
      int index = replaceIn.IndexOf(Utilities.VAR_SUBSTRING, StringComparison.Ordinal);
      if (index < 0)
      {
        return replaceIn;
      }

      int len = Utilities.VAR_SUBSTRING.Length;
      // The closing ")%" is searched only after the opening tag, so the tag spans from its start
      // through the closing marker.
      int endIndex = replaceIn.IndexOf(")%", index + len, StringComparison.Ordinal);
      if (endIndex < 0)
      {
        return replaceIn;
      }

      string sA = string.Empty;
      int start = 0;
      string sB = string.Empty;
      int count = 0;

      string tag = replaceIn.Substring(index, endIndex - index + 2);
      // The comma is searched inside the tag only, so a comma elsewhere in the text has no effect.
      int comma = tag.IndexOf(',');
      string tmp = string.Empty;
      if (comma < 0)
      {
        sA = tag.Substring(len, tag.Length - len - 2);
        start = int.Parse(sA);
        tmp = message.Substring(start);
      }
      else
      {
        sA = tag.Substring(len, comma - len);
        start = int.Parse(sA);
        sB = tag.Substring(comma + 1, tag.Length - comma - 3);
        count = int.Parse(sB);
        tmp = message.Substring(start, count);
      }

      // Every occurrence of this exact tag is replaced, but a second tag with different arguments
      // is left for a later call.
      replaceIn = replaceIn.Replace(tag, tmp);
      return replaceIn;
    }
    catch (Exception ex)
    {
      // A non-numeric argument or a range outside message is logged and leaves the text unchanged.
      Utilities.Logger.Log(TraceLevel.Error, "SubString Message=" + message + ";ReplaceIn=" + replaceIn + "; Error=" + ex.Message);
      return replaceIn;
    }
  }

  /// <summary>
  /// Only strings starting with "%RESX:" are looked up; the rest of the string is the resource key,
  /// read for the current localized culture.
  /// </summary>
  public static string ReadResource(string localizeIt)
  {
    // check if we must localize
    string s = localizeIt;
    if (Utilities.localizedResource != null 
        && string.IsNullOrEmpty(s) == false 
        && s.StartsWith("%RESX:", StringComparison.Ordinal))
    {
      // From here on s holds the bare key, so a key with no translation comes back without its
      // prefix.
      s = s.Substring("%RESX:".Length);
      if (s.Length > 0)
      {
        string l10n = Utilities.localizedResource.GetString(s, EnvironmentData.GetInstance().Languages.LocalizedCulture);
        if (string.IsNullOrEmpty(l10n) == false)
        {
          // localize it!
          s = l10n;
        }
      }
    }
    return s;
  }

  public static Image ReadImageFromResource(string imageName)
  {
    return Utilities.ReadImageFromResource(imageName, 32);
  }

  /// <summary>
  /// Requires the "%RESX:" prefix; the named resource is returned as is if it is an Image, and
  /// converted to a bitmap if it is an Icon; anything else gives null.
  /// </summary>
  public static Image ReadImageFromResource(string imageName, int size)
  {
    // check if we must localize

    if (Utilities.localizedResource != null 
      && string.IsNullOrEmpty(imageName) == false 
      && imageName.StartsWith("%RESX:", StringComparison.Ordinal))
    {
      imageName = imageName.Substring("%RESX:".Length);
      if (imageName.Length > 0)
      {
        object o = Utilities.imageResource.GetObject(imageName);

        Image img = o as Image;
        if (img != null)
        {
          return img;
        }

        Icon icon = o as Icon;
        if (icon != null)
        {
          // An icon already at the requested height is converted directly.
          if (icon.Height == size)
          {
            return icon.ToBitmap();
          }

          // Otherwise a copy at the requested size is made, converted, and the temporary icon
          // disposed; the returned bitmap belongs to the caller.
          icon = new Icon(icon, size, size);
          img = icon.ToBitmap();
          icon.Dispose();
          return img;
        }
      }
    }
    return null;
  }

  /// <summary>
  /// show message box through RemotingInterface
  /// </summary>
  public static void ShowMessage(string caption, string message, MessageBoxIcon icon)
  {
    Utilities.ShowMessage(caption, message, icon, string.Empty);
    return;
  }

  /// <summary>
  /// Fills in the default caption and the button text "OK" when empty, then hands the message to
  /// RemotingInterface as a GenericException.
  /// </summary>
  public static void ShowMessage(string caption, string message, MessageBoxIcon icon, string button)
  {
    if (string.IsNullOrEmpty(caption))
    {
      caption = Utilities.messageBoxCaption;
    }

    if (string.IsNullOrEmpty(button))
    {
      button = "OK";
    }

    GenericException ex = new GenericException("ShowMessage", caption, message, icon);
    ex.Button = button;
    Utilities.RemotingInterface.ShowMessage(ex);
    return;
  }

  public static void ShowMessage(MessageID id, string param)
  {
    Utilities.RemotingInterface.ShowMessage(new OneParamException("ShowMessage", id, param));
    return;
  }

  /// <summary>
  /// Any exception from the remote call is traced and reported as no network.
  /// </summary>
  public static bool IsNetworkAvailable(Tracer myTracer)
  {
    try
    {
      return Utilities.RemotingInterface.ReadStates().NetworkAvailable;
    }
    catch (Exception ex)
    {
      myTracer.WriteErrorLine("IsNetworkAvailable: " + ex, new object[0]);
    }

    return false;
  }

  /// <summary>
  /// Polls once per second up to seconds times plus one final check, e.g. 3 gives up to 4 checks
  /// and 3 sleeps; exceptions from the remote call are not caught.
  /// </summary>
  public static bool WaitUntilNetworkAvailable(Tracer tracer, int seconds)
  {
    for (int i = 0; i < seconds; i++)
    {
      if (Utilities.RemotingInterface.ReadStates().NetworkAvailable)
      {
        return true;
      }
      Thread.Sleep(1000);
    }

    if (Utilities.RemotingInterface.ReadStates().NetworkAvailable)
    {
      return true;
    }

    tracer.WriteErrorLine("Timeout: NetworkAvailable", new object[0]);
    return false;
  }

  /// <summary>
  /// Builds a new Regex on every call; IsMatch succeeds if the pattern matches anywhere in toCheck
  /// unless the pattern itself is anchored, and Singleline lets '.' match newlines.
  /// </summary>
  public static bool Match(string pattern, string toCheck)
  {
    // pattern, e.g. "2089[01237]..."
    Regex r = new Regex(pattern, RegexOptions.Singleline | RegexOptions.CultureInvariant);
    return r.IsMatch(toCheck);
  }
  }
}
